using System;
using System.IO;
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
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + AppDomain.CurrentDomain.GetData("DataDirectory") + "/UID02151A.db"))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand(sql, connection)) { return command.ExecuteScalar(); }
            }
        }

        /// <summary>
        /// The page that the screen renders for a request with this query string.
        /// </summary>
        public string Page(string query, UID02151AUI screen = null)
        {
            StringWriter output = new StringWriter();
            HttpContext context = new HttpContext(new HttpRequest("UID02151A.ashx", "http://127.0.0.1/UID02151A.ashx", query), new HttpResponse(output));
            SessionStateUtility.AddHttpSessionStateToContext(context, Session);
            HttpContext.Current = context;
            (screen ?? new UID02151AUI()).ProcessRequest(context);
            HttpContext.Current = null;
            return output.ToString();
        }
    }
}
