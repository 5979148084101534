/*
 * Tests cover reading the location data: the list page with its pager, the code-picker handler's
 * lookup and list modes, the model's Search with its permission check, and the where clauses added
 * to the QID02151A query. The tests either render a page through Site or build a StreamContext
 * directly.
 */
using System;
using System.Data;
using System.Linq;
using Dot.StreamObject;
using Ixlelin.Framework;
using Ixlelin.Framework.UI;
using Ixlelin.Framework.Util;
using Ixlelin.UserPanel;
using Xunit;

namespace UID02151A.Tests
{
    public class ListTests
    {
        private Site _Site = new Site();

        [Fact]
        public void ListShowsItsPagesMarksTheShownRowAndHeadsByCaption()
        {
            string page = _Site.Page("ZZLiveBlock=DEMO", "IsPostBack=1", "ZZEventArgs=RETRIEVE;", "ZZEventStatus=VIEW",
                "Txt_WHLOCTM_WH_CODE=W02", "Txt_WHLOCTM_LOC_CODE=B07", "Wxf_Page=2");
            // Rows come from Site.Rows. The leading * marks the list row of the record shown,
            // W02/B07.
            Assert.Equal(new[] { "W02|B06|中區B6", "*W02|B07|中區B7", "W02|B08|中區B8", "W03|C01|南區C1", "W03|C02|南區C2" }, Site.Rows(page));
            Assert.Contains("<th>倉庫代號</th><th>儲位代號</th><th>倉庫儲位名稱</th>", page);
            // Page 1 is rendered as a ZZPage link and the current page 2 in bold.
            Assert.Contains("<a href=\"javascript:ZZPage(1)\">1</a> <b>2</b>", page);
        }

        [Fact]
        public void HandlerListsPickerRowsAndAnswersTheRowOfAKnownCode()
        {
            Assert.Equal("{\"WH_CODE\":\"W02\",\"WH_NAME01\":\"中區倉庫\"}",
                _Site.Run(new WebBrowserHandler(), "UGET_CODE=BXD20052A", "MODE=VIEW", "VALUE=W02"));
            // VIEW mode answers only an exact code, so the partial code A0 returns an empty JSON
            // object.
            Assert.Equal("{}", _Site.Run(new WebBrowserHandler(), "UGET_CODE=BXD20053A", "MODE=VIEW", "VALUE=A0"));
            string list = _Site.Run(new WebBrowserHandler(), "UGET_CODE=BXD20053A", "MODE=LIST", "ACTIVE_FIELD=LOCATBM.LOC_CODE", "BOX=Txt_WHLOCTM_LOC_CODE");
            Assert.Contains("ZZPick(&#39;Txt_WHLOCTM_LOC_CODE&#39;,&#39;C05&#39;)\"><td>C05</td><td>C區第5儲位</td>", list);
            // The screen wires the warehouse box to the BXD20052A lookup in VIEW mode, which fills
            // in the warehouse name.
            Assert.Contains("RefreshData(&#39;BXD20052A&#39;,&#39;VIEW&#39;,&#39;Txt_WHLOCTM_WH_CODE&#39;);", _Site.Page("ZZLiveBlock=DEMO"));
        }

        [Fact]
        public void SearchReturnsMatchingRowsWithTheirKeys()
        {
            UID02151AM model = new UID02151AM { Trans = new StreamContext("UID02151A"), ZZLiveBlock = "DEMO", ZZLOGON_ID = "ADMIN" };
            model.Initialize();
            // Top limits the result to 5 rows. The T1/V1 pair names a column and the value it must
            // match.
            XEventArgs args = new XEventArgs { Top = 5 };
            args.Data["T1"] = "WHLOCTM.WH_CODE";
            args.Data["V1"] = "W03";
            DataTable rows = model.Search(args, new UID02151AE()).Wxf.Table;
            Assert.Equal(new[] { "C01", "C02" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["LOC_CODE"]));
            // PK_DATA holds the row's keys as name=value pairs separated by '|', with
            // Base64-encoded values, which Spliter decodes.
            Spliter keys = new Spliter((string)rows.Rows[1]["PK_DATA"]) { Separator = '|', Separatorb = '=', DecodeBase64 = true };
            keys.Split();
            Assert.Equal("W03", keys["WH_CODE"]);
            Assert.Equal("C02", keys["LOC_CODE"]);

            model.ZZLOGON_ID = "NOBODY";
            // A logon without rights gets no rows, only a single NotAccessRight exception in the
            // result.
            Assert.Equal("NotAccessRight", model.Search(args, new UID02151AE()).Exceptions.Single().Logistic);
        }

        /// <summary>
        /// Builds the QID02151A query, lets the test add clauses, generates the SQL with Make and
        /// counts the rows by stepping through them until EOF.
        /// </summary>
        private int Count(Action<ZZQLite> clauses)
        {
            StreamContext trans = new StreamContext("UID02151A");
            ZZSQLStatement statement = new ZZSQLStatement { Trans = trans };
            statement.Process("QID02151A");
            clauses(statement.oZZQLite);
            statement.oZZQLite.Make();
            QueryRows rows = new QueryRows(trans) { CommandText = statement.oZZQLite.SQLStatement };
            rows.Open();
            int count = 0;
            for (; !rows.EOF; rows.MoveNext()) { count++; }
            return count;
        }

        [Fact]
        public void WhereClausesFilterOneColumnOrAnyColumnAndSkipEmptyOnes()
        {
            Assert.Equal(8, Count(q => q.AddXWhereClause("", "WHLOCTM.WH_CODE", "W02")));
            // ZZLOOKUP_ANY_COLUMN matches the value against each column named in the ';' list, so
            // a row counts when any one of them matches.
            Assert.Equal(4, Count(q => q.AddXWhereClause("ZZLOOKUP_ANY_COLUMN", ";WHLOCTM.WH_CODE;WHLOC_NAME01", "3")));
            // A clause with an empty column or an empty value adds no filter, so all 20 rows
            // remain.
            Assert.Equal(20, Count(q => { q.AddXWhereClause("", "", "x"); q.AddXWhereClause("", "WH_CODE", ""); }));
            // A column the query doesn't expose is rejected with ArgumentException instead of
            // producing SQL.
            Assert.Throws<ArgumentException>(() => Count(q => q.AddXWhereClause("", "WH_NAME01", "x")));
        }
    }
}
