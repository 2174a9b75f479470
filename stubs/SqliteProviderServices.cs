// Stand-in for an Entity Framework 6 provider for SQLite: turns EF's command trees into SQLite's SQL for
// Mono.Data.Sqlite, as far as the shop's queries and changes need.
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
        /// <summary>
        /// Only these six comparisons and connectives are handled; any other kind, such as
        /// not-equals or less-than, falls through to the NotSupportedException below, where a full
        /// SQLite provider translates it.
        /// </summary>
        private static readonly Dictionary<DbExpressionKind, string> Operators = new Dictionary<DbExpressionKind, string>
        {
            { DbExpressionKind.Equals, " = " }, { DbExpressionKind.GreaterThan, " > " }, { DbExpressionKind.GreaterThanOrEquals, " >= " },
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
            var command = new SqliteCommand(Sql(commandTree));
            foreach (var p in commandTree.Parameters)
                command.Parameters.Add(new SqliteParameter(p.Key));
            return CreateCommandDefinition(command);
        }

        private static string Sql(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
                return Sql(query.Query);
            var change = (DbModificationCommandTree)tree;
            var table = Quote(((DbScanExpression)change.Target.Expression).Target.Table) + " AS " + Quote(change.Target.VariableName);
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
                return "INSERT INTO " + table + " (" + Join(insert.SetClauses, s => Quote(((DbPropertyExpression)s.Property).Property.Name))
                    + ") VALUES (" + Join(insert.SetClauses, s => Sql(s.Value)) + ")"
                    + (insert.Returning == null ? "" : "; SELECT " + Columns(insert.Returning) + " FROM " + table + " WHERE rowid = last_insert_rowid()");
            var update = tree as DbUpdateCommandTree;
            if (update != null)
                return "UPDATE " + table + " SET " + Join(update.SetClauses, s => Quote(((DbPropertyExpression)s.Property).Property.Name) + " = " + Sql(s.Value))
                    + " WHERE " + Sql(update.Predicate);
            return "DELETE FROM " + table + " WHERE " + Sql(((DbDeleteCommandTree)tree).Predicate);
        }

        private static string Sql(DbExpression e)
        {
            string op;
            if (Operators.TryGetValue(e.ExpressionKind, out op))
                return "(" + Sql(((DbBinaryExpression)e).Left) + op + Sql(((DbBinaryExpression)e).Right) + ")";
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return "SELECT * FROM " + Quote(((DbScanExpression)e).Target.Table);
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    return "SELECT * FROM " + From(filter.Input.Expression, filter.Input.VariableName) + " WHERE " + Sql(filter.Predicate);
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    return "SELECT " + Columns(project.Projection) + " FROM " + From(project.Input.Expression, project.Input.VariableName);
                case DbExpressionKind.Limit:
                    return Sql(((DbLimitExpression)e).Argument) + " LIMIT " + Sql(((DbLimitExpression)e).Limit);
                case DbExpressionKind.GroupBy:
                    var group = (DbGroupByExpression)e;
                    var names = ((RowType)((CollectionType)e.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    // Grouping writes only the aggregates, with no GROUP BY and no keys, so only
                    // aggregates over the whole input come out as a full provider's would.
                    return "SELECT " + string.Join(", ", group.Aggregates.Select((a, i) => ((DbFunctionAggregate)a).Function.Name + "(" + Sql(a.Arguments[0]) + ") AS " + Quote(names[i].Name)))
                        + " FROM " + From(group.Input.Expression, group.Input.VariableName);
                case DbExpressionKind.Property:
                    return Sql(((DbPropertyExpression)e).Instance) + "." + Quote(((DbPropertyExpression)e).Property.Name);
                case DbExpressionKind.VariableReference:
                    return Quote(((DbVariableReferenceExpression)e).VariableName);
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Constant:
                    var value = ((DbConstantExpression)e).Value;
                    // Only int constants are written bare; every other value is quoted as text,
                    // dates as yyyy-MM-dd HH:mm:ss and strings as they are, so a bool becomes
                    // 'True', unlike a full provider's SQL.
                    return value is int ? value.ToString() : "'" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", value).Replace("'", "''") + "'";
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.Not:
                    return "NOT " + Sql(((DbNotExpression)e).Argument);
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Function:
                    if (((DbFunctionExpression)e).Function.Name == "IndexOf")
                        return "instr(" + Sql(((DbFunctionExpression)e).Arguments[1]) + ", " + Sql(((DbFunctionExpression)e).Arguments[0]) + ")";
                    break;
            }
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }

        private static string From(DbExpression input, string name)
        {
            return "(" + Sql(input) + ") AS " + Quote(name);
        }

        private static string Columns(DbExpression row)
        {
            var names = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", ((DbNewInstanceExpression)row).Arguments.Select((a, i) => Sql(a) + " AS " + Quote(names[i].Name)));
        }

        private static string Join(IEnumerable<DbModificationClause> clauses, Func<DbSetClause, string> part)
        {
            return string.Join(", ", clauses.Cast<DbSetClause>().Select(part));
        }

        private static string Quote(string name)
        {
            return "\"" + name + "\"";
        }
    }

    public class SqliteProviderManifest : DbXmlEnabledProviderManifest
    {
        public SqliteProviderManifest()
            : base(XmlReader.Create(new StringReader("<ProviderManifest Namespace='SQLite' xmlns='http://schemas.microsoft.com/ado/2006/04/edm/providermanifest'><Types>"
                + "<Type Name='int' PrimitiveTypeKind='Int32' /><Type Name='text' PrimitiveTypeKind='String'><FacetDescriptions>"
                + "<MaxLength DefaultValue='2147483647' Constant='true' /><Unicode DefaultValue='true' Constant='true' /><FixedLength DefaultValue='false' Constant='true' />"
                + "</FacetDescriptions></Type><Type Name='datetime' PrimitiveTypeKind='DateTime'><FacetDescriptions><Precision DefaultValue='7' Constant='true' />"
                + "</FacetDescriptions></Type></Types></ProviderManifest>")))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            return TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind));
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            // This manifest holds only int, text and datetime, so First throws for any other EDM
            // type, such as bool or decimal.
            return TypeUsage.CreateDefaultTypeUsage(GetStoreTypes().First(t => t.PrimitiveTypeKind == ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind));
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Answers null, where a full provider returns its store schema and mapping documents.
            return null;
        }
    }
}
