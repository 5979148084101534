/*
 * Gives business objects a shared unit of work and signed-in user, and gives each screen an HTTP
 * handler that runs init, then one event, then render. The event comes from ZZEventArgs, a
 * semicolon-separated string that Process splits and sends to one abstract handler.
 */
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Dot.StreamObject;

namespace Ixlelin.Framework.Business
{
    /// <summary>
    /// What every rule object shares: the unit of work and who is signed in.
    /// </summary>
    public class BLogic
    {
        /// <summary>
        /// Shared with the calling screen so that rule objects read and write inside the screen's
        /// transaction.
        /// </summary>
        public StreamContext Trans { get; set; }
        public string ZZLiveBlock { get; set; } = "";
        public string ZZLOGON_ID { get; set; } = "";
    }

    /// <summary>
    /// A screen's request handler: OnInit, Process (one event), then Render.
    /// </summary>
    public abstract class BaseAction : IHttpHandler, IRequiresSessionState
    {
        public StreamContext Trans { get; set; }
        public string DbName { get; set; } = "";
        public string ZZEventArgs { get; set; } = "";
        public string ZZVIEW_STATUS_CODE { get; set; } = "";

        /// <summary>
        /// False, so ASP.NET creates a new handler for each request and per-request fields never
        /// leak across requests.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// The order matters: OnInit must fill ZZEventArgs and Trans before Process reads them, and
        /// Render sees the state the event left.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            OnInit(context);
            Process();
            Render(new HtmlTextWriter(context.Response.Output));
        }

        public abstract void OnInit(HttpContext objHttpContext);
        public abstract void Render(HtmlTextWriter objTextWriter);
        public abstract void OnRetrieve(string cDefined_Code);
        public abstract void OnDefault();
        public abstract void OnAddNew();
        public abstract void OnUpdate();
        public abstract void OnDelete();
        public abstract void OnUserDef(string cAction_Code, string cDefined_Code);

        /// <summary>
        /// Runs the handler that ZZEventArgs names: "", RETRIEVE;code, DEFAULT, ADDNEW, UPDATE,
        /// DELETE or USERDEF;action;defined.
        /// </summary>
        public virtual void Process()
        {
            // A null value counts as an empty string, which opens the screen as a plain retrieve.
            string[] args = (ZZEventArgs ?? "").Split(';');
            // An unknown first word matches no case, and no handler runs.
            switch (args[0])
            {
                case "":
                    OnRetrieve("");
                    break;
                case "RETRIEVE":
                    OnRetrieve(args.Length > 1 ? args[1] : "");
                    break;
                case "DEFAULT":
                    OnDefault();
                    break;
                case "ADDNEW":
                    OnAddNew();
                    break;
                case "UPDATE":
                    OnUpdate();
                    break;
                case "DELETE":
                    OnDelete();
                    break;
                case "USERDEF":
                    // Missing parts become "". For example, "USERDEF;SAVE" calls OnUserDef("SAVE",
                    // "").
                    OnUserDef(args.Length > 1 ? args[1] : "", args.Length > 2 ? args[2] : "");
                    break;
            }
        }
    }
}
