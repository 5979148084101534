using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Web;
using Ixlelin.Framework.Business;

namespace Ixlelin.Framework.Util
{
    public class Util
    {
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }

    public class XConvert : BLogic
    {
        /// <summary>
        /// null gives "".
        /// </summary>
        public string ToString(string value)
        {
            return value ?? "";
        }

        /// <summary>
        /// "" for an unset date.
        /// </summary>
        public string ToDateTimeString(DateTime value)
        {
            return value == DateTime.MinValue ? "" : value.ToString("yyyy/MM/dd HH:mm:ss");
        }
    }

    public class ZZGeneral
    {
        /// <summary>
        /// The name of the connection string to use, from appSettings "DbName".
        /// </summary>
        public static string DbName()
        {
            return ConfigurationManager.AppSettings["DbName"] ?? "";
        }

        /// <summary>
        /// A value of the current request (query string, form, ...); "" when absent.
        /// </summary>
        public static string XRequest(string name)
        {
            return HttpContext.Current == null ? "" : HttpContext.Current.Request[name] ?? "";
        }

        public static string Base64Encoder(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }
    }

    /// <summary>
    /// Writes to the server's error output; Debug only while IXLELIN_DEBUG_LOG is on.
    /// </summary>
    public class ZZTrace
    {
        public static bool IXLELIN_DEBUG_LOG = false;

        public static void Debug(string file, object message)
        {
            if (IXLELIN_DEBUG_LOG) { Console.Error.WriteLine("DEBUG " + file + ": " + message); }
        }

        public static void Error(string file, object message)
        {
            Console.Error.WriteLine("ERROR " + file + ": " + message);
        }
    }

    /// <summary>
    /// Splits "name=value" parts joined by Separator, each part Base64-encoded when DecodeBase64.
    /// </summary>
    public class Spliter
    {
        private string _Text;
        private Dictionary<string, string> _Values = new Dictionary<string, string>();

        public char Separator { get; set; } = ';';
        public char Separatorb { get; set; } = '=';
        public bool DecodeBase64 { get; set; }

        public Spliter(string text)
        {
            _Text = text ?? "";
        }

        public void Split()
        {
            foreach (string part in _Text.Split(new char[] { Separator }, StringSplitOptions.RemoveEmptyEntries))
            {
                string pair = DecodeBase64 ? Encoding.UTF8.GetString(Convert.FromBase64String(part)) : part;
                int at = pair.IndexOf(Separatorb);
                if (at > 0) { _Values[pair.Substring(0, at)] = pair.Substring(at + 1); }
            }
        }

        public string this[string name]
        {
            get { return _Values.ContainsKey(name) ? _Values[name] : ""; }
        }
    }
}
