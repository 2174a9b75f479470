CREATE TABLE Categories (Id INTEGER PRIMARY KEY, Name text);
CREATE TABLE Items (Id INTEGER PRIMARY KEY, Name text, Category text, Price int, Stock int, Description text, Image text);
CREATE TABLE Admins (Id INTEGER PRIMARY KEY, Name text, Email text, Password text);
CREATE TABLE Customers (Id INTEGER PRIMARY KEY, Name text, Email text, Password text, ConfirmPassword text);
CREATE TABLE CustDetails (Id INTEGER PRIMARY KEY, Name text, Address text, Phone text);
CREATE TABLE Orders (Id INTEGER PRIMARY KEY, CustId int, ItemId int, Quantity int, Date datetime);
