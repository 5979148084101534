/*
 * Renders a record page as one HTML post form, plus the list and lookup pieces it shows. Window
 * gets its parts through the Add methods. OnInit copies posted values into the form controls and
 * the lookup. Render then writes the hidden status fields, the toolbar buttons for the current
 * view status, the lookup box, the exception messages, two control tables and the list.
 * WebCellsPanel must Process before Render, because Render pages through the Wxf table that
 * Process fills. dbTab keeps WebPanels in the session, ZZBTNS and dbToolbar read ZZBUTTON rows,
 * and WebBrowserHandler answers the page script's WebBrowser.ashx requests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework.UI
{
    /// <summary>
    /// A per-user store of panel values, kept in the ASP.NET session.
    /// </summary>
    public class WebPanels
    {
        /// <summary>
        /// Both dictionaries use the composite key uid + "|" + key, so uid "U1" with key "K" is
        /// stored under "U1|K" and the same key under another uid stays separate.
        /// </summary>
        private Dictionary<string, string> _Values = new Dictionary<string, string>();
        /// <summary>
        /// Contexts live apart from the string values, so one uid/key pair can hold a string and a
        /// VContexts at the same time.
        /// </summary>
        private Dictionary<string, VContexts> _Contexts = new Dictionary<string, VContexts>();

        public string this[string uid, string key]
        {
            // A missing entry reads as "" instead of throwing.
            get { string value; return _Values.TryGetValue(uid + "|" + key, out value) ? value : ""; }
            // Null is stored as "", so the getter never returns null.
            set { _Values[uid + "|" + key] = value ?? ""; }
        }

        /// <summary>
        /// The VContexts reference is stored as given and replaces any earlier one under the same
        /// key.
        /// </summary>
        public void setValue(string uid, string key, VContexts value)
        {
            _Contexts[uid + "|" + key] = value;
        }

        public VContexts getVContexts(string uid, string key)
        {
            VContexts value;
            // On a miss, a new empty VContexts is returned but not stored, so changes to it are
            // lost unless passed back through setValue.
            return _Contexts.TryGetValue(uid + "|" + key, out value) ? value : new VContexts();
        }
    }

    /// <summary>
    /// Hands out the user's WebPanels from the session.
    /// </summary>
    public class dbTab : BLogic
    {
        public string UID_CODE { get; set; } = "";
        public WebPanels Panels { get; private set; }

        public void Create()
        {
            // With no current request or no session state, session stays null and the panels below
            // live only in this object.
            System.Web.SessionState.HttpSessionState session = HttpContext.Current == null ? null : HttpContext.Current.Session;
            // The session entry "ZZWebPanels" is reused only when it is a WebPanels; otherwise a
            // new store starts.
            Panels = (session == null ? null : session["ZZWebPanels"] as WebPanels) ?? new WebPanels();
            // Writing it back keeps a newly made store for the session's later requests.
            if (session != null) { session["ZZWebPanels"] = Panels; }
        }
    }

    /// <summary>
    /// Buttons (ZZBUTTON rows: CAPTION, ZZEventArgs, ZZEventStatus, VIEW_STATUS, DATA_STATUS).
    /// </summary>
    public class WebBTNS : List<VContexts>
    {
    }

    /// <summary>
    /// The buttons of BTN_CLASS_CODE that the record's DATA_STATUS_CODE allows; null when none.
    /// </summary>
    public class ZZBTNS : BLogic
    {
        public string BTNS_CODE { get; set; } = "";
        public string UID_CODE { get; set; } = "";
        public string BTN_CLASS_CODE { get; set; } = "";
        public string DATA_STATUS_CODE { get; set; } = "";
        public string VIEW_STAGEU_CODE { get; set; } = "";
        public WebBTNS BTNS { get; protected set; }

        /// <summary>
        /// The column name is joined into the SQL text, so callers pass only fixed column names. A
        /// DATA_STATUS of '' matches every record status, and any other value must equal
        /// DATA_STATUS_CODE.
        /// </summary>
        protected List<VContexts> Load(string column, string value)
        {
            return VContexts.Of(Trans.Query("SELECT * FROM ZZBUTTON WHERE " + column + " = @p0 AND DATA_STATUS IN ('', @p1) ORDER BY ORDINAL",
                value, DATA_STATUS_CODE ?? ""));
        }

        public virtual void Process()
        {
            List<VContexts> rows = Load("BTN_CLASS_CODE", BTN_CLASS_CODE);
            // BTNS is null, not an empty list, when no button matches. Window.AddToolBar turns a
            // null list into an empty one.
            BTNS = null;
            if (rows.Count > 0) { BTNS = new WebBTNS(); BTNS.AddRange(rows); }
        }
    }

    /// <summary>
    /// The toolbar: the buttons of each ";"-separated BTNS_CODE.
    /// </summary>
    public class dbToolbar : ZZBTNS
    {
        public WebBTNS XWebBTNS
        {
            get { return BTNS; }
        }

        public override void Process()
        {
            // Unlike the base Process, BTNS is never null here. For "A;;B", the buttons of A come
            // first, then those of B, each in ORDINAL order. The empty part is skipped, and a
            // button found under two codes appears twice.
            BTNS = new WebBTNS();
            foreach (string code in BTNS_CODE.Split(';').Where(c => c != "")) { BTNS.AddRange(Load("BTNS_CODE", code)); }
        }
    }

    /// <summary>
    /// The list of USQL_CODE's rows that the live block's user may see, PageSize a page; the row whose PK_DATA is Pointer_Value is
    /// marked and, in VIEW, each row posts RETRIEVE;PICKUP with its PK_DATA.
    /// </summary>
    public class WebCellsPanel : BLogic
    {
        /// <summary>
        /// The clauses wait here until Process, because the ZZQLite they go into only exists after
        /// ZZSQLStatement.Process.
        /// </summary>
        private List<string[]> _Clauses = new List<string[]>();
        /// <summary>
        /// Null until Process runs; Render reads its Table and Columns.
        /// </summary>
        private Wxf _Wxf;

        public string ZZMUKI_EDITION { get; set; } = "";
        public string Name { get; set; } = "";
        public string UID_CODE { get; set; } = "";
        public string USQL_CODE { get; set; } = "";
        public string STATUS_CODE { get; set; } = "";
        public bool IsRender { get; set; }
        public string DbName { get; set; } = "";
        /// <summary>
        /// Must stay above zero, because Render divides by it.
        /// </summary>
        public int PageSize { get; set; } = 15;
        public bool WxfLook_Up { get; set; }
        public VContexts VIEW_STATUS { get; set; } = new VContexts();
        public string VIEW_STATUS_CODE { get; set; } = "";
        public string VIEW_STAGEU_CODE { get; set; } = "";
        public string ZZEventArgs { get; set; } = "";
        public string Pointer_Value { get; set; } = "";

        public void OnInit(HttpContext objHttpContext)
        {
            ZZLiveBlock = objHttpContext.Request["ZZLiveBlock"] ?? "";
            // The page number comes from the hidden field Name + "_Page". The page script's ZZPage
            // writes f.Wxf_Page, so paging links only work when Name is "Wxf".
            string page = objHttpContext.Request[Name + "_Page"];
            if (!string.IsNullOrEmpty(page)) { VIEW_STATUS["PAGE"] = page; }
        }

        public void AddXWhereClause(string kind, string columns, string value)
        {
            // Nothing is checked here; an unknown field name throws ArgumentException later,
            // inside Process.
            _Clauses.Add(new string[] { kind, columns, value });
        }

        public void Process()
        {
            // UID_CODE and the live block are passed so the query carries the user's ACCESS check
            // and data-permission conditions.
            ZZSQLStatement statement = new ZZSQLStatement { Trans = Trans, UID_CODE = UID_CODE, ZZLiveBlock = ZZLiveBlock };
            statement.Process(USQL_CODE);
            ZZQLite query = statement.oZZQLite;
            // The clauses are added after the permission conditions, so their @p parameters are
            // numbered after those conditions' values.
            foreach (string[] clause in _Clauses) { query.AddXWhereClause(clause[0], clause[1], clause[2]); }
            // Make copies the values into Trans.Parameters, and the next Open takes them, so no
            // other query may run on Trans in between.
            query.Make();

            QueryRows rows = new QueryRows(Trans) { CommandText = query.SQLStatement };
            rows.Open();
            ZZCOLUMN column = new ZZCOLUMN { Trans = Trans };
            _Wxf = new Wxf();
            _Wxf.XDeclareStart();
            // The grid columns follow AttributeMappings order, which is also the SELECT order made
            // by Make, so rows[k] below belongs to mapping k.
            query.AttributeMappings.ForEach(_Wxf.XDeclare);
            _Wxf.XDeclareFinal();
            for (; !rows.EOF; rows.MoveNext())
            {
                List<string> keys = new List<string>();
                _Wxf.AddNew();
                for (int k = 0; k < query.AttributeMappings.Count; k++)
                {
                    AttributeMapping mapping = query.AttributeMappings[k];
                    _Wxf[mapping.Name] = rows[k];
                    // getDefault looks up the table's key columns once per field of every row.
                    column.getDefault(mapping.TableName, mapping.ColumnName);
                    // Each key column adds Base64("COLUMN=value"). For WH_CODE W02 and LOC_CODE
                    // B03, the row gets Base64("WH_CODE=W02") + "|" + Base64("LOC_CODE=B03").
                    if (column.PK_COLUMN_BIT) { keys.Add(ZZGeneral.Base64Encoder(mapping.ColumnName + "=" + rows[k])); }
                }
                // A row with no key column gets "" as PK_DATA.
                _Wxf.PK_DATA = string.Join("|", keys);
                _Wxf.Update();
            }
            rows.Close();
        }

        public void Render(HtmlTextWriter objTextWriter, ZZCaptions captions)
        {
            // The page count rounds up and is never below 1. For example, 16 rows with PageSize 15
            // give (16 + 14) / 15 = 2, and 0 rows give 1.
            int pages = Math.Max(1, (_Wxf.Table.Rows.Count + PageSize - 1) / PageSize);
            // The page is clamped to 1..pages. A posted 5 with 2 pages shows page 2, and a value
            // below 1 shows page 1.
            int page = Math.Min(Math.Max(VIEW_STATUS.getInteger("PAGE"), 1), pages);
            // Writing the clamped page back keeps VIEW_STATUS and the hidden field below in
            // agreement.
            VIEW_STATUS["PAGE"] = page.ToString();
            // When active is false, rows get no click handler and every page number is plain bold
            // text.
            bool active = AComponent.Lists(STATUS_CODE, VIEW_STATUS_CODE);

            objTextWriter.Write(AComponent.Hidden(Name + "_Page", page.ToString()) + "<table class=\"Wxf\"><tr>");
            foreach (AttributeMapping mapping in _Wxf.Columns) { objTextWriter.Write("<th>" + AComponent.E(captions.Caption(UID_CODE, "lbl_" + mapping.ColumnName)) + "</th>"); }
            objTextWriter.Write("</tr>");
            foreach (DataRow row in _Wxf.Table.Rows.Cast<DataRow>().Skip((page - 1) * PageSize).Take(PageSize))
            {
                string pk = (string)row["PK_DATA"];
                // The row whose PK_DATA equals Pointer_Value is highlighted. A click posts
                // RETRIEVE;PICKUP with status VIEW and passes the row's PK_DATA as ZZEventOpts.
                objTextWriter.Write("<tr" + (pk == Pointer_Value ? " class=\"ZZPointer\" style=\"background:#ffd\"" : "")
                    + (active ? " onclick=\"ZZPost('RETRIEVE;PICKUP','VIEW','" + AComponent.E(pk) + "')\"" : "") + ">");
                foreach (AttributeMapping mapping in _Wxf.Columns) { objTextWriter.Write("<td>" + AComponent.E(Convert.ToString(row[mapping.Name])) + "</td>"); }
                objTextWriter.Write("</tr>");
            }
            objTextWriter.Write("</table><div class=\"WxfPages\">");
            for (int p = 1; p <= pages; p++)
            {
                objTextWriter.Write(p == page || !active ? " <b>" + p + "</b>" : " <a href=\"javascript:ZZPage(" + p + ")\">" + p + "</a>");
            }
            objTextWriter.Write("</div>");
        }
    }

    /// <summary>
    /// The page: one form with the status bag, the toolbar, the lookup, the exceptions, the
    /// form's controls and auth captions, and the list.
    /// </summary>
    public class Window
    {
        /// <summary>
        /// ZZPost fills ZZEventArgs, ZZEventStatus and ZZEventOpts of the first form and submits
        /// it, so the form must carry fields with those names. ZZPage sets Wxf_Page, then posts
        /// RETRIEVE; under the current view status, or VIEW when none is set. RefreshData copies
        /// each column of the returned JSON into every element whose name ends in "_" + column.
        /// ZZBrowse loads the list into the ZZBrowser div. ZZPick writes the chosen value into the
        /// box, clears the list and runs the box's onblur.
        /// </summary>
        private const string SCRIPT = @"
function ZZPost(a,s,o){var f=document.forms[0];f.ZZEventArgs.value=a;f.ZZEventStatus.value=s;f.ZZEventOpts.value=o||'';f.submit();}
function ZZPage(p){var f=document.forms[0];f.Wxf_Page.value=p;ZZPost('RETRIEVE;',f.ZZVIEW_STATUS_CODE.value||'VIEW');}
function ZZGet(q,done){var x=new XMLHttpRequest();x.open('GET','WebBrowser.ashx?'+q);x.onload=function(){done(x.responseText);};x.send();}
function RefreshData(u,m,b){var f=document.forms[0];ZZGet('UGET_CODE='+u+'&MODE='+m+'&VALUE='+encodeURIComponent(f[b].value),function(t){
 var r=JSON.parse(t);for(var c in r)for(var i=0;i<f.elements.length;i++)if(f.elements[i].name.endsWith('_'+c))f.elements[i].value=r[c];});}
function ZZBrowse(u,a,b){ZZGet('UGET_CODE='+u+'&MODE=LIST&ACTIVE_FIELD='+a+'&BOX='+b,function(t){document.getElementById('ZZBrowser').innerHTML=t;});}
function ZZPick(b,v){var f=document.forms[0];f[b].value=v;document.getElementById('ZZBrowser').innerHTML='';if(f[b].onblur)f[b].onblur();}
";
        private WebPanels _Panels;
        private WebLookup _Lookup;
        private XForm _Form;
        private WebCellsPanel _WxfPanel;
        /// <summary>
        /// Starts empty, so Render works without AddToolBar. The lookup and form have no default,
        /// so AddLookUp and AddWebForm must run before OnInit or Render.
        /// </summary>
        private WebBTNS _ToolBar = new WebBTNS();

        public StreamContext Trans { get; set; }
        public string ZZLiveBlock { get; set; } = "";
        public string LOGON_LANG { get; set; } = "";
        public string DbName { get; set; } = "";
        public string UID_CODE { get; set; } = "";
        public string Template { get; set; } = "";
        public string VIEW_STATUS_CODE { get; set; } = "";
        public string VIEW_STAGEU_CODE { get; set; } = "";
        public XStatus WindowsStatus { get; set; } = new XStatus();
        public List<LogisticException> Exceptions { get; set; } = new List<LogisticException>();

        public void AddPanels(WebPanels panels) { _Panels = panels; }
        public void AddLookUp(WebLookup lookup) { _Lookup = lookup; }
        public void AddWebForm(XForm form) { _Form = form; }
        public void AddWxfPanel(WebCellsPanel panel) { _WxfPanel = panel; }
        public void AddToolBar(WebBTNS buttons) { _ToolBar = buttons ?? new WebBTNS(); }

        /// <summary>
        /// Loads the posted values into the controls, the lookup and its option by their Names.
        /// </summary>
        public void OnInit(HttpContext objHttpContext)
        {
            HttpRequest request = objHttpContext.Request;
            // A control absent from the post keeps its current Text.
            foreach (AComponent component in _Form.Objects) { component.Text = request[component.Name] ?? component.Text; }
            _Lookup.Text = request[_Lookup.Name] ?? _Lookup.Text;
            _Lookup.XWebOption.Text = request[_Lookup.XWebOption.Name] ?? _Lookup.XWebOption.Text;
        }

        private void RenderTable(HtmlTextWriter objTextWriter, IEnumerable<AComponent> components, ZZCaptions captions)
        {
            // Hidden components go out before the table, without a caption or cell.
            foreach (AComponent component in components.Where(c => c.STATUS_CODE == "HIDDEN")) { component.Render(objTextWriter, VIEW_STATUS_CODE); }
            objTextWriter.Write("<table><tr>");
            bool first = true;
            foreach (AComponent component in components.Where(c => c.STATUS_CODE != "HIDDEN"))
            {
                // NEW_LINE opens a new table row, except on the first visible component, so the
                // table never starts with an empty row.
                if (component.NEW_LINE && !first) { objTextWriter.Write("</tr><tr>"); }
                first = false;
                objTextWriter.Write("<th>" + AComponent.E(component.Caption) + (component.Compulsory ? "<span class=\"ZZCompulsory\">*</span>" : "") + "</th><td>");
                component.Render(objTextWriter, VIEW_STATUS_CODE);
                objTextWriter.Write("</td>");
            }
            objTextWriter.Write("</tr></table>");
        }

        public void Render(HtmlTextWriter objTextWriter)
        {
            ZZCaptions captions = new ZZCaptions { DbName = DbName };
            captions.LoadCaption();
            // The lookup box is editable, and the lookup button is shown, only when the view
            // status lists VIEW.
            bool browse = AComponent.Lists("VIEW", VIEW_STATUS_CODE);

            // The form posts back to UID_CODE + ".ashx".
            objTextWriter.Write("<!DOCTYPE html><html><head><meta charset=\"utf-8\"/><title>" + AComponent.E(captions.Caption(UID_CODE, "lbl_" + UID_CODE))
                + "</title><script>" + SCRIPT + "</script></head><body><form method=\"post\" action=\"" + UID_CODE + ".ashx\">");
            objTextWriter.Write("<h1>" + AComponent.E(captions.Caption(UID_CODE, "lbl_" + UID_CODE)) + "</h1>");
            // IsPostBack is set to "1" on every render, so the next post arrives marked as a
            // postback. Every WindowsStatus entry becomes a hidden field.
            WindowsStatus["IsPostBack"] = "1";
            foreach (KeyValuePair<string, string> status in WindowsStatus) { objTextWriter.Write(AComponent.Hidden(status.Key, status.Value)); }

            objTextWriter.Write("<div class=\"ZZToolBar\">");
            // A button shows only when its VIEW_STATUS lists the current VIEW_STATUS_CODE.
            foreach (VContexts button in _ToolBar.Where(b => AComponent.Lists(b["VIEW_STATUS"], VIEW_STATUS_CODE)))
            {
                // The whole ZZPost call is HTML-escaped as one attribute value.
                objTextWriter.Write("<input type=\"button\" value=\"" + AComponent.E(button["CAPTION"]) + "\" onclick=\""
                    + AComponent.E("ZZPost('" + button["ZZEventArgs"] + "','" + button["ZZEventStatus"] + "')") + "\"/>");
            }
            objTextWriter.Write("</div><div class=\"ZZLookup\"><input type=\"text\" name=\"" + _Lookup.Name + "\" value=\"" + AComponent.E(_Lookup.Text) + "\""
                + (browse ? "" : " readonly=\"readonly\"") + "/>");
            _Lookup.XWebOption.Render(objTextWriter);
            if (browse) { objTextWriter.Write("<input type=\"button\" value=\"" + AComponent.E(captions.Caption(UID_CODE, "lbl_LOOKUP")) + "\" onclick=\"ZZPost('RETRIEVE;LOOKUP','VIEW')\"/>"); }
            objTextWriter.Write("</div><div class=\"ZZExceptions\">");
            foreach (LogisticException exception in Exceptions)
            {
                // Each message is the caption of "lbl_" + Name, a colon, the caption of Logistic,
                // then Refx, all escaped together.
                objTextWriter.Write("<p class=\"ZZException\">" + AComponent.E(captions.Caption(UID_CODE, "lbl_" + exception.Name) + ": "
                    + captions.Caption(UID_CODE, exception.Logistic) + " " + exception.Refx) + "</p>");
            }
            objTextWriter.Write("</div>");

            // Form controls are sorted by Index, while AuthObjects keep their list order in a
            // second table.
            RenderTable(objTextWriter, _Form.Objects.OrderBy(c => c.Index), captions);
            RenderTable(objTextWriter, _Form.AuthObjects, captions);
            // This div is where ZZBrowse places the list and where ZZPick clears it.
            objTextWriter.Write("<div id=\"ZZBrowser\"></div>");
            // The list is written only when a panel was added and its IsRender is set.
            if (_WxfPanel != null && _WxfPanel.IsRender) { _WxfPanel.Render(objTextWriter, captions); }
            objTextWriter.Write("</form></body></html>");
            objTextWriter.Flush();
        }
    }

    /// <summary>
    /// WebBrowser.ashx: MODE=LIST lists the rows of UGET_CODE's query, each picking its
    /// ACTIVE_FIELD value into BOX; any other MODE answers, as JSON, the row whose first field
    /// equals VALUE ({} when none).
    /// </summary>
    public class WebBrowserHandler : IHttpHandler
    {
        public bool IsReusable
        {
            // False, so each request gets its own handler instance.
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            StreamContext trans = new StreamContext(ZZGeneral.DbName());
            // UID_CODE stays "", so ZZSQLStatement.Process skips its ACCESS check, while the
            // data-permission conditions still apply.
            ZZSQLStatement statement = new ZZSQLStatement { Trans = trans };
            statement.Process(request["UGET_CODE"] ?? "");
            ZZQLite query = statement.oZZQLite;
            List<AttributeMapping> fields = query.AttributeMappings;
            string value = request["VALUE"] ?? "";
            // Only the exact text "LIST" selects the list; any other MODE, including none, looks
            // up one row.
            bool list = request["MODE"] == "LIST";
            if (!list)
            {
                // With no fields or an empty VALUE, the answer is {} and no query runs.
                if (fields.Count == 0 || value == "") { context.Response.Write("{}"); return; }
                query.AddXWhereClause("", fields[0].TableName + "." + fields[0].ColumnName, value);
            }
            query.Make();
            QueryRows rows = new QueryRows(trans) { CommandText = query.SQLStatement };
            rows.Open();

            int active = fields.FindIndex(f => f.TableName + "." + f.ColumnName == request["ACTIVE_FIELD"]);
            Dictionary<string, object> answer = new Dictionary<string, object>();
            context.Response.ContentType = list ? "text/html" : "application/json";
            if (list) { context.Response.Write("<table class=\"ZZBrowser\">"); }
            for (; !rows.EOF; rows.MoveNext())
            {
                if (!list)
                {
                    if (Convert.ToString(rows[0]) != value) { continue; }
                    // Keys are bare column names, so two fields with one column name in different
                    // tables leave only the later value.
                    for (int k = 0; k < fields.Count; k++) { answer[fields[k].ColumnName] = Convert.ToString(rows[k]); }
                    break;
                }
                // The picked value is escaped for JavaScript here, and the whole onclick is
                // escaped again for HTML.
                string pick = HttpUtility.JavaScriptStringEncode(Convert.ToString(rows[Math.Max(active, 0)]));
                context.Response.Write("<tr onclick=\"" + AComponent.E("ZZPick('" + HttpUtility.JavaScriptStringEncode(request["BOX"] ?? "") + "','" + pick + "')") + "\">");
                for (int k = 0; k < fields.Count; k++) { context.Response.Write("<td>" + AComponent.E(Convert.ToString(rows[k])) + "</td>"); }
                context.Response.Write("</tr>");
            }
            rows.Close();
            // In lookup mode, the JSON is {} when no row equals VALUE.
            context.Response.Write(list ? "</table>" : new JavaScriptSerializer().Serialize(answer));
        }
    }
}
