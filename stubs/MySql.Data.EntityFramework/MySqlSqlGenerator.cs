// Stands in for the MySql.Data.EntityFramework package (EF6 provider for MySQL), which no registry
// here serves. Own code: turns the command trees EF hands to a provider into MySQL text and a
// MySqlCommand with typed parameters.
//
// How queries are built: every relational node becomes one SELECT. A node folds into the SELECT of
// its input when SQL allows it (a filter over a scan, a projection over a sort, a limit after an
// order), otherwise the input is nested as a derived table named after the EF binding variable.
// Nested records (from joins) are flattened into columns named by their dotted path, so a property
// chain Var.A.B is read as `Var`.`A.B`. Values reach the outermost SELECT in the order of the
// result type, since EF reads the result by ordinal.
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
    internal sealed class MySqlSqlGenerator
    {
        internal const char LikeEscape = '~';

        private readonly MySqlCommand command = new MySqlCommand();
        private readonly Dictionary<string, string> aliases = new Dictionary<string, string>();
        private int parameterCount;
        private int aliasCount;

        /// <summary>One SELECT being built. Raw holds a finished statement (UNION, VALUES) that can only be nested.</summary>
        private sealed class Select
        {
            public string Raw;
            public string From;
            public string FromAlias;
            public List<string> Columns;
            public bool Distinct;
            public readonly List<string> Where = new List<string>();
            public List<string> GroupBy;
            public List<string> OrderBy;
            public string Limit;
            public string Offset;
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
                case DbDeleteCommandTree d:
                    gen.command.CommandText = gen.DeleteText(d);
                    break;
                default:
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
                case PrimitiveTypeKind.Byte: return DbType.Byte;
                case PrimitiveTypeKind.SByte: return DbType.SByte;
                case PrimitiveTypeKind.Int16: return DbType.Int16;
                case PrimitiveTypeKind.Int32: return DbType.Int32;
                case PrimitiveTypeKind.Int64: return DbType.Int64;
                case PrimitiveTypeKind.Single: return DbType.Single;
                case PrimitiveTypeKind.Double: return DbType.Double;
                case PrimitiveTypeKind.Decimal: return DbType.Decimal;
                case PrimitiveTypeKind.String: return DbType.String;
                case PrimitiveTypeKind.DateTime: return DbType.DateTime;
                case PrimitiveTypeKind.Time: return DbType.Time;
                case PrimitiveTypeKind.Guid: return DbType.Guid;
                case PrimitiveTypeKind.Binary: return DbType.Binary;
                case PrimitiveTypeKind.DateTimeOffset: return DbType.DateTimeOffset;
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
            // lets the same model run against a scratch database (and code-first's "dbo").
            if (!string.IsNullOrEmpty(set.DefiningQuery)) return "(" + set.DefiningQuery + ")";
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
            if (!(query.ResultType.EdmType is CollectionType))
                return "SELECT " + Expr(query) + " AS " + Q("X");
            return Render(Relational(query));
        }

        private string Render(Select s)
        {
            if (s.Raw != null) return s.Raw;
            var sb = new StringBuilder("SELECT ");
            if (s.Distinct) sb.Append("DISTINCT ");
            List<string> cols = s.Columns;
            if (cols == null)
            {
                string prefix = s.FromAlias == null ? "" : Q(s.FromAlias) + ".";
                cols = Columns(s.ElementType).Select(c => prefix + Q(c) + " AS " + Q(c)).ToList();
            }
            sb.Append(string.Join(", ", cols));
            if (s.From != null) sb.Append(" FROM ").Append(s.From);
            if (s.Where.Count > 0) sb.Append(" WHERE ").Append(string.Join(" AND ", s.Where));
            if (s.GroupBy != null && s.GroupBy.Count > 0) sb.Append(" GROUP BY ").Append(string.Join(", ", s.GroupBy));
            if (s.OrderBy != null && s.OrderBy.Count > 0) sb.Append(" ORDER BY ").Append(string.Join(", ", s.OrderBy));
            if (s.Limit != null || s.Offset != null)
            {
                sb.Append(" LIMIT ").Append(s.Limit ?? "18446744073709551615");
                if (s.Offset != null) sb.Append(" OFFSET ").Append(s.Offset);
            }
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
            if (inner.Raw == null && inner.FromAlias != null && canFold(inner))
            {
                aliases[variable] = inner.FromAlias;
                return inner;
            }
            aliases[variable] = variable;
            return new Select { From = "(" + Render(inner) + ") AS " + Q(variable), FromAlias = variable, ElementType = inner.ElementType };
        }

        /// <summary>The input of a node without a binding (limit, distinct): nested unless allowed.</summary>
        private Select Unbound(DbExpression input, Func<Select, bool> canFold)
        {
            string alias = NewAlias("T");
            return Bind(input, alias, canFold);
        }

        private static bool Plain(Select s) =>
            s.Columns == null && s.GroupBy == null && !s.Distinct && s.Limit == null && s.Offset == null;

        private Select Relational(DbExpression e)
        {
            Select s;
            switch (e)
            {
                case DbScanExpression _:
                    s = Unbound(e, _ => true);
                    break;
                case DbFilterExpression f:
                    s = Bind(f.Input.Expression, f.Input.VariableName, Plain);
                    s.Where.Add(Expr(f.Predicate));
                    break;
                case DbProjectExpression p:
                    s = Bind(p.Input.Expression, p.Input.VariableName, x => x.Columns == null && x.GroupBy == null && !x.Distinct);
                    s.Columns = Flatten(p.Projection, "");
                    break;
                case DbSortExpression so:
                    s = Bind(so.Input.Expression, so.Input.VariableName, Plain);
                    s.OrderBy = so.SortOrder.Select(SortKey).ToList();
                    break;
                case DbSkipExpression sk:
                    s = Bind(sk.Input.Expression, sk.Input.VariableName, Plain);
                    s.OrderBy = sk.SortOrder.Select(SortKey).ToList();
                    s.Offset = Expr(sk.Count);
                    break;
                case DbLimitExpression l:
                    s = Unbound(l.Argument, x => x.Limit == null);
                    s.Limit = Expr(l.Limit);
                    break;
                case DbDistinctExpression d:
                    s = Unbound(d.Argument, x => x.Limit == null && x.Offset == null && !x.Distinct);
                    s.Distinct = true;
                    s.OrderBy = null;
                    break;
                case DbGroupByExpression g:
                    s = GroupBy(g);
                    break;
                case DbJoinExpression j:
                    s = Join(j);
                    break;
                case DbCrossJoinExpression cj:
                    s = CrossJoin(cj);
                    break;
                case DbUnionAllExpression u:
                    s = new Select { Raw = "(" + Render(Relational(u.Left)) + ") UNION ALL (" + Render(Relational(u.Right)) + ")" };
                    break;
                case DbIntersectExpression i:
                    s = new Select { Raw = "(" + Render(Relational(i.Left)) + ") INTERSECT (" + Render(Relational(i.Right)) + ")" };
                    break;
                case DbExceptExpression x:
                    s = new Select { Raw = "(" + Render(Relational(x.Left)) + ") EXCEPT (" + Render(Relational(x.Right)) + ")" };
                    break;
                case DbNewInstanceExpression n when n.ResultType.EdmType is CollectionType:
                    s = Values(n);
                    break;
                default:
                    throw new NotSupportedException("Query expression not supported by this MySQL provider: " + e.ExpressionKind);
            }
            s.ElementType = ElementOf(e.ResultType);
            return s;
        }

        private string SortKey(DbSortClause c) => Expr(c.Expression) + (c.Ascending ? " ASC" : " DESC");

        private Select GroupBy(DbGroupByExpression g)
        {
            var s = Bind(g.Input.Expression, g.Input.VariableName, Plain);
            aliases[g.Input.GroupVariableName] = aliases[g.Input.VariableName];
            s.OrderBy = null;
            var names = ((RowType)ElementOf(g.ResultType)).Properties.Select(p => p.Name).ToList();
            var cols = new List<string>();
            var keys = new List<string>();
            int n = 0;
            foreach (var k in g.Keys)
            {
                string text = Expr(k);
                keys.Add(text);
                cols.Add(text + " AS " + Q(names[n++]));
            }
            foreach (var a in g.Aggregates)
                cols.Add(Aggregate(a) + " AS " + Q(names[n++]));
            s.Columns = cols;
            s.GroupBy = keys;
            return s;
        }

        private string Aggregate(DbAggregate a)
        {
            if (!(a is DbFunctionAggregate fa))
                throw new NotSupportedException("Aggregate not supported by this MySQL provider: " + a.GetType().Name);
            string arg = fa.Arguments.Count == 0 ? "*" : string.Join(", ", fa.Arguments.Select(Expr));
            if (fa.Distinct) arg = "DISTINCT " + arg;
            switch (fa.Function.Name)
            {
                case "Count":
                case "BigCount": return "COUNT(" + arg + ")";
                case "Max": return "MAX(" + arg + ")";
                case "Min": return "MIN(" + arg + ")";
                case "Sum": return "SUM(" + arg + ")";
                case "Avg": return "AVG(" + arg + ")";
                default: throw new NotSupportedException("Aggregate not supported by this MySQL provider: " + fa.Function.Name);
            }
        }

        private string FromItem(DbExpressionBinding b)
        {
            aliases[b.VariableName] = b.VariableName;
            if (b.Expression is DbScanExpression scan) return TableName(scan.Target) + " AS " + Q(b.VariableName);
            return "(" + Render(Relational(b.Expression)) + ") AS " + Q(b.VariableName);
        }

        private List<string> BindingColumns(IEnumerable<DbExpressionBinding> bindings)
        {
            var cols = new List<string>();
            foreach (var b in bindings)
                foreach (var c in Columns(ElementOf(b.Expression.ResultType)))
                    cols.Add(Q(b.VariableName) + "." + Q(c) + " AS " + Q(b.VariableName + "." + c));
            return cols;
        }

        private Select Join(DbJoinExpression j)
        {
            string kind;
            switch (j.ExpressionKind)
            {
                case DbExpressionKind.InnerJoin: kind = " INNER JOIN "; break;
                case DbExpressionKind.LeftOuterJoin: kind = " LEFT OUTER JOIN "; break;
                default: throw new NotSupportedException("MySQL has no " + j.ExpressionKind);
            }
            string from = FromItem(j.Left) + kind + FromItem(j.Right) + " ON " + Expr(j.JoinCondition);
            return new Select { From = from, Columns = BindingColumns(new[] { j.Left, j.Right }) };
        }

        private Select CrossJoin(DbCrossJoinExpression cj)
        {
            string from = string.Join(" CROSS JOIN ", cj.Inputs.Select(FromItem));
            return new Select { From = from, Columns = BindingColumns(cj.Inputs) };
        }

        private Select Values(DbNewInstanceExpression n)
        {
            var element = ElementOf(n.ResultType);
            if (n.Arguments.Count == 0)
            {
                var nulls = Columns(element).Select(c => "NULL AS " + Q(c));
                return new Select { Raw = "SELECT " + string.Join(", ", nulls) + " FROM DUAL WHERE 1 = 0" };
            }
            var rows = n.Arguments.Select(a => "SELECT " + string.Join(", ", Flatten(a, "")));
            return new Select { Raw = string.Join(" UNION ALL ", rows) };
        }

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
                case DbNullExpression _:
                    foreach (var c in Columns(type)) into.Add("NULL AS " + Q(Join(path, c)));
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
                case DbArithmeticExpression ar: return Arithmetic(ar);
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
                case DbInExpression inx:
                    return "(" + Expr(inx.Item) + " IN (" + string.Join(", ", inx.List.Select(Expr)) + "))";
                case DbFunctionExpression f: return Function(f);
                case DbElementExpression el: return "(" + Render(Relational(el.Argument)) + ")";
                case DbIsEmptyExpression empty: return "(NOT EXISTS (" + Render(Relational(empty.Argument)) + "))";
                default:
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

        private static bool IsIntegral(TypeUsage t)
        {
            if (!(t.EdmType is PrimitiveType pt)) return false;
            switch (pt.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64:
                    return true;
                default:
                    return false;
            }
        }

        private string Arithmetic(DbArithmeticExpression a)
        {
            var args = a.Arguments;
            switch (a.ExpressionKind)
            {
                case DbExpressionKind.UnaryMinus: return "(-" + Expr(args[0]) + ")";
                case DbExpressionKind.Plus: return "(" + Expr(args[0]) + " + " + Expr(args[1]) + ")";
                case DbExpressionKind.Minus: return "(" + Expr(args[0]) + " - " + Expr(args[1]) + ")";
                case DbExpressionKind.Multiply: return "(" + Expr(args[0]) + " * " + Expr(args[1]) + ")";
                case DbExpressionKind.Divide:
                    return "(" + Expr(args[0]) + (IsIntegral(a.ResultType) ? " DIV " : " / ") + Expr(args[1]) + ")";
                case DbExpressionKind.Modulo: return "(" + Expr(args[0]) + " % " + Expr(args[1]) + ")";
                default: throw new NotSupportedException(a.ExpressionKind.ToString());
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
                case decimal m: return m.ToString(CultureInfo.InvariantCulture);
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                default:
                    // Strings, dates, times, guids and bytes travel as parameters: no quoting rules to get wrong.
                    return AddValueParameter(value, type);
            }
        }

        private string Cast(DbCastExpression c)
        {
            string arg = Expr(c.Argument);
            if (!(c.ResultType.EdmType is PrimitiveType pt)) return arg;
            switch (pt.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64:
                    return "CAST(" + arg + " AS SIGNED)";
                case PrimitiveTypeKind.Byte:
                    return "CAST(" + arg + " AS UNSIGNED)";
                case PrimitiveTypeKind.Single:
                case PrimitiveTypeKind.Double:
                    return "(" + arg + " + 0E0)";
                case PrimitiveTypeKind.Decimal:
                {
                    byte p = 65, s = 30;
                    if (c.ResultType.Facets.TryGetValue("Precision", false, out var pf) && pf.Value is byte pv) p = pv;
                    if (c.ResultType.Facets.TryGetValue("Scale", false, out var sf) && sf.Value is byte sv) s = sv;
                    return "CAST(" + arg + " AS DECIMAL(" + p + ", " + s + "))";
                }
                case PrimitiveTypeKind.String:
                case PrimitiveTypeKind.Guid:
                    return "CAST(" + arg + " AS CHAR)";
                case PrimitiveTypeKind.DateTime: return "CAST(" + arg + " AS DATETIME)";
                case PrimitiveTypeKind.Time: return "CAST(" + arg + " AS TIME)";
                case PrimitiveTypeKind.Binary: return "CAST(" + arg + " AS BINARY)";
                default: return arg;
            }
        }

        // ------------------------------------------------------------------ functions

        private string Function(DbFunctionExpression f)
        {
            var fn = f.Function;
            var a = f.Arguments;
            if (fn.NamespaceName != "Edm")
            {
                // A store function named in the SSDL.
                string name = string.IsNullOrEmpty(fn.Schema) ? fn.Name : fn.Schema + "." + fn.Name;
                if (fn.NiladicFunctionAttribute) return name;
                return name + "(" + string.Join(", ", a.Select(Expr)) + ")";
            }
            string Call(string sqlName) => sqlName + "(" + string.Join(", ", a.Select(Expr)) + ")";
            string Add(string unit) => "DATE_ADD(" + Expr(a[0]) + ", INTERVAL " + Expr(a[1]) + " " + unit + ")";
            string Diff(string unit) => "TIMESTAMPDIFF(" + unit + ", " + Expr(a[0]) + ", " + Expr(a[1]) + ")";
            switch (fn.Name)
            {
                // strings
                case "Concat": return Call("CONCAT");
                case "Contains": return Like(a[0], a[1], true, true);
                case "StartsWith": return Like(a[0], a[1], false, true);
                case "EndsWith": return Like(a[0], a[1], true, false);
                case "IndexOf": return Call("LOCATE");
                case "Length": return Call("CHAR_LENGTH");
                case "Substring": return Call("SUBSTRING");
                case "ToLower": return Call("LOWER");
                case "ToUpper": return Call("UPPER");
                case "Trim": return Call("TRIM");
                case "LTrim": return Call("LTRIM");
                case "RTrim": return Call("RTRIM");
                case "Replace": return Call("REPLACE");
                case "Left": return Call("LEFT");
                case "Right": return Call("RIGHT");
                case "Reverse": return Call("REVERSE");
                // dates
                case "Year": return Call("YEAR");
                case "Month": return Call("MONTH");
                case "Day": return Call("DAYOFMONTH");
                case "DayOfYear": return Call("DAYOFYEAR");
                case "Hour": return Call("HOUR");
                case "Minute": return Call("MINUTE");
                case "Second": return Call("SECOND");
                case "Millisecond": return "(MICROSECOND(" + Expr(a[0]) + ") DIV 1000)";
                case "CurrentDateTime": return "NOW()";
                case "CurrentUtcDateTime": return "UTC_TIMESTAMP()";
                case "TruncateTime": return "CAST(DATE(" + Expr(a[0]) + ") AS DATETIME)";
                case "AddYears": return Add("YEAR");
                case "AddMonths": return Add("MONTH");
                case "AddDays": return Add("DAY");
                case "AddHours": return Add("HOUR");
                case "AddMinutes": return Add("MINUTE");
                case "AddSeconds": return Add("SECOND");
                case "DiffYears": return Diff("YEAR");
                case "DiffMonths": return Diff("MONTH");
                case "DiffDays": return Diff("DAY");
                case "DiffHours": return Diff("HOUR");
                case "DiffMinutes": return Diff("MINUTE");
                case "DiffSeconds": return Diff("SECOND");
                // numbers
                case "Abs": return Call("ABS");
                case "Ceiling": return Call("CEILING");
                case "Floor": return Call("FLOOR");
                case "Round": return Call("ROUND");
                case "Truncate": return Call("TRUNCATE");
                case "Power": return Call("POW");
                case "BitwiseAnd": return "(" + Expr(a[0]) + " & " + Expr(a[1]) + ")";
                case "BitwiseOr": return "(" + Expr(a[0]) + " | " + Expr(a[1]) + ")";
                case "BitwiseXor": return "(" + Expr(a[0]) + " ^ " + Expr(a[1]) + ")";
                case "BitwiseNot": return "(~" + Expr(a[0]) + ")";
                case "NewGuid": return "UUID()";
                default:
                    throw new NotSupportedException("Function not supported by this MySQL provider: Edm." + fn.Name);
            }
        }

        /// <summary>StartsWith/EndsWith/Contains as LIKE, with %, _ and the escape character escaped.</summary>
        private string Like(DbExpression target, DbExpression search, bool anyBefore, bool anyAfter)
        {
            string pattern;
            if (search is DbConstantExpression c && c.Value is string text)
            {
                string escaped = text.Replace(LikeEscape.ToString(), new string(LikeEscape, 2))
                    .Replace("%", LikeEscape + "%").Replace("_", LikeEscape + "_");
                pattern = AddValueParameter((anyBefore ? "%" : "") + escaped + (anyAfter ? "%" : ""), c.ResultType);
            }
            else
            {
                string s = Expr(search);
                string e = "'" + LikeEscape + "'";
                string escaped = "REPLACE(REPLACE(REPLACE(" + s + ", " + e + ", '" + LikeEscape + LikeEscape + "'), '%', '"
                    + LikeEscape + "%'), '_', '" + LikeEscape + "_')";
                pattern = "CONCAT(" + (anyBefore ? "'%', " : "") + escaped + (anyAfter ? ", '%'" : "") + ")";
            }
            return "(" + Expr(target) + " LIKE " + pattern + " ESCAPE '" + LikeEscape + "')";
        }

        // ------------------------------------------------------------------ insert, update, delete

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
            var byColumn = new Dictionary<string, string>();
            foreach (DbSetClause sc in tree.SetClauses)
            {
                string col = ((DbPropertyExpression)sc.Property).Property.Name;
                string value = DmlValue(sc.Value);
                cols.Add(Q(col));
                values.Add(value);
                byColumn[col] = value;
            }
            var sb = new StringBuilder("INSERT INTO ").Append(table)
                .Append("(").Append(string.Join(", ", cols)).Append(") VALUES (").Append(string.Join(", ", values)).Append(")");
            if (tree.Returning != null)
            {
                // The new row is found again by its key: the identity key through LAST_INSERT_ID(),
                // any other key member through the value just inserted.
                var keyPredicates = new List<string>();
                foreach (var key in set.ElementType.KeyMembers.OfType<EdmProperty>())
                {
                    if (key.IsStoreGeneratedIdentity) keyPredicates.Add(Q(key.Name) + " = LAST_INSERT_ID()");
                    else if (byColumn.TryGetValue(key.Name, out var v)) keyPredicates.Add(Q(key.Name) + " = " + v);
                    else throw new NotSupportedException("Key column " + key.Name + " is neither inserted nor an identity");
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
            string where = Expr(tree.Predicate);
            if (sets.Count == 0)
            {
                // Nothing to write (e.g. only server-computed values are wanted back): a no-op
                // assignment still counts the row, so concurrency checks keep working.
                var first = tree.Target.Expression.ResultType.EdmType is CollectionType ct
                    ? ((EntityType)ct.TypeUsage.EdmType).KeyMembers.First().Name
                    : throw new NotSupportedException("Update target without a key");
                sets.Add(Q(first) + " = " + Q(first));
            }
            var sb = new StringBuilder("UPDATE ").Append(table).Append(" SET ").Append(string.Join(", ", sets))
                .Append(" WHERE ").Append(where);
            if (tree.Returning != null)
                sb.Append(";\nSELECT ").Append(string.Join(", ", Flatten(tree.Returning, "")))
                    .Append(" FROM ").Append(table).Append(" WHERE ROW_COUNT() > 0 AND ").Append(where);
            return sb.ToString();
        }

        private string DeleteText(DbDeleteCommandTree tree)
        {
            string table = DmlTarget(tree, out _);
            return "DELETE FROM " + table + " WHERE " + Expr(tree.Predicate);
        }

        /// <summary>Values written by DML: every non-null constant becomes a typed parameter.</summary>
        private string DmlValue(DbExpression e)
        {
            if (e is DbConstantExpression c && c.Value != null) return AddValueParameter(c.Value, c.ResultType);
            return Expr(e);
        }
    }
}
