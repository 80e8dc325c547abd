// Stands in for the MySql.Data.EntityFramework package (EF6 provider for MySQL), which no registry
// here serves. Own code: turns the command trees EF hands to a provider into MySQL text and a
// MySqlCommand with typed parameters.
//
// It holds only what the program's own queries and writes produce: scan, filter, project, sort and
// limit; comparisons, and/or/not, is-null, case, cast and LIKE; inserts (the identity key read back
// through LAST_INSERT_ID()) and updates. Any other node throws NotSupportedException.
//
// How queries are built: every relational node becomes one SELECT. A node folds into the SELECT of
// its input when SQL allows it (a filter over a scan, a projection over a sort, a limit after an
// order), otherwise the input is nested as a derived table named after the EF binding variable.
// Nested records are flattened into columns named by their dotted path, so a property chain
// Var.A.B is read as `Var`.`A.B`. Values reach the outermost SELECT in the order of the result
// type, since EF reads the result by ordinal.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    /// <summary>
    /// Builds one MySQL statement and its typed parameters on a new MySqlCommand for each query,
    /// insert or update tree. It covers far fewer tree and expression kinds than MySql.Data's own
    /// EF provider, which also generates deletes, joins, grouping, set operations, arithmetic and
    /// function calls; here each of those throws NotSupportedException.
    /// </summary>
    internal sealed class MySqlSqlGenerator
    {
        internal const char LikeEscape = '~';

        private readonly MySqlCommand command = new MySqlCommand();
        private readonly Dictionary<string, string> aliases = new Dictionary<string, string>();
        private int parameterCount;
        private int aliasCount;

        /// <summary>One SELECT being built.</summary>
        private sealed class Select
        {
            public string From;
            public string FromAlias;
            public List<string> Columns;
            public readonly List<string> Where = new List<string>();
            public List<string> OrderBy;
            public string Limit;
            public EdmType ElementType;
        }

        public static MySqlCommand CreateCommand(DbCommandTree tree)
        {
            var gen = new MySqlSqlGenerator();
            foreach (var p in tree.Parameters)
                gen.command.Parameters.Add(CreateParameter(p.Key, p.Value, null));

            switch (tree)
            {
                case DbQueryCommandTree q:
                    gen.command.CommandText = gen.QueryText(q.Query);
                    break;
                case DbInsertCommandTree i:
                    gen.command.CommandText = gen.InsertText(i);
                    break;
                case DbUpdateCommandTree u:
                    gen.command.CommandText = gen.UpdateText(u);
                    break;
                default:
                    // Delete trees end here too, whereas MySql.Data's own provider generates
                    // DELETE statements for them.
                    throw new NotSupportedException("Command tree not supported by this MySQL provider: " + tree.GetType().Name);
            }
            gen.command.CommandType = CommandType.Text;
            return gen.command;
        }

        // ------------------------------------------------------------------ parameters and names

        private static MySqlParameter CreateParameter(string name, TypeUsage type, object value)
        {
            // Named without "@": EF finds the tree's parameters again by their bare names to set values.
            var p = new MySqlParameter { ParameterName = name, Direction = ParameterDirection.Input };
            var dbType = DbTypeOf(type);
            if (dbType.HasValue) p.DbType = dbType.Value;
            p.IsNullable = true;
            if (value != null) p.Value = value;
            return p;
        }

        private static DbType? DbTypeOf(TypeUsage type)
        {
            if (!(type?.EdmType is PrimitiveType pt)) return null;
            switch (pt.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return DbType.Boolean;
                case PrimitiveTypeKind.SByte: return DbType.SByte;
                case PrimitiveTypeKind.Int16: return DbType.Int16;
                case PrimitiveTypeKind.Int32: return DbType.Int32;
                case PrimitiveTypeKind.Int64: return DbType.Int64;
                case PrimitiveTypeKind.Single: return DbType.Single;
                case PrimitiveTypeKind.Double: return DbType.Double;
                case PrimitiveTypeKind.Decimal: return DbType.Decimal;
                case PrimitiveTypeKind.String: return DbType.String;
                case PrimitiveTypeKind.DateTime: return DbType.DateTime;
                default: return null;
            }
        }

        private string AddValueParameter(object value, TypeUsage type)
        {
            string name = "p" + parameterCount++;
            command.Parameters.Add(CreateParameter(name, type, value));
            return "@" + name;
        }

        private static string Q(string name) => "`" + name.Replace("`", "``") + "`";

        private static string TableName(EntitySetBase set)
        {
            // The schema is left out on purpose: the connection's database is the one used, which
            // lets the same model run against a scratch database.
            return Q(string.IsNullOrEmpty(set.Table) ? set.Name : set.Table);
        }

        private string NewAlias(string prefix) => prefix + "_" + (++aliasCount).ToString(CultureInfo.InvariantCulture);

        // ------------------------------------------------------------------ types and columns

        private static EdmType ElementOf(TypeUsage collection) =>
            ((CollectionType)collection.EdmType).TypeUsage.EdmType;

        private static bool IsStructural(EdmType t) => t is RowType || t is EntityType || t is ComplexType;

        /// <summary>Flattened column names of a type: nested records give dotted paths; a scalar is "X".</summary>
        private static List<string> Columns(EdmType type)
        {
            var result = new List<string>();
            AddColumns(type, "", result);
            return result;
        }

        private static void AddColumns(EdmType type, string prefix, List<string> into)
        {
            if (!IsStructural(type))
            {
                into.Add(prefix.Length == 0 ? "X" : prefix);
                return;
            }
            foreach (var m in ((StructuralType)type).Members.OfType<EdmProperty>())
            {
                string path = prefix.Length == 0 ? m.Name : prefix + "." + m.Name;
                if (IsStructural(m.TypeUsage.EdmType)) AddColumns(m.TypeUsage.EdmType, path, into);
                else into.Add(path);
            }
        }

        // ------------------------------------------------------------------ statements

        private string QueryText(DbExpression query)
        {
            return Render(Relational(query));
        }

        private string Render(Select s)
        {
            var sb = new StringBuilder("SELECT ");
            List<string> cols = s.Columns;
            if (cols == null)
            {
                string prefix = s.FromAlias == null ? "" : Q(s.FromAlias) + ".";
                cols = Columns(s.ElementType).Select(c => prefix + Q(c) + " AS " + Q(c)).ToList();
            }
            sb.Append(string.Join(", ", cols));
            if (s.From != null) sb.Append(" FROM ").Append(s.From);
            if (s.Where.Count > 0) sb.Append(" WHERE ").Append(string.Join(" AND ", s.Where));
            if (s.OrderBy != null && s.OrderBy.Count > 0) sb.Append(" ORDER BY ").Append(string.Join(", ", s.OrderBy));
            if (s.Limit != null) sb.Append(" LIMIT ").Append(s.Limit);
            return sb.ToString();
        }

        /// <summary>The input of a node with a binding: folded into the input's SELECT when allowed, else nested.</summary>
        private Select Bind(DbExpression input, string variable, Func<Select, bool> canFold)
        {
            if (input is DbScanExpression scan)
            {
                aliases[variable] = variable;
                return new Select { From = TableName(scan.Target) + " AS " + Q(variable), FromAlias = variable, ElementType = ElementOf(input.ResultType) };
            }
            var inner = Relational(input);
            if (inner.FromAlias != null && canFold(inner))
            {
                aliases[variable] = inner.FromAlias;
                return inner;
            }
            aliases[variable] = variable;
            return new Select { From = "(" + Render(inner) + ") AS " + Q(variable), FromAlias = variable, ElementType = inner.ElementType };
        }

        /// <summary>The input of a node without a binding (limit): nested unless allowed.</summary>
        private Select Unbound(DbExpression input, Func<Select, bool> canFold)
        {
            string alias = NewAlias("T");
            return Bind(input, alias, canFold);
        }

        private static bool Plain(Select s) => s.Columns == null && s.Limit == null;

        private Select Relational(DbExpression e)
        {
            Select s;
            switch (e)
            {
                case DbFilterExpression f:
                    s = Bind(f.Input.Expression, f.Input.VariableName, Plain);
                    s.Where.Add(Expr(f.Predicate));
                    break;
                case DbProjectExpression p:
                    s = Bind(p.Input.Expression, p.Input.VariableName, x => x.Columns == null);
                    s.Columns = Flatten(p.Projection, "");
                    break;
                case DbSortExpression so:
                    s = Bind(so.Input.Expression, so.Input.VariableName, Plain);
                    s.OrderBy = so.SortOrder.Select(SortKey).ToList();
                    break;
                case DbLimitExpression l:
                    s = Unbound(l.Argument, x => x.Limit == null);
                    s.Limit = Expr(l.Limit);
                    break;
                default:
                    // Joins, grouping, union, distinct and skip nodes land here and throw, whereas
                    // MySql.Data's own provider translates them.
                    throw new NotSupportedException("Query expression not supported by this MySQL provider: " + e.ExpressionKind);
            }
            s.ElementType = ElementOf(e.ResultType);
            return s;
        }

        private string SortKey(DbSortClause c) => Expr(c.Expression) + (c.Ascending ? " ASC" : " DESC");

        /// <summary>"value AS `path`" items for a value, one per flattened column.</summary>
        private List<string> Flatten(DbExpression e, string path)
        {
            var result = new List<string>();
            FlattenInto(e, path, result);
            return result;
        }

        private void FlattenInto(DbExpression e, string path, List<string> into)
        {
            var type = e.ResultType.EdmType;
            if (!IsStructural(type))
            {
                into.Add(Expr(e) + " AS " + Q(path.Length == 0 ? "X" : path));
                return;
            }
            string Join(string a, string b) => a.Length == 0 ? b : a + "." + b;
            switch (e)
            {
                case DbNewInstanceExpression n:
                    var members = ((StructuralType)type).Members.OfType<EdmProperty>().ToList();
                    for (int i = 0; i < members.Count; i++) FlattenInto(n.Arguments[i], Join(path, members[i].Name), into);
                    break;
                case DbVariableReferenceExpression _:
                case DbPropertyExpression _:
                    foreach (var c in Columns(type)) into.Add(ColumnRef(e, c) + " AS " + Q(Join(path, c)));
                    break;
                default:
                    throw new NotSupportedException("Record value not supported by this MySQL provider: " + e.ExpressionKind);
            }
        }

        /// <summary>A property chain over a variable: `alias`.`A.B[.suffix]`; unqualified in DML.</summary>
        private string ColumnRef(DbExpression e, string suffix)
        {
            var names = new List<string>();
            while (e is DbPropertyExpression p)
            {
                names.Insert(0, p.Property.Name);
                e = p.Instance;
            }
            if (!(e is DbVariableReferenceExpression v))
                throw new NotSupportedException("Property access on " + e.ExpressionKind + " not supported by this MySQL provider");
            if (suffix != null) names.Add(suffix);
            string column = names.Count == 0 ? "X" : string.Join(".", names);
            if (!aliases.TryGetValue(v.VariableName, out var alias)) alias = v.VariableName;
            return alias == null ? Q(column) : Q(alias) + "." + Q(column);
        }

        // ------------------------------------------------------------------ scalar expressions

        private string Expr(DbExpression e)
        {
            switch (e)
            {
                case DbConstantExpression c: return Constant(c.Value, c.ResultType);
                case DbNullExpression _: return "NULL";
                case DbParameterReferenceExpression p: return "@" + p.ParameterName;
                case DbPropertyExpression _:
                case DbVariableReferenceExpression _:
                    return ColumnRef(e, null);
                case DbComparisonExpression cmp: return "(" + Expr(cmp.Left) + " " + CompareOp(cmp.ExpressionKind) + " " + Expr(cmp.Right) + ")";
                case DbAndExpression a: return "(" + Expr(a.Left) + " AND " + Expr(a.Right) + ")";
                case DbOrExpression o: return "(" + Expr(o.Left) + " OR " + Expr(o.Right) + ")";
                case DbNotExpression n:
                    if (n.Argument is DbIsNullExpression isNull) return "(" + Expr(isNull.Argument) + " IS NOT NULL)";
                    return "(NOT " + Expr(n.Argument) + ")";
                case DbIsNullExpression isn: return "(" + Expr(isn.Argument) + " IS NULL)";
                case DbCaseExpression ce:
                {
                    var sb = new StringBuilder("(CASE");
                    for (int i = 0; i < ce.When.Count; i++)
                        sb.Append(" WHEN ").Append(Expr(ce.When[i])).Append(" THEN ").Append(Expr(ce.Then[i]));
                    if (ce.Else != null && !(ce.Else is DbNullExpression)) sb.Append(" ELSE ").Append(Expr(ce.Else));
                    return sb.Append(" END)").ToString();
                }
                case DbCastExpression cast: return Cast(cast);
                case DbLikeExpression like:
                    return "(" + Expr(like.Argument) + " LIKE " + Expr(like.Pattern) + LikeEscapeClause(like.Escape) + ")";
                default:
                    // Arithmetic and function calls, canonical string and date functions among
                    // them, throw here, whereas MySql.Data's own provider renders them.
                    throw new NotSupportedException("Expression not supported by this MySQL provider: " + e.ExpressionKind);
            }
        }

        private string LikeEscapeClause(DbExpression escape)
        {
            if (escape is DbNullExpression) return "";
            // A plain one-character escape is written as a literal (MySQL wants a constant there).
            if (escape is DbConstantExpression c && c.Value is string s && s.Length == 1 && s != "'" && s != "\\")
                return " ESCAPE '" + s + "'";
            return " ESCAPE " + Expr(escape);
        }

        private static string CompareOp(DbExpressionKind kind)
        {
            switch (kind)
            {
                case DbExpressionKind.Equals: return "=";
                case DbExpressionKind.NotEquals: return "<>";
                case DbExpressionKind.LessThan: return "<";
                case DbExpressionKind.LessThanOrEquals: return "<=";
                case DbExpressionKind.GreaterThan: return ">";
                case DbExpressionKind.GreaterThanOrEquals: return ">=";
                default: throw new NotSupportedException(kind.ToString());
            }
        }

        private string Constant(object value, TypeUsage type)
        {
            switch (value)
            {
                case null: return "NULL";
                case bool b: return b ? "1" : "0";
                case byte _:
                case sbyte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    // Other values travel as parameters: no quoting rules to get wrong.
                    return AddValueParameter(value, type);
            }
        }

        private string Cast(DbCastExpression c)
        {
            string arg = Expr(c.Argument);
            switch (((PrimitiveType)c.ResultType.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64:
                    return "CAST(" + arg + " AS SIGNED)";
                case PrimitiveTypeKind.Single:
                case PrimitiveTypeKind.Double:
                    return "(" + arg + " + 0E0)";
                default:
                    // Casts to string, decimal and date types throw here, whereas MySql.Data's own
                    // provider writes a CAST for them.
                    throw new NotSupportedException("Cast to " + c.ResultType.EdmType.Name + " not supported by this MySQL provider");
            }
        }

        // ------------------------------------------------------------------ insert, update

        private string DmlTarget(DbModificationCommandTree tree, out EntitySetBase set)
        {
            var scan = (DbScanExpression)tree.Target.Expression;
            set = scan.Target;
            aliases[tree.Target.VariableName] = null; // columns of the target are written unqualified
            return TableName(set);
        }

        private string SetClauseColumn(DbModificationClause clause) =>
            Q(((DbPropertyExpression)((DbSetClause)clause).Property).Property.Name);

        private string InsertText(DbInsertCommandTree tree)
        {
            string table = DmlTarget(tree, out var set);
            var cols = new List<string>();
            var values = new List<string>();
            foreach (DbSetClause sc in tree.SetClauses)
            {
                cols.Add(SetClauseColumn(sc));
                values.Add(DmlValue(sc.Value));
            }
            var sb = new StringBuilder("INSERT INTO ").Append(table)
                .Append("(").Append(string.Join(", ", cols)).Append(") VALUES (").Append(string.Join(", ", values)).Append(")");
            if (tree.Returning != null)
            {
                // The new row is found again by its identity key, through LAST_INSERT_ID().
                var keyPredicates = new List<string>();
                foreach (var key in set.ElementType.KeyMembers.OfType<EdmProperty>())
                {
                    if (!key.IsStoreGeneratedIdentity) throw new NotSupportedException("Key column " + key.Name + " is not an identity");
                    keyPredicates.Add(Q(key.Name) + " = LAST_INSERT_ID()");
                }
                keyPredicates.Insert(0, "ROW_COUNT() > 0");
                sb.Append(";\nSELECT ").Append(string.Join(", ", Flatten(tree.Returning, "")))
                    .Append(" FROM ").Append(table).Append(" WHERE ").Append(string.Join(" AND ", keyPredicates));
            }
            return sb.ToString();
        }

        private string UpdateText(DbUpdateCommandTree tree)
        {
            string table = DmlTarget(tree, out _);
            var sets = tree.SetClauses.Cast<DbSetClause>()
                .Select(sc => SetClauseColumn(sc) + " = " + DmlValue(sc.Value)).ToList();
            if (tree.Returning != null) throw new NotSupportedException("Update with returned values");
            return "UPDATE " + table + " SET " + string.Join(", ", sets) + " WHERE " + Expr(tree.Predicate);
        }

        /// <summary>Values written by DML: every non-null constant becomes a typed parameter.</summary>
        private string DmlValue(DbExpression e)
        {
            if (e is DbConstantExpression c && c.Value != null) return AddValueParameter(c.Value, c.ResultType);
            return Expr(e);
        }
    }
}
