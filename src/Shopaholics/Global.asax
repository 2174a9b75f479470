<%@ Application Codebehind="Global.asax.cs" Inherits="Shopaholics.MvcApplication" Language="C#" %>
