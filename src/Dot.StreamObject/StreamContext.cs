using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;

namespace Dot.StreamObject
{
    /// <summary>
    /// One unit of work on the SQLite database named by a connection string in web.config.
    /// A Writeable context keeps one transaction open until Commit, RollBack or Close; work not
    /// committed is rolled back on Close. Other contexts open the database for each call.
    /// </summary>
    public class StreamContext
    {
        /// <summary>
        /// Built once in the constructor, with |DataDirectory| already replaced.
        /// </summary>
        private string _ConnectionString;
        /// <summary>
        /// Null until the first command; Close sets it back to null, so the next command opens a
        /// new connection.
        /// </summary>
        private SqliteConnection _Connection;
        /// <summary>
        /// Stays null in a context that is not Writeable, so its commands run without a
        /// transaction.
        /// </summary>
        private SqliteTransaction _Transaction;
        private Dictionary<string, DataTable> _Tables = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Must be set before the first command, because the transaction is begun only when the
        /// connection opens. While it is true, Query also leaves the connection open between calls.
        /// </summary>
        public bool Writeable { get; set; }

        /// <summary>
        /// Values of the next QueryRows.Open, by parameter name; set by ZZQLite.Make.
        /// </summary>
        public Dictionary<string, object> Parameters = new Dictionary<string, object>();

        public StreamContext(string dbName)
        {
            // Fails at construction when web.config has no connection string of that name.
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings[dbName];
            if (setting == null) { throw new ArgumentException("No connection string named " + dbName); }
            // Falls back to "." when the app domain has no DataDirectory. For example, "Data
            // Source=|DataDirectory|stock.db" with DataDirectory "/app/App_Data" becomes
            // "/app/App_Data/stock.db".
            string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? ".";
            _ConnectionString = setting.ConnectionString.Replace("|DataDirectory|", dataDirectory + "/");
        }

        #region Commands
        private SqliteCommand Command(string sql, IDictionary<string, object> args)
        {
            // Opens the connection lazily, so constructing a context does not touch the database.
            if (_Connection == null)
            {
                _Connection = new SqliteConnection(_ConnectionString);
                _Connection.Open();
                if (Writeable) { _Transaction = _Connection.BeginTransaction(); }
            }
            SqliteCommand command = _Connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = _Transaction;
            foreach (KeyValuePair<string, object> arg in args)
            {
                // A null value is sent as DBNull; this is how SaveChanges' cleared dates reach the
                // table as NULL.
                command.Parameters.AddWithValue(arg.Key, arg.Value ?? DBNull.Value);
            }
            return command;
        }

        private static Dictionary<string, object> Args(IList<object> values)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            // Names values by position, matching the @pN text written by Condition.ToSql and
            // KeyWhere. For example, values [x, y] become @p0 = x and @p1 = y.
            for (int i = 0; i < values.Count; i++) { args["@p" + i] = values[i]; }
            return args;
        }

        /// <summary>
        /// Rows of a query, values given as @p0, @p1, ...
        /// </summary>
        public DataTable Query(string sql, params object[] values)
        {
            return Query(sql, Args(values));
        }

        public DataTable Query(string sql, IDictionary<string, object> args)
        {
            DataTable table = new DataTable();
            try
            {
                using (SqliteCommand command = Command(sql, args))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    // Every column is typed object, so values keep whatever type the reader
                    // returned; Fill converts them later.
                    for (int i = 0; i < reader.FieldCount; i++) { table.Columns.Add(reader.GetName(i), typeof(object)); }
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        table.Rows.Add(row);
                    }
                }
            }
            finally
            {
                // Runs in finally so that a failed read also closes the connection; in a read-only
                // context each Query opens and closes its own connection.
                if (!Writeable) { Close(); }
            }
            return table;
        }

        private void Execute(string sql, IList<object> values)
        {
            // Writes are allowed only in a Writeable context, so each one joins the open
            // transaction.
            if (!Writeable) { throw new InvalidOperationException("StreamContext is not Writeable"); }
            using (SqliteCommand command = Command(sql, Args(values))) { command.ExecuteNonQuery(); }
        }

        public void Commit()
        {
            if (_Transaction == null) { return; }
            _Transaction.Commit();
            // A new transaction starts at once, so writes after a Commit are still held until the
            // next Commit or Close.
            _Transaction = _Connection.BeginTransaction();
        }

        public void RollBack()
        {
            if (_Transaction == null) { return; }
            _Transaction.Rollback();
            _Transaction = _Connection.BeginTransaction();
        }

        public void Close()
        {
            // Work that was not committed is rolled back here; the transaction is ended before its
            // connection closes.
            if (_Transaction != null) { _Transaction.Rollback(); _Transaction = null; }
            if (_Connection != null) { _Connection.Close(); _Connection = null; }
        }
        #endregion

        #region Columns
        /// <summary>
        /// The table's own definition: one row a column, pk above 0 for the primary key's.
        /// </summary>
        private DataTable Definition(string table)
        {
            // Double quotes are stripped from the name before it is quoted. The result is cached,
            // and because it runs through Query, a read-only context opens and closes a connection
            // the first time only.
            if (!_Tables.ContainsKey(table)) { _Tables[table] = Query("PRAGMA table_info(\"" + table.Replace("\"", "") + "\")"); }
            return _Tables[table];
        }

        public List<string> KeyColumns(string table)
        {
            // pk is 0 for columns outside the key and otherwise the column's place in it. For
            // example, WH_CODE with pk 2 and LOC_CODE with pk 1 give [LOC_CODE, WH_CODE]. A table
            // without a primary key gives an empty list.
            return Definition(table).Rows.Cast<DataRow>().Where(r => Convert.ToInt32(r["pk"]) > 0)
                .OrderBy(r => Convert.ToInt32(r["pk"])).Select(r => (string)r["name"]).ToList();
        }

        /// <summary>
        /// The column a name stands for ("LOC_CODE" or "WHLOCTM.LOC_CODE"); throws for a name
        /// that is not one of the table's columns.
        /// </summary>
        public string Column(string table, string name)
        {
            // For table WHLOCTM, "loc_code" and "WHLOCTM.LOC_CODE" both pass; "X.LOC_CODE" and
            // "A.B.LOC_CODE" throw. The result is always prefixed with the table name as the
            // caller gave it.
            string[] parts = name.Split('.');
            string column = parts[parts.Length - 1];
            bool known = parts.Length <= 2 && (parts.Length == 1 || string.Equals(parts[0], table, StringComparison.OrdinalIgnoreCase))
                && Definition(table).Rows.Cast<DataRow>().Any(r => string.Equals((string)r["name"], column, StringComparison.OrdinalIgnoreCase));
            if (!known) { throw new ArgumentException("Unknown column " + name + " of " + table); }
            return table + "." + column;
        }
        #endregion

        #region Entities
        private static List<KeyValuePair<PropertyInfo, AttributeMapping>> Mappings(Type type)
        {
            List<KeyValuePair<PropertyInfo, AttributeMapping>> mappings = new List<KeyValuePair<PropertyInfo, AttributeMapping>>();
            // The order of GetProperties sets the column order and the @pN numbers of INSERT and
            // UPDATE. Properties without AttributeMapping are ignored.
            foreach (PropertyInfo property in type.GetProperties())
            {
                AttributeMapping mapping = property.GetCustomAttribute<AttributeMapping>();
                if (mapping != null) { mappings.Add(new KeyValuePair<PropertyInfo, AttributeMapping>(property, mapping)); }
            }
            return mappings;
        }

        private static string TableOf(Type type)
        {
            // The table comes from the first mapped property only; a type with no mapped property
            // throws on the index.
            return Mappings(type)[0].Value.TableName;
        }

        private static void Fill(EntityObject entity, DataRow row)
        {
            foreach (KeyValuePair<PropertyInfo, AttributeMapping> mapping in Mappings(entity.GetType()))
            {
                // Columns missing from the result, and NULL values, are skipped, so those
                // properties keep their current values (for example "" or DateTime.MinValue).
                if (!row.Table.Columns.Contains(mapping.Value.ColumnName)) { continue; }
                object value = row[mapping.Value.ColumnName];
                if (value == DBNull.Value) { continue; }
                // Converts with the invariant culture to the property's type, for example an
                // integer read value to int for ZSECURITY_RIGHT.
                mapping.Key.SetValue(entity, Convert.ChangeType(value, mapping.Key.PropertyType, CultureInfo.InvariantCulture));
            }
            entity.Verified = true;
        }

        private string KeyWhere(EntityObject entity, List<object> values)
        {
            string table = TableOf(entity.GetType());
            List<string> terms = new List<string>();
            foreach (string key in KeyColumns(table))
            {
                // Every key column needs a mapped property with that column name; otherwise First
                // throws.
                PropertyInfo property = Mappings(entity.GetType()).First(m => string.Equals(m.Value.ColumnName, key, StringComparison.OrdinalIgnoreCase)).Key;
                // Numbering continues from values.Count, so the key parameters follow any values
                // already in the list.
                terms.Add(key + " = @p" + values.Count);
                values.Add(property.GetValue(entity));
            }
            return " WHERE " + string.Join(" AND ", terms);
        }

        /// <summary>
        /// Reads the row with the entity's primary key into it; Verified tells whether it was found.
        /// </summary>
        public void RetrieveEntity(EntityObject entity)
        {
            List<object> values = new List<object>();
            // When no row matches, the entity is left exactly as it was, including Verified.
            DataTable rows = Query("SELECT * FROM " + TableOf(entity.GetType()) + KeyWhere(entity, values), Args(values));
            if (rows.Rows.Count > 0) { Fill(entity, rows.Rows[0]); }
        }

        public EntityObject RetrieveEntity(CriteriaRetrieve criteria)
        {
            // Returns null when no row matches.
            return RetrieveEntitys(criteria).FirstOrDefault();
        }

        public List<T> RetrieveEntitys<T>(CriteriaRetrieve criteria) where T : EntityObject
        {
            return RetrieveEntitys(criteria).Cast<T>().ToList();
        }

        public List<EntityObject> RetrieveEntitys(CriteriaRetrieve criteria)
        {
            string table = TableOf(criteria.EntityType);
            List<object> values = new List<object>();
            // Without a Root there is no WHERE clause. Each name passes through Column, so an
            // unknown name throws before any SQL runs.
            string where = criteria.Root == null ? "" : criteria.Root.ToSql(name => Column(table, name), values);
            string sql = "SELECT * FROM " + table + (where == "" ? "" : " WHERE " + where);
            if (criteria.Orders.Count > 0)
            {
                // For example, Orders [(LOC_CODE, true)] on WHLOCTM adds " ORDER BY
                // WHLOCTM.LOC_CODE ASC".
                sql += " ORDER BY " + string.Join(", ", criteria.Orders.Select(o => Column(table, o.Key) + (o.Value ? " ASC" : " DESC")));
            }
            // A Top of 0 or less leaves the result unlimited.
            if (criteria.Top > 0) { sql += " LIMIT " + criteria.Top; }

            List<EntityObject> results = new List<EntityObject>();
            foreach (DataRow row in Query(sql, Args(values)).Rows)
            {
                // The entity type needs a public parameterless constructor.
                EntityObject entity = (EntityObject)Activator.CreateInstance(criteria.EntityType);
                Fill(entity, row);
                results.Add(entity);
            }
            return results;
        }

        /// <summary>
        /// Inserts an entity that is not Verified, updates one that is.
        /// </summary>
        public void SaveChanges(EntityObject entity)
        {
            string table = TableOf(entity.GetType());
            List<KeyValuePair<PropertyInfo, AttributeMapping>> mappings = Mappings(entity.GetType());
            // An unset date is stored as NULL.
            List<object> values = mappings.Select(m => m.Key.GetValue(entity)).Select(v => v is DateTime && (DateTime)v == DateTime.MinValue ? null : v).ToList();
            List<string> columns = mappings.Select(m => m.Value.ColumnName).ToList();
            // Verified decides the statement: a new entity is inserted and a read or saved one is
            // updated. Setting it afterwards turns the next save into an update.
            if (!entity.Verified)
            {
                Execute("INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES ("
                    + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")", values);
            }
            else
            {
                string sets = string.Join(", ", columns.Select((c, i) => c + " = @p" + i));
                // Key values are appended to the same list after the SET values. For
                // WHLOCTMEntity's 14 mapped columns, SET uses @p0 to @p13 and the key terms use
                // @p14 and @p15.
                Execute("UPDATE " + table + " SET " + sets + KeyWhere(entity, values), values);
            }
            entity.Verified = true;
        }

        public void DeleteEntity(EntityObject entity)
        {
            List<object> values = new List<object>();
            Execute("DELETE FROM " + TableOf(entity.GetType()) + KeyWhere(entity, values), values);
        }
        #endregion
    }

    /// <summary>
    /// Reads the rows of a query text, its values taken from the context's Parameters.
    /// </summary>
    public class QueryRows
    {
        /// <summary>
        /// The context whose Query runs the text and whose Parameters supply the values.
        /// </summary>
        private StreamContext _Trans;
        private DataTable _Rows;
        private int _Index;

        public string CommandText { get; set; } = "";
        public int Top { get; set; }

        public QueryRows(StreamContext trans)
        {
            _Trans = trans;
        }

        public void Open()
        {
            // The bag is copied before it is cleared, so its values serve exactly one Open and the
            // next query starts with an empty set.
            _Rows = _Trans.Query(CommandText, new Dictionary<string, object>(_Trans.Parameters));
            _Trans.Parameters.Clear();
            _Index = 0;
        }

        public bool EOF
        {
            // Top limits reading on this side only: with 25 rows and Top 10, EOF turns true at
            // index 10.
            get { return _Index >= _Rows.Rows.Count || (Top > 0 && _Index >= Top); }
        }

        public object this[int column]
        {
            // Reads by column position in the current row; call it only while EOF is false.
            get { return _Rows.Rows[_Index][column]; }
        }

        public void MoveNext()
        {
            _Index++;
        }

        public void Close()
        {
            // Drops the rows, so EOF and the indexer need another Open before use.
            _Rows = null;
        }
    }
}
