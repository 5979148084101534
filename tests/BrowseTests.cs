/*
 * xUnit tests that post browse events to the warehouse-location page and check the location code,
 * messages and list rows on the returned page. They cover first/next/previous/last moves, the data
 * ends, an empty table, the reversed-order setting, cancel, lookups, picking a list row, and
 * returning to the tab. The last test drives CriteriaRetrieve and Condition directly against a
 * StreamContext. Some tests first change WHLOCTM or ZZSETTING through _Site.Exec.
 */
using System;
using System.Linq;
using Dot.StreamObject;
using Ixlelin.Entity;
using Ixlelin.Framework.Util;
using Xunit;

namespace UID02151A.Tests
{
    public class BrowseTests
    {
        /// <summary>
        /// xUnit constructs the test class anew for each test, so every test gets its own Site
        /// instance.
        /// </summary>
        private Site _Site = new Site();

        /// <summary>
        /// Posts the page in browse mode (VIEW) with event RETRIEVE; + code and the current
        /// record's warehouse and location codes. Any extra name=value fields are appended.
        /// </summary>
        private string Retrieve(string code, string wh = "", string loc = "", params string[] more)
        {
            return _Site.Page(new[] { "ZZLiveBlock=DEMO", "IsPostBack=1", "ZZEventArgs=RETRIEVE;" + code, "ZZEventStatus=VIEW",
                "ZZVIEW_STATUS_CODE=VIEW", "Txt_WHLOCTM_WH_CODE=" + wh, "Txt_WHLOCTM_LOC_CODE=" + loc }.Concat(more).ToArray());
        }

        private static string Loc(string page)
        {
            return Site.Value(page, "Txt_WHLOCTM_LOC_CODE");
        }

        [Fact]
        public void FirstNextPreviousLastMoveByLocationCode()
        {
            // FIRST and LAST ignore the current record, while NEXT and PREV move from it, crossing
            // from W01/A10 to W02/B01.
            Assert.Equal("A01", Loc(Retrieve("FIRST", "W02", "B05")));
            Assert.Equal("B01", Loc(Retrieve("NEXT", "W01", "A10")));
            Assert.Equal("A10", Loc(Retrieve("PREV", "W02", "B01")));
            Assert.Equal("C02", Loc(Retrieve("LAST", "W01", "A01")));
        }

        [Fact]
        public void PastTheEndsShowBofEofAndKeepTheRecord()
        {
            // Moving past either end shows a message and leaves the current record on the page.
            string page = Retrieve("PREV", "W01", "A01");
            Assert.Contains("已是第一筆", page);
            Assert.Equal("A01", Loc(page));
            page = Retrieve("NEXT", "W03", "C02");
            Assert.Contains("已是最後一筆", page);
            Assert.Equal("C02", Loc(page));
        }

        [Fact]
        public void FirstAndLastOnEmptyTableShowDataBlank()
        {
            // After emptying WHLOCTM, both FIRST and LAST show the no-data message.
            _Site.Exec("DELETE FROM WHLOCTM");
            Assert.Contains("沒有資料", Retrieve("FIRST"));
            Assert.Contains("沒有資料", Retrieve("LAST"));
        }

        [Fact]
        public void OrderByAscNoReversesTheOrder()
        {
            // With ZZOrderByAsc set to NO, the order reverses: FIRST gives C02, NEXT from C02
            // gives C01, and LAST gives A01.
            _Site.Exec("UPDATE ZZSETTING SET SETTING_VALUE = 'NO' WHERE SETTING_KEY = 'ZZOrderByAsc'");
            Assert.Equal("C02", Loc(Retrieve("FIRST")));
            Assert.Equal("C01", Loc(Retrieve("NEXT", "W03", "C02")));
            Assert.Equal("A01", Loc(Retrieve("LAST")));
        }

        [Fact]
        public void CancelReturnsToBrowseMode()
        {
            // CANCEL from ADDNEW returns to VIEW and shows A01, not the typed W09.
            string page = _Site.Page("ZZLiveBlock=DEMO", "IsPostBack=1", "ZZEventArgs=RETRIEVE;CANCEL", "ZZEventStatus=VIEW",
                "ZZVIEW_STATUS_CODE=ADDNEW", "Txt_WHLOCTM_WH_CODE=W09");
            Assert.Equal("VIEW", Site.Value(page, "ZZVIEW_STATUS_CODE"));
            Assert.Equal("A01", Loc(page));
        }

        [Fact]
        public void LookupInAnyColumnShowsFirstMatchAndFiltersList()
        {
            // An any-column lookup shows the first match, C01, and the list holds only the
            // matching rows.
            string page = Retrieve("LOOKUP", "W01", "A01", "Txt_Quick_Data=南區", "Txt_Quick_Field=ZZLOOKUP_ANY_COLUMN");
            Assert.Equal("C01", Loc(page));
            Assert.Equal(new[] { "*W03|C01|南區C1", "W03|C02|南區C2" }, Site.Rows(page));
        }

        [Fact]
        public void LookupInChosenColumnWhenAnyColumnIsOff()
        {
            // With ZZLOOKUP_ANY_COLUMN off, a column select is rendered. "W02" in WH_CODE finds
            // B01 and eight rows, while the same text in LOC_CODE finds nothing, so A01 stays.
            _Site.Exec("UPDATE ZZSETTING SET SETTING_VALUE = 'NO' WHERE SETTING_KEY = 'ZZLOOKUP_ANY_COLUMN'");
            string page = Retrieve("LOOKUP", "W01", "A01", "Txt_Quick_Data=W02", "Txt_Quick_Field=WHLOCTM.WH_CODE");
            Assert.Contains("<select name=\"Txt_Quick_Field\">", page);
            Assert.Equal("B01", Loc(page));
            Assert.Equal(8, Site.Rows(page).Count);
            Assert.Equal("A01", Loc(Retrieve("LOOKUP", "W01", "A01", "Txt_Quick_Data=W02", "Txt_Quick_Field=WHLOCTM.LOC_CODE")));
        }

        [Fact]
        public void LookupWithoutMatchKeepsRecordAndEmptiesList()
        {
            string page = Retrieve("LOOKUP", "W02", "B04", "Txt_Quick_Data=nothing", "Txt_Quick_Field=ZZLOOKUP_ANY_COLUMN");
            Assert.Equal("B04", Loc(page));
            Assert.Empty(Site.Rows(page));
        }

        [Fact]
        public void PickingListRowShowsThatRecord()
        {
            // Built the same way WebCellsPanel.Process builds PK_DATA, so the page must also
            // render it as the row's PICKUP argument.
            string pk = ZZGeneral.Base64Encoder("WH_CODE=W02") + "|" + ZZGeneral.Base64Encoder("LOC_CODE=B03");
            string page = Retrieve("PICKUP", "W01", "A01", "ZZEventOpts=" + pk);
            Assert.Equal("B03", Loc(page));
            Assert.Contains("ZZPost('RETRIEVE;PICKUP','VIEW','" + pk + "')", page);
        }

        [Fact]
        public void TabReturnRestoresLookupStageAndRecord()
        {
            // The lookup text, field and stage posted here must come back when the tab is
            // activated again.
            Retrieve("LOOKUP", "", "", "Txt_Quick_Data=南區", "Txt_Quick_Field=ZZLOOKUP_ANY_COLUMN", "ZZEventStage=S2");
            string page = Retrieve("ACTIVETAB");
            Assert.Equal("南區", Site.Value(page, "Txt_Quick_Data"));
            Assert.Equal("ZZLOOKUP_ANY_COLUMN", Site.Value(page, "Txt_Quick_Field"));
            Assert.Equal("S2", Site.Value(page, "ZZVIEW_STAGEU_CODE"));
            Assert.Equal("C01", Loc(page));
            Assert.Equal(2, Site.Rows(page).Count);
        }

        [Fact]
        public void TabReturnAfterLookupWithoutColumnFiltersOnLocationCode()
        {
            // A lookup with no chosen field searches the location code, and the tab return reports
            // LOC_CODE as the field.
            Assert.Equal("B01", Loc(Retrieve("LOOKUP", "", "", "Txt_Quick_Data=B0")));
            string page = Retrieve("ACTIVETAB");
            Assert.Equal("LOC_CODE", Site.Value(page, "Txt_Quick_Field"));
            Assert.Equal(8, Site.Rows(page).Count);
        }

        [Fact]
        public void ConditionAndsTermsOrsChildrenAndSkipsEmptyOnes()
        {
            StreamContext trans = new StreamContext("UID02151A");
            CriteriaRetrieve criteria = new CriteriaRetrieve(typeof(WHLOCTMEntity));
            Condition root = criteria.NewCondition();
            root.Equals("WHLOCTM.WH_CODE", "W01");
            root.NewCondition().Expression("LOC_CODE", "A1");
            root.NewCondition().Expression("WHLOC_NAME01", "A2");
            root.NewCondition().Expression("", "A3");
            root.NewCondition();
            criteria.OrderBy("LOC_CODE", false);
            // The root term WH_CODE = W01 is ANDed with the ORed children LOC_CODE ~ A1 and
            // WHLOC_NAME01 ~ A2. The child with an empty column and the empty child add nothing,
            // and the descending order puts A10 before A02.
            Assert.Equal(new[] { "A10", "A02" }, trans.RetrieveEntitys<WHLOCTMEntity>(criteria).Select(e => e.LOC_CODE));

            // A column name that is not a field of the entity makes the retrieve throw
            // ArgumentException.
            root.Equals("LOC_CODE' OR 1=1 --", "x");
            Assert.Throws<ArgumentException>(() => trans.RetrieveEntitys(criteria));
        }
    }
}
