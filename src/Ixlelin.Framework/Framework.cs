/*
 * Holds shared request and rule helpers: a field-rule exception, the VContexts string bag that
 * most query results are turned into, and lookups of sessions, settings, defaults and rights. Most
 * lookups run a parameterized query through the caller's StreamContext and treat the first row as
 * the answer, falling back to a given value or an empty bag when there is none.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Dot.StreamObject;
using Ixlelin.Framework.Business;

namespace Ixlelin.Framework
{
    /// <summary>
    /// A rule broken on a field: Name is the field, Logistic the message's label, Refx the value.
    /// </summary>
    public class LogisticException : Exception
    {
        public string Name { get; }
        public string Logistic { get; }
        public string Refx { get; }

        /// <summary>
        /// The message joins the three parts with spaces, so the field, label and value can all be
        /// read from Message.
        /// </summary>
        public LogisticException(string name, string logistic, string refx) : base(name + " " + logistic + " " + refx)
        {
            Name = name;
            Logistic = logistic;
            Refx = refx;
        }
    }

    /// <summary>
    /// Named string values; a missing name reads "".
    /// </summary>
    public class VContexts : Dictionary<string, string>
    {
        public VContexts()
        {
        }

        /// <summary>
        /// Each value passes through Convert.ToString, so a NULL column becomes "".
        /// </summary>
        public VContexts(DataRow row)
        {
            foreach (DataColumn column in row.Table.Columns) { base[column.ColumnName] = Convert.ToString(row[column]); }
        }

        public static List<VContexts> Of(DataTable rows)
        {
            return rows.Rows.Cast<DataRow>().Select(r => new VContexts(r)).ToList();
        }

        /// <summary>
        /// Hides the dictionary indexer, so a missing name reads "" only through a VContexts
        /// reference; through a Dictionary reference it still throws. The setter stores null as "".
        /// </summary>
        public new string this[string name]
        {
            get { return getValue(name); }
            set { base[name] = value ?? ""; }
        }

        public string getValue(string name)
        {
            string value;
            return TryGetValue(name, out value) ? value : "";
        }

        public int getInteger(string name)
        {
            int value;
            // Text that does not parse, such as "12a" or "", gives 0.
            return int.TryParse(getValue(name), out value) ? value : 0;
        }

        public bool getBoolean(string name)
        {
            string value = getValue(name);
            // "1" and "YES" must match exactly, while "true" matches in any case: "Yes" is false
            // and "TRUE" is true.
            return value == "1" || value == "YES" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }

    public class XEventArgs
    {
        public string UDEF_CODE { get; set; } = "";
        public string Events { get; set; } = "";
        public string STATUS_CODE { get; set; } = "";
        public string Sender { get; set; } = "";
        public int Top { get; set; }
        public VContexts Data { get; } = new VContexts();
    }

    /// <summary>
    /// The status bag: read from the request, written back by Window as the form's hidden fields.
    /// </summary>
    public class XStatus : VContexts
    {
        /// <summary>
        /// The fields read from each request and written back as hidden fields.
        /// </summary>
        private static readonly string[] KEYS = { "ZZEventArgs", "ZZEventOpts", "ZZLiveBlock", "ZZEventStatus", "ZZEventStage",
            "ZZVIEW_STATUS_CODE", "ZZVIEW_STAGEU_CODE", "LOGON_LANG", "IsPostBack" };

        public void OnInit(HttpContext objHttpContext)
        {
            foreach (string key in KEYS)
            {
                // A form field wins over the query string of the same name; a key found in neither
                // is stored as "".
                this[key] = objHttpContext.Request.Form[key] ?? objHttpContext.Request.QueryString[key];
            }
        }
    }

    /// <summary>
    /// Stand-in for the sign-in service: the live block's LOGON_ID and LOGON_LANG from the
    /// ZZLIVE table of live sessions.
    /// </summary>
    public class XLiveManagement
    {
        /// <summary>
        /// One instance for the process, so DbName is shared by all requests.
        /// </summary>
        private static XLiveManagement _Instance = new XLiveManagement();

        public string DbName { get; set; } = "";

        public static XLiveManagement getInstance()
        {
            return _Instance;
        }

        public VContexts this[string block]
        {
            // Each read creates a new read-only context, so it runs one query and closes. An
            // unknown block gives an empty bag whose values read "".
            get { return Of(new StreamContext(DbName), block); }
        }

        internal static VContexts Of(StreamContext trans, string block)
        {
            DataTable rows = trans.Query("SELECT LOGON_ID, LOGON_LANG FROM ZZLIVE WHERE ZZLiveBlock = @p0", block ?? "");
            return rows.Rows.Count > 0 ? new VContexts(rows.Rows[0]) : new VContexts();
        }
    }

    /// <summary>
    /// Settings (ZZSETTING), the user's own before everyone's (LOGON_ID '').
    /// </summary>
    public class ZZSetting : BLogic
    {
        public bool getBoolean(string key, string value)
        {
            // Sorting LOGON_ID descending puts the user's row before the shared '' row, for
            // example 'U01' before ''. Without any row the given value is used, and only "YES" is
            // true.
            return (First(Trans, "SELECT SETTING_VALUE FROM ZZSETTING WHERE SETTING_KEY = @p0 AND LOGON_ID IN (@p1, '') ORDER BY LOGON_ID DESC",
                key, ZZLOGON_ID) ?? value) == "YES";
        }

        internal static string First(StreamContext trans, string sql, params object[] values)
        {
            DataTable rows = trans.Query(sql, values);
            // Null means no row; a NULL first column becomes "", which is not null, so callers do
            // not fall back to their default.
            return rows.Rows.Count > 0 ? Convert.ToString(rows.Rows[0][0]) : null;
        }
    }

    /// <summary>
    /// The screen's defaults (ZZDEFAULT), the user's own before everyone's.
    /// </summary>
    public class ZZDefault : BLogic
    {
        public string UID_CODE { get; set; } = "";

        public string getDefault(string column, string value)
        {
            // Uses the same user-before-shared order as ZZSetting; the given value is returned
            // only when neither row exists.
            return ZZSetting.First(Trans, "SELECT DEFAULT_VALUE FROM ZZDEFAULT WHERE UID_CODE = @p0 AND COLUMN_NAME = @p1 AND LOGON_ID IN (@p2, '') ORDER BY LOGON_ID DESC",
                UID_CODE, column, ZZLOGON_ID) ?? value;
        }
    }

    /// <summary>
    /// Rights on a screen (ZZDOCS_AUTH): ACCESS, ADDNEW, UPDATE, DELETE, SECURITY_CODE.
    /// </summary>
    public class ZZDocsPermission : BLogic
    {
        public bool AccessRight(string uid, string logonId, string right)
        {
            // True when at least one matching row exists; a null logon id is matched as "".
            return ZZSetting.First(Trans, "SELECT 1 FROM ZZDOCS_AUTH WHERE UID_CODE = @p0 AND LOGON_ID = @p1 AND RIGHT_CODE = @p2",
                uid, logonId ?? "", right) != null;
        }
    }

    /// <summary>
    /// The user's row rule for TABLE_NAME (ZZDATA_AUTH): rows whose ZSECURITY_CODEn equals each
    /// of the user's non-empty SECURITY_CODEn. No rule, no restriction.
    /// </summary>
    public class ZZDataPermission : BLogic
    {
        public string TABLE_NAME { get; set; } = "";
        public VContexts ACCESS_AUTH { get; private set; } = new VContexts();

        private VContexts Rule()
        {
            // Only the first row is used if the user has several rules for the table.
            DataTable rows = Trans.Query("SELECT * FROM ZZDATA_AUTH WHERE LOGON_ID = @p0 AND TABLE_NAME = @p1", ZZLOGON_ID, TABLE_NAME);
            return rows.Rows.Count > 0 ? new VContexts(rows.Rows[0]) : new VContexts();
        }

        public void DataAccessRight()
        {
            ACCESS_AUTH = Rule();
        }

        public void AccessCondition(Condition condition)
        {
            VContexts rule = Rule();
            // Each non-empty code adds one equality term, and those terms are ANDed with the
            // condition's others. For example, SECURITY_CODE2 = "A" alone adds ZSECURITY_CODE2 =
            // "A"; a user with no rule adds nothing.
            for (int i = 1; i <= 6; i++)
            {
                if (rule.getValue("SECURITY_CODE" + i) != "") { condition.Equals("ZSECURITY_CODE" + i, rule.getValue("SECURITY_CODE" + i)); }
            }
        }

        public void UpdateCondition(Condition condition)
        {
            // Updates are limited to the same rows the user may read.
            AccessCondition(condition);
        }

        public void DeleteCondition(Condition condition)
        {
            // Deletes are limited to the same rows the user may read.
            AccessCondition(condition);
        }
    }

    public class ZZHDKeyLib : BLogic
    {
    }
}
