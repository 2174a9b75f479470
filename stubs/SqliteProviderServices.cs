// Stand-in for an Entity Framework 6 provider for SQLite (none that loads on Arm is served here): turns EF's command
// trees into SQLite's SQL and runs them through Mono.Data.Sqlite, for the queries and changes that the shop makes.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Xml;

namespace Mono.Data.Sqlite.EF6
{
    public class SqliteConfiguration : DbConfiguration
    {
        public SqliteConfiguration()
        {
            SetProviderFactory("Mono.Data.Sqlite", SqliteFactory.Instance);
            SetProviderServices("Mono.Data.Sqlite", new SqliteProviderServices());
        }
    }

    public class SqliteProviderServices : DbProviderServices
    {
        private static readonly Dictionary<DbExpressionKind, string> Operators = new Dictionary<DbExpressionKind, string>
        {
            { DbExpressionKind.Equals, " = " }, { DbExpressionKind.GreaterThan, " > " },
            { DbExpressionKind.GreaterThanOrEquals, " >= " }, { DbExpressionKind.LessThan, " < " },
            { DbExpressionKind.LessThanOrEquals, " <= " }, { DbExpressionKind.And, " AND " }, { DbExpressionKind.Or, " OR " }
        };

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "sqlite";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new SqliteProviderManifest();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new SqliteCommand();
            foreach (var p in commandTree.Parameters)
            {
                command.Parameters.Add(new SqliteParameter(p.Key));
            }
            command.CommandText = Sql(commandTree, command);
            return CreateCommandDefinition(command);
        }

        private static string Sql(DbCommandTree tree, SqliteCommand command)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
            {
                return Sql(query.Query, command);
            }
            var change = (DbModificationCommandTree)tree;
            string table = Quote(((DbScanExpression)change.Target.Expression).Target.Table) + " AS " + Quote(change.Target.VariableName);
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var sets = insert.SetClauses.Cast<DbSetClause>();
                return "INSERT INTO " + table + " (" + string.Join(", ", sets.Select(s => Quote(((DbPropertyExpression)s.Property).Property.Name)))
                    + ") VALUES (" + string.Join(", ", sets.Select(s => Sql(s.Value, command))) + ")"
                    + (insert.Returning == null ? "" : "; SELECT " + Columns(insert.Returning, command) + " FROM " + table + " WHERE rowid = last_insert_rowid()");
            }
            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                return "UPDATE " + table + " SET " + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(
                    s => Quote(((DbPropertyExpression)s.Property).Property.Name) + " = " + Sql(s.Value, command))) + " WHERE " + Sql(update.Predicate, command);
            }
            return "DELETE FROM " + table + " WHERE " + Sql(((DbDeleteCommandTree)tree).Predicate, command);
        }

        private static string Sql(DbExpression e, SqliteCommand command)
        {
            string op;
            if (Operators.TryGetValue(e.ExpressionKind, out op))
            {
                var b = (DbBinaryExpression)e;
                return "(" + Sql(b.Left, command) + op + Sql(b.Right, command) + ")";
            }
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return "SELECT * FROM " + Quote(((DbScanExpression)e).Target.Table);
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    return "SELECT * FROM " + From(filter.Input.Expression, filter.Input.VariableName, command) + " WHERE " + Sql(filter.Predicate, command);
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    return "SELECT " + Columns(project.Projection, command) + " FROM " + From(project.Input.Expression, project.Input.VariableName, command);
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    return Sql(limit.Argument, command) + " LIMIT " + Sql(limit.Limit, command);
                case DbExpressionKind.GroupBy:
                    var group = (DbGroupByExpression)e;
                    var names = ((RowType)((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    return "SELECT " + string.Join(", ", group.Aggregates.Select((a, i) => ((DbFunctionAggregate)a).Function.Name + "(" + Sql(a.Arguments[0], command) + ") AS " + Quote(names[i].Name)))
                        + " FROM " + From(group.Input.Expression, group.Input.VariableName, command);
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)e;
                    return Sql(property.Instance, command) + "." + Quote(property.Property.Name);
                case DbExpressionKind.VariableReference:
                    return Quote(((DbVariableReferenceExpression)e).VariableName);
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Constant:
                    var constant = new SqliteParameter("c" + command.Parameters.Count, ((DbConstantExpression)e).Value);
                    command.Parameters.Add(constant);
                    return "@" + constant.ParameterName;
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.Not:
                    return "NOT " + Sql(((DbNotExpression)e).Argument, command);
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument, command) + " IS NULL)";
                case DbExpressionKind.Function:
                    var function = (DbFunctionExpression)e;
                    if (function.Function.Name == "IndexOf")
                    {
                        return "instr(" + Sql(function.Arguments[1], command) + ", " + Sql(function.Arguments[0], command) + ")";
                    }
                    break;
            }
            throw new NotSupportedException(e.ExpressionKind + " " + e);
        }

        private static string From(DbExpression input, string name, SqliteCommand command)
        {
            return "(" + Sql(input, command) + ") AS " + Quote(name);
        }

        private static string Columns(DbExpression row, SqliteCommand command)
        {
            var names = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", ((DbNewInstanceExpression)row).Arguments.Select((a, i) => Sql(a, command) + " AS " + Quote(names[i].Name)));
        }

        private static string Quote(string name)
        {
            return "\"" + name + "\"";
        }
    }

    public class SqliteProviderManifest : DbXmlEnabledProviderManifest
    {
        public SqliteProviderManifest()
            : base(XmlReader.Create(new StringReader(
                "<ProviderManifest Namespace='SQLite' xmlns='http://schemas.microsoft.com/ado/2006/04/edm/providermanifest'><Types>"
                + "<Type Name='int' PrimitiveTypeKind='Int32' />"
                + "<Type Name='text' PrimitiveTypeKind='String'><FacetDescriptions><MaxLength DefaultValue='2147483647' Constant='true' /><Unicode DefaultValue='true' Constant='true' />"
                + "<FixedLength DefaultValue='false' Constant='true' /></FacetDescriptions></Type>"
                + "<Type Name='datetime' PrimitiveTypeKind='DateTime'><FacetDescriptions><Precision DefaultValue='7' Constant='true' /></FacetDescriptions></Type>"
                + "</Types></ProviderManifest>")))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            return TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind));
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            return TypeUsage.CreateDefaultTypeUsage(GetStoreTypes().First(t => t.PrimitiveTypeKind == ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind));
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            return null;
        }
    }
}
