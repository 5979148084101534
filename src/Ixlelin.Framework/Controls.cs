/*
 * Writes HTML for screen controls, deciding for each control from its STATUS_CODE and the view
 * status whether it is editable, read-only or a hidden field. All text goes through HtmlEncode
 * before it is written. XForm collects a screen's controls and depends. ZZCDF, XDepend and
 * ZZCaptions load per-screen rows into VContexts lists or a caption map for screens to build from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Business;

namespace Ixlelin.Framework.UI
{
    /// <summary>
    /// A form control: editable when its STATUS_CODE lists the view status, hidden when
    /// "HIDDEN", read-only otherwise (a read-only box still posts its value).
    /// </summary>
    public class AComponent
    {
        /// <summary>
        /// Used as the posted field name and, for captions, as the element id.
        /// </summary>
        public string Name { get; set; } = "";
        public string Text { get; set; } = "";
        public string Caption { get; set; } = "";
        /// <summary>
        /// Comma-separated view statuses in which the control is editable, or "HIDDEN".
        /// </summary>
        public string STATUS_CODE { get; set; } = "";
        public string OnBlurEvents { get; set; } = "";
        public int Length { get; set; }
        public int Height { get; set; }
        public int Decimal_Point { get; set; }
        public int COLSPAN { get; set; }
        public int ROWSPAN { get; set; }
        public int Index { get; set; }
        public bool Compulsory { get; set; }
        public bool NEW_LINE { get; set; }
        public bool NEW_CELL { get; set; }
        public bool LINE_REVEAL { get; set; }

        /// <summary>
        /// An empty view status counts as "VIEW", and matching is exact after splitting on commas.
        /// For example, "ADDNEW,UPDATE" with view "" checks "VIEW" and is false; "ADDNEW, UPDATE"
        /// does not match "UPDATE" because of the space.
        /// </summary>
        public static bool Lists(string statusCodes, string viewStatus)
        {
            return (statusCodes ?? "").Split(',').Contains(viewStatus == "" ? "VIEW" : viewStatus);
        }

        /// <summary>
        /// A null value encodes as "", so callers may pass unset values.
        /// </summary>
        public static string E(string text)
        {
            return HttpUtility.HtmlEncode(text ?? "");
        }

        public static string Hidden(string name, string value)
        {
            return "<input type=\"hidden\" name=\"" + E(name) + "\" value=\"" + E(value) + "\"/>";
        }

        public virtual void Render(HtmlTextWriter objTextWriter, string viewStatus)
        {
            // A hidden control writes only its hidden field and nothing visible.
            if (STATUS_CODE == "HIDDEN") { objTextWriter.Write(Hidden(Name, Text)); return; }
            // A read-only box still has its name and value, so it posts like an editable one;
            // maxlength appears only for a positive Length.
            objTextWriter.Write("<input type=\"text\" name=\"" + E(Name) + "\" value=\"" + E(Text) + "\""
                + (Length > 0 ? " maxlength=\"" + Length + "\"" : "")
                + (Lists(STATUS_CODE, viewStatus) ? "" : " readonly=\"readonly\"")
                + (OnBlurEvents != "" ? " onblur=\"" + E(OnBlurEvents) + "\"" : "") + "/>");
        }
    }

    public class WebTextBox : AComponent
    {
        public WebBrowser Browser { get; set; }
        public string UGET_CODE { get; set; } = "";

        public override void Render(HtmlTextWriter objTextWriter, string viewStatus)
        {
            base.Render(objTextWriter, viewStatus);
            // The picker button appears only when the box is editable and has a Browser.
            if (Browser != null && STATUS_CODE != "HIDDEN" && Lists(STATUS_CODE, viewStatus))
            {
                // The whole onclick call is HTML-encoded after the browser codes and box name are
                // joined into it.
                objTextWriter.Write("<input type=\"button\" value=\"...\" onclick=\"" + E("ZZBrowse('" + Browser.UGET_CODE + "','"
                    + Browser.ACTIVE_FIELD + "','" + Name + "')") + "\"/>");
            }
        }
    }

    /// <summary>
    /// Adds nothing, so it renders as AComponent's text input.
    /// </summary>
    public class WebDateBox : AComponent
    {
    }

    /// <summary>
    /// Adds nothing, so it renders as AComponent's text input.
    /// </summary>
    public class WebCheckBox : AComponent
    {
    }

    /// <summary>
    /// Adds nothing, so it renders as AComponent's text input.
    /// </summary>
    public class WebFloatBox : AComponent
    {
    }

    /// <summary>
    /// Adds nothing; it renders as a hidden field only when its STATUS_CODE is "HIDDEN".
    /// </summary>
    public class WebHideBox : AComponent
    {
    }

    /// <summary>
    /// Text shown as it is; posts nothing.
    /// </summary>
    public class WebCaption : AComponent
    {
        /// <summary>
        /// Ignores the view status and STATUS_CODE; a caption is never hidden or editable.
        /// </summary>
        public override void Render(HtmlTextWriter objTextWriter, string viewStatus)
        {
            objTextWriter.Write("<span id=\"" + E(Name) + "\">" + E(Text) + "</span>");
        }
    }

    /// <summary>
    /// The picker beside a code box: lists the rows of UGET_CODE; a pick puts the row's
    /// ACTIVE_FIELD value in the box.
    /// </summary>
    public class WebBrowser
    {
        public string UGET_CODE { get; set; } = "";
        public string Data_Viewer { get; set; } = "";
        public string ACTIVE_FIELD { get; set; } = "";
    }

    /// <summary>
    /// The quick lookup box (Txt_Quick_Data) with its column choice.
    /// </summary>
    public class WebLookup
    {
        public string Name { get; set; } = "Txt_Quick_Data";
        public string Text { get; set; } = "";
        public string UGET_CODE { get; set; } = "";
        public string DbName { get; set; } = "";
        public StreamContext Trans { get; set; }
        public WebOption XWebOption { get; set; }
    }

    /// <summary>
    /// The lookup's column choice; a hidden one still posts its value, the first option when
    /// none was chosen.
    /// </summary>
    public class WebOption
    {
        public string Name { get; set; } = "";
        public string Text { get; set; } = "";
        public string STATUS_CODE { get; set; } = "";
        public string VIEW_STATUS_CODE { get; set; } = "";
        public string VIEW_STAGEU_CODE { get; set; } = "";
        public List<KeyValuePair<string, string>> Options { get; } = new List<KeyValuePair<string, string>>();

        public void Add(string value, string caption)
        {
            Options.Add(new KeyValuePair<string, string>(value, caption));
        }

        public void Render(HtmlTextWriter objTextWriter)
        {
            if (STATUS_CODE == "HIDDEN")
            {
                // For example, Text "" with options [("WH", ...), ("LOC", ...)] posts "WH"; with
                // no options it posts "".
                objTextWriter.Write(AComponent.Hidden(Name, Text != "" || Options.Count == 0 ? Text : Options[0].Key));
                return;
            }
            objTextWriter.Write("<select name=\"" + AComponent.E(Name) + "\">");
            foreach (KeyValuePair<string, string> option in Options)
            {
                // Only an option whose value equals Text exactly is marked selected; with none
                // marked, the browser shows the first.
                objTextWriter.Write("<option value=\"" + AComponent.E(option.Key) + "\"" + (option.Key == Text ? " selected=\"selected\"" : "")
                    + ">" + AComponent.E(option.Value) + "</option>");
            }
            objTextWriter.Write("</select>");
        }
    }

    /// <summary>
    /// The form's controls, its auth captions and its depends.
    /// </summary>
    public class XForm
    {
        public string UID_CODE { get; set; } = "";
        public string DbName { get; set; } = "";
        public List<AComponent> Objects { get; } = new List<AComponent>();
        public List<AComponent> AuthObjects { get; } = new List<AComponent>();
        /// <summary>
        /// AddXDepend replaces the list with the caller's own list instead of copying it.
        /// </summary>
        public List<VContexts> Depends { get; private set; } = new List<VContexts>();

        public void AddObject(AComponent component)
        {
            Objects.Add(component);
        }

        public void AuthObject(AComponent component)
        {
            AuthObjects.Add(component);
        }

        public void AddXDepend(List<VContexts> depends)
        {
            Depends = depends;
        }
    }

    /// <summary>
    /// Rows of a screen's table (ZZCDF custom fields, ZZDEPEND depends), by UID_CODE.
    /// </summary>
    public class ZZCDF : BLogic
    {
        public string UID_CODE { get; set; } = "";
        public List<VContexts> ZZCDFS { get; private set; } = new List<VContexts>();

        /// <summary>
        /// Trans and UID_CODE must be set first; rows come back in ORDINAL order.
        /// </summary>
        public void Process()
        {
            ZZCDFS = VContexts.Of(Trans.Query("SELECT * FROM ZZCDF WHERE UID_CODE = @p0 ORDER BY ORDINAL", UID_CODE));
        }
    }

    public class XDepend : BLogic
    {
        public string UID_CODE { get; set; } = "";
        public List<VContexts> Depends { get; private set; } = new List<VContexts>();

        public void Process()
        {
            // Rows come back in no set order.
            Depends = VContexts.Of(Trans.Query("SELECT * FROM ZZDEPEND WHERE UID_CODE = @p0", UID_CODE));
        }
    }

    public class XOption : BLogic
    {
        public string UID_CODE { get; set; } = "";
    }

    /// <summary>
    /// Captions (ZZCAPTION) by screen and label; a label without a caption shows itself.
    /// </summary>
    public class ZZCaptions
    {
        private Dictionary<string, string> _Captions = new Dictionary<string, string>();

        public string DbName { get; set; } = "";

        /// <summary>
        /// Opens its own read-only context, which closes after the single query. A later row with
        /// the same screen and label overwrites an earlier one.
        /// </summary>
        public void LoadCaption()
        {
            foreach (VContexts row in VContexts.Of(new StreamContext(DbName).Query("SELECT UID_CODE, LABEL_ID, CAPTION FROM ZZCAPTION")))
            {
                _Captions[row["UID_CODE"] + "|" + row["LABEL_ID"]] = row["CAPTION"];
            }
        }

        public string Caption(string uid, string label)
        {
            string caption;
            // Keys join screen and label with "|", matching LoadCaption; an unknown pair returns
            // the label itself.
            return _Captions.TryGetValue(uid + "|" + label, out caption) ? caption : label;
        }
    }
}
