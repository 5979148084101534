/*
 * Tests drive the warehouse-location screen through whole postbacks and read back both the
 * rendered HTML and the SQLite table. A new Site is created for each test instance, so every test
 * starts from the 20 seeded rows. Event posts one toolbar action: block, event arguments, the
 * status to switch to, the current view status, and the three form fields. The tests cover the
 * add, edit, delete and user-defined actions, access and data rights, toolbar contents, and
 * rollback through a held database lock, a thrown LogisticException or an uncommitted
 * StreamContext.
 */
using System;
using System.Linq;
using Dot.StreamObject;
using Ixlelin.Entity;
using Ixlelin.Framework;
using Ixlelin.UserPanel;
using Mono.Data.Sqlite;
using Xunit;

namespace UID02151A.Tests
{
    public class EditTests
    {
        private Site _Site = new Site();

        /// <summary>
        /// Builds a postback with IsPostBack=1. The status is the mode the button asks for, and
        /// view is the mode the page was in when it posted. The name defaults to empty, so calls
        /// that leave it out post a blank name.
        /// </summary>
        private string Event(string block, string args, string status, string view, string wh, string loc, string name = "")
        {
            return _Site.Page("ZZLiveBlock=" + block, "IsPostBack=1", "ZZEventArgs=" + args, "ZZEventStatus=" + status, "ZZVIEW_STATUS_CODE=" + view,
                "Txt_WHLOCTM_WH_CODE=" + wh, "Txt_WHLOCTM_LOC_CODE=" + loc, "Txt_WHLOCTM_WHLOC_NAME01=" + name);
        }

        private string Name(string loc)
        {
            // Reads the stored name column straight from the table, bypassing the screen, so the
            // assertions check what was really written.
            return Convert.ToString(_Site.Exec("SELECT WHLOC_NAME01 FROM WHLOCTM WHERE LOC_CODE = '" + loc + "'"));
        }

        [Fact]
        public void NewFillsDefaultsAndTurnsToAddMode()
        {
            string page = Event("DEMO", "DEFAULT", "ADDNEW", "VIEW", "", "");
            Assert.Equal("ADDNEW", Site.Value(page, "ZZVIEW_STATUS_CODE"));
            Assert.Equal("W01", Site.Value(page, "Txt_WHLOCTM_WH_CODE"));
            Assert.Equal("北區倉庫", Site.Value(page, "Txt_VARIABLE_WH_NAME01"));
            // The location box must come back editable in add mode, so the readonly rendering of
            // an empty box must not appear.
            Assert.DoesNotContain("name=\"Txt_WHLOCTM_LOC_CODE\" value=\"\" maxlength=\"8\" readonly", page);
        }

        [Fact]
        public void SaveNewRejectsMissingUnknownAndExistingCodes()
        {
            string page = Event("DEMO", "ADDNEW", "VIEW", "ADDNEW", "W01", "", "typed");
            Assert.Contains("儲位代號: 資料未輸入", page);
            // A rejected save stays in ADDNEW and echoes the typed name, so the user can correct
            // the entry without retyping it.
            Assert.Equal("ADDNEW", Site.Value(page, "ZZVIEW_STATUS_CODE"));
            Assert.Equal("typed", Site.Value(page, "Txt_WHLOCTM_WHLOC_NAME01"));
            page = Event("DEMO", "ADDNEW", "VIEW", "ADDNEW", "W09", "A01");
            Assert.Contains("倉庫代號: 資料不存在 W09", page);
            page = Event("DEMO", "ADDNEW", "VIEW", "ADDNEW", "W01", "A02");
            Assert.Contains("儲位代號: 資料已存在 A02", page);
            // Exec returns COUNT(*) as a long, hence 20L; the seed's 20 rows are unchanged after
            // all three rejections.
            Assert.Equal(20L, _Site.Exec("SELECT COUNT(*) FROM WHLOCTM"));
        }

        [Fact]
        public void SaveNewInsertsRecordThatTheListShows()
        {
            string page = Event("DEMO", "ADDNEW", "VIEW", "ADDNEW", "W03", "C05", "南區C5");
            Assert.Equal("VIEW", Site.Value(page, "ZZVIEW_STATUS_CODE"));
            // After the insert the page returns to VIEW and shows the location's name, looked up
            // by its code rather than taken from the typed name.
            Assert.Equal("C區第5儲位", Site.Value(page, "Txt_VARIABLE_LOC_NAME01"));
            Assert.Contains("<span id=\"Txt_WHLOCTM_UZADD_USER\">ADMIN</span>", page);
            // The ZADD_DATE IS NOT NULL condition makes the query return null unless both the add
            // user and the add date were stamped.
            Assert.Equal("ADMIN", _Site.Exec("SELECT ZADD_USER FROM WHLOCTM WHERE LOC_CODE = 'C05' AND ZADD_DATE IS NOT NULL"));
            Assert.Contains("W03|C05|南區C5", Site.Rows(_Site.Page("ZZLiveBlock=DEMO", "Wxf_Page=2")));
        }

        [Fact]
        public void EditThenSaveChangesTheNameAndStampsTheChange()
        {
            // RETRIEVE; with status UPDATE only switches the page into edit mode; the save is the
            // separate UPDATE event that follows.
            Assert.Equal("UPDATE", Site.Value(Event("DEMO", "RETRIEVE;", "UPDATE", "VIEW", "W02", "B02"), "ZZVIEW_STATUS_CODE"));
            string page = Event("DEMO", "UPDATE", "VIEW", "UPDATE", "W02", "B02", "改名");
            Assert.Equal("VIEW", Site.Value(page, "ZZVIEW_STATUS_CODE"));
            Assert.Equal("改名", Name("B02"));
            Assert.Equal("ADMIN", _Site.Exec("SELECT ZCHG_USER FROM WHLOCTM WHERE LOC_CODE = 'B02' AND ZCHG_DATE IS NOT NULL"));
            // Updating a warehouse/location pair that isn't stored, here W01 with B02, reports
            // that the record doesn't exist instead of inserting it.
            Assert.Contains("資料不存在", Event("DEMO", "UPDATE", "VIEW", "UPDATE", "W01", "B02", "x"));
        }

        [Fact]
        public void SaveWhileAnotherProgramHoldsTheDatabaseShowsTheError()
        {
            using (SqliteConnection other = _Site.Open())
            {
                // BEGIN IMMEDIATE takes SQLite's write lock on a second connection, so the
                // screen's save inside this block must fail.
                new SqliteCommand("BEGIN IMMEDIATE", other).ExecuteNonQuery();
                string page = Event("DEMO", "UPDATE", "VIEW", "UPDATE", "W02", "B02", "改名");
                Assert.Contains("建立儲位: SqliteException", page);
                // The failure is shown on the page with its caption, and the page stays in UPDATE
                // so the edit can be retried.
                Assert.Equal("UPDATE", Site.Value(page, "ZZVIEW_STATUS_CODE"));
            }
            // Disposing the other connection ends its transaction; the seeded name is still there,
            // so the failed save wrote nothing.
            Assert.Equal("中區B2", Name("B02"));
        }

        [Fact]
        public void DeleteRemovesTheRowAndShowsTheNext()
        {
            string page = Event("DEMO", "DELETE", "VIEW", "VIEW", "W02", "B08");
            // After the delete the screen moves to the following record, C01, instead of the
            // deleted B08.
            Assert.Equal("C01", Site.Value(page, "Txt_WHLOCTM_LOC_CODE"));
            Assert.Equal(0L, _Site.Exec("SELECT COUNT(*) FROM WHLOCTM WHERE LOC_CODE = 'B08'"));
        }

        [Fact]
        public void UserDefinedActionKeepsTheRecord()
        {
            string page = Event("DEMO", "USERDEF;COPY;X", "VIEW", "VIEW", "W02", "B04", "中區B4");
            Assert.Equal("B04", Site.Value(page, "Txt_WHLOCTM_LOC_CODE"));
            Assert.DoesNotContain("class=\"ZZException\"", page);
        }

        [Fact]
        public void GuestHasNoWriteRightsNorSecurityCaptions()
        {
            Assert.Contains("沒有新增權限", Event("GUEST", "ADDNEW", "VIEW", "ADDNEW", "W03", "C05"));
            Assert.Contains("沒有修改權限", Event("GUEST", "UPDATE", "VIEW", "UPDATE", "W01", "A01", "x"));
            string page = Event("GUEST", "DELETE", "VIEW", "VIEW", "W01", "A01");
            Assert.Contains("沒有刪除權限", page);
            // A guest's page also omits the security-code field in the record's audit area.
            Assert.DoesNotContain("Txt_WHLOCTM_USECURITY_CODE1", page);
            Assert.Equal(20L, _Site.Exec("SELECT COUNT(*) FROM WHLOCTM"));
            Assert.Equal("北區A1", Name("A01"));
        }

        [Fact]
        public void DataPermissionLimitsTheUserToRowsStampedWithTheCode()
        {
            // RETRIEVE;LAST for NORTH lands on A10 and its list has 10 rows, so this user sees
            // only the A locations.
            Assert.Equal("A10", Site.Value(Event("NORTH", "RETRIEVE;LAST", "VIEW", "VIEW", "", ""), "Txt_WHLOCTM_LOC_CODE"));
            Assert.Equal(10, Site.Rows(_Site.Page("ZZLiveBlock=NORTH")).Count);
            // Rows outside the user's data permission behave as missing for both update and
            // delete, and B01 keeps its name.
            Assert.Contains("資料不存在", Event("NORTH", "UPDATE", "VIEW", "UPDATE", "W02", "B01", "x"));
            Assert.Contains("資料不存在", Event("NORTH", "DELETE", "VIEW", "VIEW", "W02", "B01"));
            Assert.Equal("中區B1", Name("B01"));
            Event("NORTH", "UPDATE", "VIEW", "UPDATE", "W01", "A03", "north");
            Assert.Equal("north", Name("A03"));
            Event("NORTH", "ADDNEW", "VIEW", "ADDNEW", "W03", "C05");
            // A row added by this user is stamped with the user's security code N, which keeps it
            // inside the user's own view.
            Assert.Equal("N", _Site.Exec("SELECT ZSECURITY_CODE1 FROM WHLOCTM WHERE LOC_CODE = 'C05'"));
        }

        /// <summary>
        /// This screen writes a row inside its user-defined action and then throws, so the test can
        /// check that the write is rolled back.
        /// </summary>
        private class ThrowingScreen : UID02151AUI
        {
            public override void OnUserDef(string cAction_Code, string cDefined_Code)
            {
                Trans.SaveChanges(new WHLOCTMEntity { WH_CODE = "W03", LOC_CODE = "C05" });
                throw new LogisticException("LOC_CODE", "DataExist", "C05");
            }
        }

        [Fact]
        public void LogisticExceptionIsShownAndItsWorkRolledBack()
        {
            string page = _Site.Run(new ThrowingScreen(), "ZZLiveBlock=DEMO", "ZZEventArgs=USERDEF;X;Y");
            Assert.Contains("儲位代號: 資料已存在 C05", page);
            Assert.Equal(0L, _Site.Exec("SELECT COUNT(*) FROM WHLOCTM WHERE LOC_CODE = 'C05'"));
        }

        /// <summary>
        /// Builds the HTML-encoded ZZPost call that a toolbar button renders; &amp;#39; is an
        /// encoded apostrophe.
        /// </summary>
        private static string Button(string args, string status)
        {
            return "ZZPost(&#39;" + args + "&#39;,&#39;" + status + "&#39;)";
        }

        [Fact]
        public void ToolbarShowsTheButtonsOfEachViewStatus()
        {
            string page = _Site.Page("ZZLiveBlock=DEMO");
            Assert.Contains(Button("RETRIEVE;FIRST", "VIEW"), page);
            Assert.Contains(Button("RETRIEVE;NEXT", "VIEW"), page);
            Assert.Contains(Button("DEFAULT", "ADDNEW"), page);
            Assert.Contains(Button("RETRIEVE;", "UPDATE"), page);
            Assert.Contains(Button("DELETE", "VIEW"), page);
            // In VIEW the save-new button (ADDNEW, VIEW) isn't offered; it appears only after
            // DEFAULT has moved the page into add mode.
            Assert.DoesNotContain(Button("ADDNEW", "VIEW"), page);
            page = Event("DEMO", "DEFAULT", "ADDNEW", "VIEW", "", "");
            Assert.Contains(Button("ADDNEW", "VIEW"), page);
            Assert.Contains(Button("RETRIEVE;CANCEL", "VIEW"), page);
            Assert.DoesNotContain(Button("DELETE", "VIEW"), page);
            Assert.Contains(Button("UPDATE", "VIEW"), Event("DEMO", "RETRIEVE;", "UPDATE", "VIEW", "W01", "A01"));
            // The record reached by RETRIEVE;NEXT from W03/C02 is shown without a delete button.
            Assert.DoesNotContain(Button("DELETE", "VIEW"), Event("DEMO", "RETRIEVE;NEXT", "VIEW", "VIEW", "W03", "C02"));
        }

        [Fact]
        public void StreamContextRollsBackWhatWasNotCommitted()
        {
            // Writeable must be true for this context to delete.
            StreamContext trans = new StreamContext("UID02151A") { Writeable = true };
            trans.DeleteEntity(new WHLOCTMEntity { WH_CODE = "W01", LOC_CODE = "A01" });
            trans.Commit();
            trans.DeleteEntity(new WHLOCTMEntity { WH_CODE = "W01", LOC_CODE = "A02" });
            // Close discards the uncommitted delete of A02, so only the committed A01 delete is
            // kept: 20 rows become 19.
            trans.Close();
            Assert.Equal(19L, _Site.Exec("SELECT COUNT(*) FROM WHLOCTM"));
            WHLOCTMEntity entity = new WHLOCTMEntity { WH_CODE = "W01", LOC_CODE = "A02" };
            new StreamContext("UID02151A").RetrieveEntity(entity);
            Assert.True(entity.Verified);
            // A context that isn't writeable can still retrieve and mark the entity Verified, but
            // SaveChanges throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new StreamContext("UID02151A").SaveChanges(entity));
        }
    }
}
