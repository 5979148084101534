using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dot.StreamObject;
using Ixlelin.Framework.Business;

namespace Ixlelin.Framework
{
    /// <summary>
    /// Reads a query definition (ZZUSQL: its fields in ORDINAL order, ORDER_SEQ above 0 for the
    /// sort) and hands it out as oZZQLite.
    /// </summary>
    public class ZZSQLStatement : BLogic
    {
        public string UID_CODE { get; set; } = "";
        public int Restrict { get; set; }
        public ZZQLite oZZQLite { get; private set; }

        public void Process(string code)
        {
            oZZQLite = new ZZQLite(Trans, Restrict);
            foreach (DataRow row in Trans.Query("SELECT * FROM ZZUSQL WHERE USQL_CODE = @p0 ORDER BY ORDINAL", code).Rows)
            {
                AttributeMapping mapping = new AttributeMapping { Name = (string)row["COLUMN_NAME"], TableName = (string)row["TABLE_NAME"], ColumnName = (string)row["COLUMN_NAME"] };
                oZZQLite.AttributeMappings.Add(mapping);
                if (Convert.ToInt32(row["ORDER_SEQ"]) > 0) { oZZQLite.Orders.Add(Convert.ToInt32(row["ORDER_SEQ"]), mapping); }
            }

            // The live block's user sees no rows without ACCESS to UID_CODE, and only the rows
            // that the user's data permission allows.
            string logonId = XLiveManagement.Of(Trans, ZZLiveBlock).getValue("LOGON_ID");
            if (UID_CODE != "" && !new ZZDocsPermission { Trans = Trans }.AccessRight(UID_CODE, logonId, "ACCESS")) { oZZQLite.Wheres.Add("0 = 1"); }
            ZZDataPermission permission = new ZZDataPermission { Trans = Trans, ZZLOGON_ID = logonId };
            foreach (string table in oZZQLite.AttributeMappings.Select(m => m.TableName).Distinct())
            {
                Condition condition = new Condition();
                permission.TABLE_NAME = table;
                permission.AccessCondition(condition);
                oZZQLite.AddCondition(table, condition);
            }
        }
    }

    /// <summary>
    /// One query: its fields, where clauses and the SQL they make. Its values go to the
    /// StreamContext's Parameters, which the next QueryRows.Open takes.
    /// </summary>
    public class ZZQLite
    {
        private StreamContext _Trans;
        private int _Restrict;
        private List<object> _Values = new List<object>();

        internal List<string> Wheres = new List<string>();

        public List<AttributeMapping> AttributeMappings = new List<AttributeMapping>();
        public SortedList<int, AttributeMapping> Orders = new SortedList<int, AttributeMapping>();
        public string SQLStatement { get; private set; } = "";

        public ZZQLite(StreamContext trans, int restrict)
        {
            _Trans = trans;
            _Restrict = restrict;
        }

        private static string Field(AttributeMapping mapping)
        {
            return mapping.TableName + "." + mapping.ColumnName;
        }

        /// <summary>
        /// "" kind: the one column contains value; "ZZLOOKUP_ANY_COLUMN": any of the
        /// ";"-separated columns does. Nothing when columns or value is empty.
        /// </summary>
        public void AddXWhereClause(string kind, string columns, string value)
        {
            if (string.IsNullOrEmpty(columns) || string.IsNullOrEmpty(value)) { return; }
            List<string> terms = new List<string>();
            foreach (string name in kind == "ZZLOOKUP_ANY_COLUMN" ? columns.Split(';') : new string[] { columns })
            {
                if (name == "") { continue; }
                AttributeMapping mapping = AttributeMappings.FirstOrDefault(m => string.Equals(Field(m), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(m.ColumnName, name, StringComparison.OrdinalIgnoreCase));
                if (mapping == null) { throw new ArgumentException("Unknown field " + name); }
                terms.Add(Field(mapping) + " LIKE '%' || @p" + _Values.Count + " || '%'");
                _Values.Add(value);
            }
            if (terms.Count > 0) { Wheres.Add("(" + string.Join(" OR ", terms) + ")"); }
        }

        /// <summary>
        /// A condition on the columns of one of the query's tables.
        /// </summary>
        internal void AddCondition(string table, Condition condition)
        {
            string sql = condition.ToSql(name => _Trans.Column(table, name), _Values);
            if (sql != "") { Wheres.Add(sql); }
        }

        public void Make()
        {
            SQLStatement = "SELECT " + string.Join(", ", AttributeMappings.Select(Field))
                + " FROM " + string.Join(", ", AttributeMappings.Select(m => m.TableName).Distinct())
                + (Wheres.Count > 0 ? " WHERE " + string.Join(" AND ", Wheres) : "")
                + (Orders.Count > 0 ? " ORDER BY " + string.Join(", ", Orders.Values.Select(Field)) : "")
                + (_Restrict > 0 ? " LIMIT " + _Restrict : "");
            for (int i = 0; i < _Values.Count; i++) { _Trans.Parameters["@p" + i] = _Values[i]; }
        }
    }

    /// <summary>
    /// Whether a column is part of its table's primary key.
    /// </summary>
    public class ZZCOLUMN : BLogic
    {
        public bool PK_COLUMN_BIT { get; private set; }

        public void getDefault(string table, string column)
        {
            PK_COLUMN_BIT = Trans.KeyColumns(table).Contains(column, StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// A grid of query rows: declare the columns, then AddNew, set the values and PK_DATA, Update.
    /// </summary>
    public class Wxf
    {
        private DataRow _Row;

        public DataTable Table { get; private set; } = new DataTable();
        public List<AttributeMapping> Columns { get; } = new List<AttributeMapping>();

        public void XDeclareStart()
        {
            Table = new DataTable();
            Columns.Clear();
        }

        public void XDeclare(AttributeMapping mapping)
        {
            Columns.Add(mapping);
            Table.Columns.Add(mapping.Name, typeof(object));
        }

        public void XDeclareFinal()
        {
            Table.Columns.Add("PK_DATA", typeof(string));
        }

        public void AddNew()
        {
            _Row = Table.NewRow();
        }

        public object this[string name]
        {
            get { return _Row[name]; }
            set { _Row[name] = value ?? DBNull.Value; }
        }

        public string PK_DATA
        {
            get { return (string)_Row["PK_DATA"]; }
            set { _Row["PK_DATA"] = value; }
        }

        public void Update()
        {
            Table.Rows.Add(_Row);
        }
    }
}
