// Part of the stand-in EF6 provider for PostgreSQL: turns EF's command trees into PostgreSQL SQL. Each
// relational node becomes a SELECT that its parent extends while it can (a filter, then a projection, an
// ordering, a limit) and wraps as a subquery when it can't; EF's APPLY becomes a LATERAL join.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using Npgsql;

namespace EntityFrameworkNpgsql
{
    internal class SqlGenerator
    {
        /// <summary>
        /// A value in SQL: a leaf holds an expression, a row holds its members by name.
        /// </summary>
        private class Node
        {
            public string Sql;
            public Type Type;
            public List<KeyValuePair<string, Node>> Members;

            public Node this[string name]
            {
                get { return Members.First(m => m.Key == name).Value; }
            }
        }

        private class Sel
        {
            public string From;
            public bool Join;
            public Node Element;
            public List<string> Where = new List<string>();
            public List<string> Select;
            public Node Output;
            public string GroupBy, OrderBy, Limit, Offset;
            public bool Distinct;

            public bool Plain
            {
                get { return Select == null && Where.Count == 0 && OrderBy == null && Limit == null && Offset == null && !Distinct; }
            }
        }

        private readonly List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
        private readonly List<KeyValuePair<string, Node>> scope = new List<KeyValuePair<string, Node>>();
        private int aliases;

        public NpgsqlCommandDefinition Generate(DbCommandTree tree)
        {
            foreach (var parameter in tree.Parameters)
            {
                parameters.Add(new NpgsqlParameter(parameter.Key, NpgsqlServices.DbType(Kind(parameter.Value))));
            }
            var query = tree as DbQueryCommandTree;
            if (query != null)
            {
                Node output;
                var sql = Close(Rel(query.Query), out output);
                return new NpgsqlCommandDefinition(sql, parameters, Leaves(output).Select(l => l.Type).ToArray());
            }
            return new NpgsqlCommandDefinition(Modification(tree), parameters, null);
        }

        private string Modification(DbCommandTree tree)
        {
            DbExpressionBinding target;
            IList<DbModificationClause> setClauses = new DbModificationClause[0];
            DbExpression predicate = null, returning = null;
            var insert = tree as DbInsertCommandTree;
            var update = tree as DbUpdateCommandTree;
            var delete = tree as DbDeleteCommandTree;
            if (insert != null) { target = insert.Target; setClauses = insert.SetClauses; returning = insert.Returning; }
            else if (update != null) { target = update.Target; setClauses = update.SetClauses; predicate = update.Predicate; returning = update.Returning; }
            else if (delete != null) { target = delete.Target; predicate = delete.Predicate; }
            else throw new NotSupportedException(tree.GetType().Name);

            var set = (EntitySet)((DbScanExpression)target.Expression).Target;
            var table = Q(set.Table ?? set.Name);
            scope.Add(new KeyValuePair<string, Node>(target.VariableName, new Node
            {
                Members = set.ElementType.Properties.Select(p => new KeyValuePair<string, Node>(p.Name, new Node { Sql = Q(p.Name) })).ToList()
            }));
            var columns = setClauses.Cast<DbSetClause>().Select(c => Q(((DbPropertyExpression)c.Property).Property.Name)).ToList();
            var values = setClauses.Cast<DbSetClause>().Select(c => Scalar(c.Value)).ToList();
            string sql;
            if (insert != null)
            {
                sql = "INSERT INTO " + table + (columns.Count == 0 ? " DEFAULT VALUES" : " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")");
            }
            else if (update != null)
            {
                var assignments = columns.Select((c, i) => c + " = " + values[i]).ToList();
                if (assignments.Count == 0)
                {
                    var first = Q(set.ElementType.Properties[0].Name);
                    assignments.Add(first + " = " + first);
                }
                sql = "UPDATE " + table + " SET " + string.Join(", ", assignments) + " WHERE " + Scalar(predicate);
            }
            else
            {
                sql = "DELETE FROM " + table + " WHERE " + Scalar(predicate);
            }
            var row = returning as DbNewInstanceExpression;
            if (row != null)
            {
                var members = ((RowType)row.ResultType.EdmType).Properties;
                sql += " RETURNING " + string.Join(", ", row.Arguments.Select((a, i) => Scalar(a) + " AS " + Q(members[i].Name)));
            }
            return sql;
        }

        private Sel Rel(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                {
                    var set = (EntitySet)((DbScanExpression)e).Target;
                    var alias = Alias();
                    return new Sel
                    {
                        From = Q(set.Table ?? set.Name) + " AS " + alias,
                        Element = new Node
                        {
                            Members = set.ElementType.Properties.Select(p => new KeyValuePair<string, Node>(p.Name,
                                new Node { Sql = alias + "." + Q(p.Name), Type = Clr(p.TypeUsage) })).ToList()
                        }
                    };
                }
                case DbExpressionKind.Filter:
                {
                    var filter = (DbFilterExpression)e;
                    var s = Open(filter.Input.Expression);
                    s.Where.Add(In(filter.Input.VariableName, s.Element, () => Scalar(filter.Predicate)));
                    return s;
                }
                case DbExpressionKind.Project:
                {
                    var project = (DbProjectExpression)e;
                    var s = Rel(project.Input.Expression);
                    if (s.Select != null || s.Distinct) s = Wrap(s);
                    var columns = new List<string>();
                    s.Output = In(project.Input.VariableName, s.Element, () => Project(project.Projection, columns));
                    s.Select = columns;
                    return s;
                }
                case DbExpressionKind.Sort:
                {
                    var sort = (DbSortExpression)e;
                    var s = Open(sort.Input.Expression);
                    s.OrderBy = In(sort.Input.VariableName, s.Element, () => Keys(sort.SortOrder));
                    return s;
                }
                case DbExpressionKind.Skip:
                {
                    var skip = (DbSkipExpression)e;
                    var s = Open(skip.Input.Expression);
                    s.OrderBy = In(skip.Input.VariableName, s.Element, () => Keys(skip.SortOrder));
                    s.Offset = Scalar(skip.Count);
                    return s;
                }
                case DbExpressionKind.Limit:
                {
                    var limit = (DbLimitExpression)e;
                    var s = Rel(limit.Argument);
                    if (s.Limit != null) s = Wrap(s);
                    s.Limit = Scalar(limit.Limit);
                    return s;
                }
                case DbExpressionKind.Distinct:
                {
                    var s = Rel(((DbDistinctExpression)e).Argument);
                    if (s.Limit != null || s.Offset != null || s.Distinct || s.OrderBy != null) s = Wrap(s);
                    if (s.Select == null)
                    {
                        s.Select = new List<string>();
                        s.Output = Flatten(s.Element, s.Select);
                    }
                    s.Distinct = true;
                    return s;
                }
                case DbExpressionKind.GroupBy:
                {
                    var group = (DbGroupByExpression)e;
                    var s = Open(group.Input.Expression);
                    var members = ((RowType)((CollectionType)e.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    var columns = new List<string>();
                    var keys = In(group.Input.VariableName, s.Element, () => group.Keys.Select(Scalar).ToList());
                    var aggregates = In(group.Input.VariableName, s.Element, () => group.Aggregates.Select(Aggregate).ToList());
                    s.Output = new Node
                    {
                        Members = keys.Concat(aggregates).Select((sql, i) => new KeyValuePair<string, Node>(members[i].Name,
                            Flatten(new Node { Sql = sql, Type = Clr(members[i].TypeUsage) }, columns))).ToList()
                    };
                    s.Select = columns;
                    s.GroupBy = keys.Count > 0 ? string.Join(", ", keys) : null;
                    s.OrderBy = null;
                    return s;
                }
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                case DbExpressionKind.FullOuterJoin:
                {
                    var join = (DbJoinExpression)e;
                    Node left, right;
                    var l = Item(Rel(join.Left.Expression), out left);
                    var r = Item(Rel(join.Right.Expression), out right);
                    var on = In(join.Left.VariableName, left, () => In(join.Right.VariableName, right, () => Scalar(join.JoinCondition)));
                    var kind = e.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : e.ExpressionKind == DbExpressionKind.LeftOuterJoin ? " LEFT JOIN " : " FULL JOIN ";
                    return Joined(l + kind + r + " ON " + on, join.Left.VariableName, left, join.Right.VariableName, right);
                }
                case DbExpressionKind.CrossJoin:
                {
                    var items = new List<string>();
                    var element = new Node { Members = new List<KeyValuePair<string, Node>>() };
                    foreach (var input in ((DbCrossJoinExpression)e).Inputs)
                    {
                        Node node;
                        items.Add(Item(Rel(input.Expression), out node));
                        element.Members.Add(new KeyValuePair<string, Node>(input.VariableName, node));
                    }
                    return new Sel { From = string.Join(" CROSS JOIN ", items), Join = true, Element = element };
                }
                case DbExpressionKind.CrossApply:
                case DbExpressionKind.OuterApply:
                {
                    var apply = (DbApplyExpression)e;
                    Node left, output = null;
                    var l = Item(Rel(apply.Input.Expression), out left);
                    var sql = In(apply.Input.VariableName, left, () => Close(Rel(apply.Apply.Expression), out output));
                    var alias = Alias();
                    var from = l + (e.ExpressionKind == DbExpressionKind.CrossApply ? " CROSS JOIN LATERAL (" : " LEFT JOIN LATERAL (") + sql + ") AS " + alias
                        + (e.ExpressionKind == DbExpressionKind.OuterApply ? " ON TRUE" : "");
                    return Joined(from, apply.Input.VariableName, left, apply.Apply.VariableName, Qualify(output, alias));
                }
                case DbExpressionKind.UnionAll:
                case DbExpressionKind.Intersect:
                case DbExpressionKind.Except:
                {
                    var binary = (DbBinaryExpression)e;
                    Node left, right;
                    var l = Close(Rel(binary.Left), out left);
                    var r = Close(Rel(binary.Right), out right);
                    var op = e.ExpressionKind == DbExpressionKind.UnionAll ? " UNION ALL " : e.ExpressionKind == DbExpressionKind.Intersect ? " INTERSECT " : " EXCEPT ";
                    var alias = Alias();
                    return new Sel { From = "((" + l + ")" + op + "(" + r + ")) AS " + alias, Element = Qualify(left, alias) };
                }
                case DbExpressionKind.NewInstance:
                {
                    var alias = Alias();
                    var rows = ((DbNewInstanceExpression)e).Arguments.Select(a => "SELECT " + Scalar(a) + " AS " + Q("c1")).ToList();
                    var element = ((CollectionType)e.ResultType.EdmType).TypeUsage;
                    if (rows.Count == 0) rows.Add("SELECT CAST(NULL AS " + StoreType(element) + ") AS " + Q("c1") + " WHERE FALSE");
                    return new Sel
                    {
                        From = "(" + string.Join(" UNION ALL ", rows) + ") AS " + alias,
                        Element = new Node { Sql = alias + "." + Q("c1"), Type = Clr(element) }
                    };
                }
                default:
                    throw new NotSupportedException("Relational expression " + e.ExpressionKind);
            }
        }

        /// <summary>
        /// The input as a selection that can still take a WHERE, GROUP BY or ORDER BY: wrapped when it is
        /// already projected, limited or distinct.
        /// </summary>
        private Sel Open(DbExpression input)
        {
            var s = Rel(input);
            return s.Select != null || s.Limit != null || s.Offset != null || s.Distinct ? Wrap(s) : s;
        }

        private static Sel Joined(string from, string leftName, Node left, string rightName, Node right)
        {
            return new Sel
            {
                From = from,
                Join = true,
                Element = new Node { Members = new List<KeyValuePair<string, Node>> { new KeyValuePair<string, Node>(leftName, left), new KeyValuePair<string, Node>(rightName, right) } }
            };
        }

        private string Keys(IList<DbSortClause> keys)
        {
            return string.Join(", ", keys.Select(k => Scalar(k.Expression) + (k.Ascending ? " ASC NULLS FIRST" : " DESC NULLS LAST")));
        }

        /// <summary>
        /// A FROM item for the selection: a plain table or join as it is, anything else as a subquery.
        /// </summary>
        private string Item(Sel s, out Node element)
        {
            if (s.Plain)
            {
                element = s.Element;
                return s.Join ? "(" + s.From + ")" : s.From;
            }
            Node output;
            var sql = Close(s, out output);
            var alias = Alias();
            element = Qualify(output, alias);
            return "(" + sql + ") AS " + alias;
        }

        private Sel Wrap(Sel s)
        {
            Node element;
            var from = Item(s, out element);
            return new Sel { From = from, Element = element };
        }

        private string Close(Sel s, out Node output)
        {
            if (s.Select == null)
            {
                s.Select = new List<string>();
                s.Output = Flatten(s.Element, s.Select);
            }
            if (s.Select.Count == 0) s.Select.Add("1");
            output = s.Output;
            return "SELECT " + (s.Distinct ? "DISTINCT " : "") + string.Join(", ", s.Select) + " FROM " + s.From
                + (s.Where.Count > 0 ? " WHERE " + string.Join(" AND ", s.Where) : "")
                + (s.GroupBy != null ? " GROUP BY " + s.GroupBy : "")
                + (s.OrderBy != null ? " ORDER BY " + s.OrderBy : "")
                + (s.Limit != null ? " LIMIT " + s.Limit : "")
                + (s.Offset != null ? " OFFSET " + s.Offset : "");
        }

        /// <summary>
        /// Adds each leaf of the node to the select list under the next column name and returns the node
        /// over those names.
        /// </summary>
        private static Node Flatten(Node node, List<string> columns)
        {
            if (node.Members == null)
            {
                var name = Q("c" + (columns.Count + 1));
                columns.Add(node.Sql + " AS " + name);
                return new Node { Sql = name, Type = node.Type };
            }
            return new Node { Members = node.Members.Select(m => new KeyValuePair<string, Node>(m.Key, Flatten(m.Value, columns))).ToList() };
        }

        private static Node Qualify(Node node, string alias)
        {
            if (node.Members == null) return new Node { Sql = alias + "." + node.Sql, Type = node.Type };
            return new Node { Members = node.Members.Select(m => new KeyValuePair<string, Node>(m.Key, Qualify(m.Value, alias))).ToList() };
        }

        private static IEnumerable<Node> Leaves(Node node)
        {
            return node.Members == null ? new[] { node } : node.Members.SelectMany(m => Leaves(m.Value));
        }

        private Node Project(DbExpression e, List<string> columns)
        {
            var row = e as DbNewInstanceExpression;
            if (row != null && !(e.ResultType.EdmType is CollectionType))
            {
                var members = ((StructuralType)e.ResultType.EdmType).Members;
                return new Node { Members = row.Arguments.Select((a, i) => new KeyValuePair<string, Node>(members[i].Name, Project(a, columns))).ToList() };
            }
            if (e.ResultType.EdmType is StructuralType) return Flatten(Resolve(e), columns);
            return Flatten(new Node { Sql = Scalar(e), Type = Clr(e.ResultType) }, columns);
        }

        private T In<T>(string variable, Node node, Func<T> body)
        {
            scope.Add(new KeyValuePair<string, Node>(variable, node));
            try
            {
                return body();
            }
            finally
            {
                scope.RemoveAt(scope.Count - 1);
            }
        }

        private Node Resolve(DbExpression e)
        {
            var variable = e as DbVariableReferenceExpression;
            if (variable != null) return scope.Last(s => s.Key == variable.VariableName).Value;
            var property = e as DbPropertyExpression;
            if (property != null) return Resolve(property.Instance)[property.Property.Name];
            throw new NotSupportedException("Row expression " + e.ExpressionKind);
        }

        private string Scalar(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                {
                    var value = ((DbConstantExpression)e).Value;
                    if (value is bool) return (bool)value ? "TRUE" : "FALSE";
                    var parameter = new NpgsqlParameter("p" + parameters.Count, NpgsqlServices.DbType(Kind(e.ResultType))) { Value = value };
                    parameters.Add(parameter);
                    return "@" + parameter.ParameterName;
                }
                case DbExpressionKind.Null:
                    return "CAST(NULL AS " + StoreType(e.ResultType) + ")";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Property:
                case DbExpressionKind.VariableReference:
                {
                    var node = Resolve(e);
                    return node.Sql ?? Leaves(node).First().Sql;
                }
                case DbExpressionKind.Equals: return Binary(e, " = ");
                case DbExpressionKind.NotEquals: return Binary(e, " <> ");
                case DbExpressionKind.LessThan: return Binary(e, " < ");
                case DbExpressionKind.LessThanOrEquals: return Binary(e, " <= ");
                case DbExpressionKind.GreaterThan: return Binary(e, " > ");
                case DbExpressionKind.GreaterThanOrEquals: return Binary(e, " >= ");
                case DbExpressionKind.And: return Binary(e, " AND ");
                case DbExpressionKind.Or: return Binary(e, " OR ");
                case DbExpressionKind.Plus: return Arithmetic(e, " + ");
                case DbExpressionKind.Minus: return Arithmetic(e, " - ");
                case DbExpressionKind.Multiply: return Arithmetic(e, " * ");
                case DbExpressionKind.Divide: return Arithmetic(e, " / ");
                case DbExpressionKind.Modulo: return Arithmetic(e, " % ");
                case DbExpressionKind.UnaryMinus: return "(-" + Scalar(((DbArithmeticExpression)e).Arguments[0]) + ")";
                case DbExpressionKind.Not: return "(NOT " + Scalar(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull: return "(" + Scalar(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.IsEmpty:
                {
                    Node output;
                    return "(NOT EXISTS (" + Close(Rel(((DbIsEmptyExpression)e).Argument), out output) + "))";
                }
                case DbExpressionKind.Element:
                {
                    Node output;
                    return "(" + Close(Rel(((DbElementExpression)e).Argument), out output) + ")";
                }
                case DbExpressionKind.Case:
                {
                    var c = (DbCaseExpression)e;
                    return "(CASE" + string.Concat(c.When.Select((w, i) => " WHEN " + Scalar(w) + " THEN " + Scalar(c.Then[i]))) + " ELSE " + Scalar(c.Else) + " END)";
                }
                case DbExpressionKind.Cast:
                {
                    var argument = ((DbCastExpression)e).Argument;
                    if (Kind(argument.ResultType) == PrimitiveTypeKind.Guid && Kind(e.ResultType) == PrimitiveTypeKind.String)
                    {
                        // SQL Server writes a GUID in capitals.
                        return "CAST(upper(CAST(" + Scalar(argument) + " AS text)) AS citext)";
                    }
                    return "CAST(" + Scalar(argument) + " AS " + StoreType(e.ResultType) + ")";
                }
                case DbExpressionKind.Like:
                {
                    var like = (DbLikeExpression)e;
                    return "(" + Scalar(like.Argument) + " LIKE " + Scalar(like.Pattern)
                        + (like.Escape.ExpressionKind == DbExpressionKind.Null ? "" : " ESCAPE " + Scalar(like.Escape)) + ")";
                }
                case DbExpressionKind.In:
                {
                    var i = (DbInExpression)e;
                    return "(" + Scalar(i.Item) + " IN (" + string.Join(", ", i.List.Select(Scalar)) + "))";
                }
                case DbExpressionKind.Function:
                    return Function((DbFunctionExpression)e);
                default:
                    throw new NotSupportedException("Expression " + e.ExpressionKind);
            }
        }

        private string Binary(DbExpression e, string op)
        {
            var b = (DbBinaryExpression)e;
            return "(" + Scalar(b.Left) + op + Scalar(b.Right) + ")";
        }

        private string Arithmetic(DbExpression e, string op)
        {
            var a = ((DbArithmeticExpression)e).Arguments;
            return "(" + Scalar(a[0]) + op + Scalar(a[1]) + ")";
        }

        private string Function(DbFunctionExpression e)
        {
            var a = e.Arguments.Select(Scalar).ToList();
            switch (e.Function.Name)
            {
                case "Contains": return "(strpos(lower(" + a[0] + "), lower(" + a[1] + ")) > 0)";
                case "StartsWith": return "(strpos(lower(" + a[0] + "), lower(" + a[1] + ")) = 1)";
                case "EndsWith": return "(right(lower(" + a[0] + "), char_length(" + a[1] + ")) = lower(" + a[1] + "))";
                case "IndexOf": return "strpos(lower(" + a[1] + "), lower(" + a[0] + "))";
                case "ToUpper": return Citext("upper(" + a[0] + ")");
                case "ToLower": return Citext("lower(" + a[0] + ")");
                case "Trim": return Citext("btrim(" + a[0] + ")");
                case "LTrim": return Citext("ltrim(" + a[0] + ")");
                case "RTrim": return Citext("rtrim(" + a[0] + ")");
                case "Length": return "char_length(" + a[0] + ")";
                case "Substring": return Citext("substr(" + string.Join(", ", a) + ")");
                case "Left": return Citext("left(" + a[0] + ", " + a[1] + ")");
                case "Right": return Citext("right(" + a[0] + ", " + a[1] + ")");
                case "Replace": return Citext("replace(" + string.Join(", ", a) + ")");
                case "Concat": return Citext("(" + a[0] + " || " + a[1] + ")");
                case "NewGuid": return "gen_random_uuid()";
                case "CurrentDateTime": return "LOCALTIMESTAMP";
                case "Abs": return "abs(" + a[0] + ")";
                // Only the canonical functions listed above are translated, and any other, such as
                // Round, Floor or Year, throws NotSupportedException here, whereas the Npgsql
                // provider for Entity Framework 6 translates those into PostgreSQL functions.
                default: throw new NotSupportedException("Function " + e.Function.FullName);
            }
        }

        /// <summary>
        /// PostgreSQL's string functions answer text; the result is cast back to citext so that a
        /// comparison with it still ignores case, as SQL Server's does.
        /// </summary>
        private static string Citext(string sql)
        {
            return "CAST(" + sql + " AS citext)";
        }

        private string Aggregate(DbAggregate aggregate)
        {
            var function = (DbFunctionAggregate)aggregate;
            var name = function.Function.Name == "Count" || function.Function.Name == "BigCount" ? "count" : function.Function.Name == "Average" ? "avg" : function.Function.Name.ToLowerInvariant();
            return name + "(" + (function.Distinct ? "DISTINCT " : "") + string.Join(", ", aggregate.Arguments.Select(Scalar)) + ")";
        }

        private string Alias()
        {
            return Q("t" + ++aliases);
        }

        private static string Q(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static PrimitiveTypeKind Kind(TypeUsage type)
        {
            return ((PrimitiveType)type.EdmType).PrimitiveTypeKind;
        }

        private static string StoreType(TypeUsage type)
        {
            return NpgsqlServices.StoreTypeName(Kind(type));
        }

        private static Type Clr(TypeUsage type)
        {
            var primitive = type.EdmType as PrimitiveType;
            return primitive == null ? null : primitive.ClrEquivalentType;
        }
    }
}
