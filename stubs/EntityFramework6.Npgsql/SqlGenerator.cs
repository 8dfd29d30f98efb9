// Stand-in for the EntityFramework6.Npgsql package: writes PostgreSQL for the command trees this
// program produces. Constants go into the command as parameters, like the trees' own parameters.
using System;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;

namespace Npgsql
{
    internal class SqlGenerator
    {
        private readonly NpgsqlCommand command;

        public SqlGenerator(NpgsqlCommand command)
        {
            this.command = command;
        }

        public string Generate(DbCommandTree tree)
        {
            if (tree is DbQueryCommandTree query)
            {
                return Sql(query.Query);
            }
            if (tree is DbInsertCommandTree insert)
            {
                var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                return "INSERT INTO " + From(insert.Target)
                    + " (" + string.Join(", ", clauses.Select(c => Column(c.Property))) + ")"
                    + " VALUES (" + string.Join(", ", clauses.Select(c => Sql(c.Value))) + ")"
                    + Returning(insert.Returning);
            }
            if (tree is DbUpdateCommandTree update)
            {
                return "UPDATE " + From(update.Target)
                    + " SET " + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Column(c.Property) + " = " + Sql(c.Value)))
                    + " WHERE " + Sql(update.Predicate)
                    + Returning(update.Returning);
            }
            if (tree is DbDeleteCommandTree delete)
            {
                return "DELETE FROM " + From(delete.Target) + " WHERE " + Sql(delete.Predicate);
            }
            throw new NotSupportedException(tree.CommandTreeKind.ToString());
        }

        private string Sql(DbExpression expression)
        {
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return "SELECT * FROM " + Table(((DbScanExpression)expression).Target);
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)expression;
                    return "SELECT * FROM " + From(filter.Input) + " WHERE " + Sql(filter.Predicate);
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)expression;
                    return "SELECT " + Columns(project.Projection) + " FROM " + From(project.Input);
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)expression;
                    return "SELECT * FROM (" + Sql(limit.Argument) + ") AS \"Limit\" LIMIT " + Sql(limit.Limit);
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)expression;
                    return Sql(property.Instance) + "." + Quote(property.Property.Name);
                case DbExpressionKind.VariableReference:
                    return Quote(((DbVariableReferenceExpression)expression).VariableName);
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)expression).ParameterName;
                case DbExpressionKind.Constant:
                    var name = "c" + command.Parameters.Count;
                    command.Parameters.AddWithValue(name, ((DbConstantExpression)expression).Value);
                    return "@" + name;
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)expression).Argument) + " IS NULL)";
                case DbExpressionKind.Not:
                    return "(NOT " + Sql(((DbNotExpression)expression).Argument) + ")";
                case DbExpressionKind.And:
                    return Binary((DbBinaryExpression)expression, "AND");
                case DbExpressionKind.Or:
                    return Binary((DbBinaryExpression)expression, "OR");
                case DbExpressionKind.Equals:
                    return Binary((DbBinaryExpression)expression, "=");
                case DbExpressionKind.NotEquals:
                    return Binary((DbBinaryExpression)expression, "<>");
                case DbExpressionKind.LessThan:
                    return Binary((DbBinaryExpression)expression, "<");
                case DbExpressionKind.LessThanOrEquals:
                    return Binary((DbBinaryExpression)expression, "<=");
                case DbExpressionKind.GreaterThan:
                    return Binary((DbBinaryExpression)expression, ">");
                case DbExpressionKind.GreaterThanOrEquals:
                    return Binary((DbBinaryExpression)expression, ">=");
                default:
                    // Other kinds, such as sorts, joins, function calls and arithmetic, throw in
                    // this stub; the package's generator translates them into SQL.
                    throw new NotSupportedException("Expression " + expression.ExpressionKind);
            }
        }

        private string Binary(DbBinaryExpression expression, string op)
        {
            return "(" + Sql(expression.Left) + " " + op + " " + Sql(expression.Right) + ")";
        }

        private string Columns(DbExpression projection)
        {
            var row = (DbNewInstanceExpression)projection;
            var names = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", row.Arguments.Select((argument, i) => Sql(argument) + " AS " + Quote(names[i].Name)));
        }

        private string Returning(DbExpression returning)
        {
            return returning == null ? "" : " RETURNING " + Columns(returning);
        }

        private string From(DbExpressionBinding input)
        {
            var scan = input.Expression as DbScanExpression;
            return (scan != null ? Table(scan.Target) : "(" + Sql(input.Expression) + ")") + " AS " + Quote(input.VariableName);
        }

        private static string Table(EntitySetBase set)
        {
            return (set.Schema != null ? Quote(set.Schema) + "." : "") + Quote(set.Table ?? set.Name);
        }

        private static string Column(DbExpression property)
        {
            return Quote(((DbPropertyExpression)property).Property.Name);
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
