using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using Mono.Data.Sqlite;
using Ixlelin.UserPanel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UID02151A.Tests
{
    /// <summary>
    /// A fresh database made from the seed, and the screen run in-process on it.
    /// </summary>
    public class Site
    {
        public HttpSessionStateContainer Session = new HttpSessionStateContainer("test", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);

        static Site()
        {
            // The web root is the test's output folder, which holds a copy of web.config.
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            // Starting the runtime puts web.config in charge of the configuration.
            new HttpRequest("", "http://127.0.0.1/", "");
        }

        public Site()
        {
            string dir = Path.Combine(Path.GetTempPath(), "UID02151A-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            AppDomain.CurrentDomain.SetData("DataDirectory", dir);
            Exec(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UID02151A.sql")));
        }

        public object Exec(string sql)
        {
            using (SqliteConnection connection = Open())
            {
                using (SqliteCommand command = new SqliteCommand(sql, connection)) { return command.ExecuteScalar(); }
            }
        }

        public SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + AppDomain.CurrentDomain.GetData("DataDirectory") + "/UID02151A.db");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// The page that the screen renders for a request with these "name=value" fields.
        /// </summary>
        public string Page(params string[] fields)
        {
            return Run(new UID02151AUI(), fields);
        }

        public string Run(IHttpHandler handler, params string[] fields)
        {
            string query = string.Join("&", fields.Select(f => f.Substring(0, f.IndexOf('=') + 1) + HttpUtility.UrlEncode(f.Substring(f.IndexOf('=') + 1))));
            StringWriter output = new StringWriter();
            HttpContext context = new HttpContext(new HttpRequest("UID02151A.ashx", "http://127.0.0.1/UID02151A.ashx", query), new HttpResponse(output));
            SessionStateUtility.AddHttpSessionStateToContext(context, Session);
            HttpContext.Current = context;
            handler.ProcessRequest(context);
            HttpContext.Current = null;
            return output.ToString();
        }

        /// <summary>
        /// The value a page posts under a name (null when it has no such field).
        /// </summary>
        public static string Value(string page, string name)
        {
            Match match = Regex.Match(page, "name=\"" + name + "\" value=\"([^\"]*)\"");
            return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
        }

        /// <summary>
        /// The list's rows, each as its cells joined by "|"; the marked row starts with "*".
        /// </summary>
        public static List<string> Rows(string page)
        {
            return Regex.Matches(page, "<tr( class=\"ZZPointer\")?[^>]*>(<td>.*?</td>)</tr>").Cast<Match>()
                .Select(m => (m.Groups[1].Success ? "*" : "") + Regex.Replace(m.Groups[2].Value, "</td><td>", "|").Replace("<td>", "").Replace("</td>", "")).ToList();
        }
    }
}
