using System;
using System.Collections.Generic;
using System.Linq;

namespace Dot.StreamObject
{
    /// <summary>
    /// A query on one entity's table: its root condition, order and row limit.
    /// </summary>
    public class CriteriaRetrieve
    {
        public Type EntityType { get; }
        public int Top { get; set; }
        public List<KeyValuePair<string, bool>> Orders = new List<KeyValuePair<string, bool>>();
        public Condition Root { get; private set; }

        public CriteriaRetrieve(Type type)
        {
            EntityType = type;
        }

        public void OrderBy(string column, bool ascending)
        {
            Orders.Add(new KeyValuePair<string, bool>(column, ascending));
        }

        public Condition NewCondition()
        {
            Root = new Condition();
            return Root;
        }
    }

    /// <summary>
    /// Terms ANDed together; children ORed with one another, that group ANDed to the terms.
    /// An empty column name or an empty child adds nothing.
    /// </summary>
    public class Condition
    {
        private List<Tuple<string, string, object>> _Terms = new List<Tuple<string, string, object>>();
        private List<Condition> _Children = new List<Condition>();

        public void Equals(string column, object value) { Add(column, "{0} = {1}", value); }
        public void GreaterThan(string column, object value) { Add(column, "{0} > {1}", value); }
        public void LessThan(string column, object value) { Add(column, "{0} < {1}", value); }
        public void Expression(string column, object value) { Add(column, "{0} LIKE '%' || {1} || '%'", value); }

        public Condition NewCondition()
        {
            Condition condition = new Condition();
            _Children.Add(condition);
            return condition;
        }

        private void Add(string column, string format, object value)
        {
            if (!string.IsNullOrEmpty(column)) { _Terms.Add(Tuple.Create(column, format, value)); }
        }

        /// <summary>
        /// SQL of this condition ("" when empty); column turns a name into a checked column,
        /// each value is added to args as a parameter.
        /// </summary>
        public string ToSql(Func<string, string> column, List<object> args)
        {
            List<string> parts = new List<string>();
            foreach (Tuple<string, string, object> term in _Terms)
            {
                parts.Add(string.Format(term.Item2, column(term.Item1), "@p" + args.Count));
                args.Add(term.Item3);
            }
            List<string> children = _Children.Select(c => c.ToSql(column, args)).Where(s => s != "").ToList();
            if (children.Count > 0) { parts.Add("(" + string.Join(" OR ", children) + ")"); }
            return parts.Count == 0 ? "" : "(" + string.Join(" AND ", parts) + ")";
        }
    }
}
