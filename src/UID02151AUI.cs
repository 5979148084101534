/*
 * Drives single-record maintenance of storage locations, sitting between a view object that reads
 * the HttpContext and writes output and a model that does the data work. OnInit loads the view and
 * copies its database name, event arguments and status into the base action. Process then opens a
 * writable StreamContext, shares it with the model, initializes the model and runs base.Process.
 * Each handler sends the view's entity to the matching model call and hands the returned
 * exceptions to the view; default, add, update and delete commit only on an empty exception list.
 * Errors escaping Process are recorded and rolled back, and the context is always closed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Web;
using System.Web.UI;
using System.Security.Cryptography;
using System.Web.Security;
using Dot.StreamObject;
using Ixlelin.Framework;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.UI;
using Ixlelin.Framework.Util;

/// <summary>
/// 儲位資料維護 每次只改一筆資料
/// </summary>
namespace Ixlelin.UserPanel
{
    public class UID02151AUI : BaseAction
    {
        /// <summary>
        ///  YYFXXXX.cs 副程式自動產生例外主機名稱
        /// </summary>
        private const string ZFILE_NAME = "UID02151AC";
        private const string IXLELIN_EDITION = "MIN";

        /// <summary>
        ///  觸發外界行為所需參數
        /// </summary>
        private XEventArgs _XEventArgs = new XEventArgs();

        /// <summary>
        /// 自動產生的公用物件
        /// </summary>
        private UID02151AM _UID02151AM = new UID02151AM();

        /// <summary>
        /// 自動產生的公用物件
        /// </summary>
        private WebLookup objWebLookup = new WebLookup();
        private WebOption objWebOption = new WebOption();
        private WebCellsPanel oWebWxfPanel = new WebCellsPanel();
        private ZZCaptions _Captions = new ZZCaptions();
        /// <summary>
        /// The view object: it supplies the entity, lookup text, panel store and event status read
        /// by every handler, and it receives their results and exceptions.
        /// </summary>
        private UID02151AV _UID02151AV = new UID02151AV();

        /// <summary>
        /// ZZAction 建構子
        /// </summary>
        public UID02151AUI()
        {
            
        }


        /// <summary>
        /// cDefined_Code picks how the search entity is prepared. LOOKUP sets lookup text and
        /// columns, PICKUP takes keys from packed event options, and ACTIVETAB restores values
        /// saved in the panel store. Any other code, such as "NEXT" from OnDelete, retrieves with
        /// the entity as it is. The code is kept in _XEventArgs so the model's Retrieves sees it.
        /// </summary>
        public override void OnRetrieve (string cDefined_Code)
        {
            // 開啓別的功能需要指定
            _XEventArgs.UDEF_CODE = cDefined_Code;

            UID02151AE obj = _UID02151AV.Entity;
            if (cDefined_Code == "LOOKUP")
            {
                // An empty column option falls back to searching on LOC_CODE.
                if (_UID02151AV.ZZWebOption != "")
                {
                    // A specific column name is passed through as chosen. The ZZLOOKUP_ANY_COLUMN
                    // marker is replaced below by an explicit column list.
                    if (_UID02151AV.ZZWebOption != "ZZLOOKUP_ANY_COLUMN")
                    {
                        _XEventArgs.Data["LOOKUP_DATA"] = _UID02151AV.ZZLookup;
                        _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = _UID02151AV.ZZWebOption;

                        _UID02151AV.ZZPanels["UID02151A", "lookup"] = _UID02151AV.ZZLookup;
                        _UID02151AV.ZZPanels["UID02151A", "column"] = _UID02151AV.ZZWebOption;
                    }
                    else
                    {
                        string ZZColumn = "";
                        
                        //  儲位查詢
                        ZZColumn = "";
                        // Each column is prefixed with ';', so the list becomes
                        // ";WHLOCTM.WH_CODE;WHLOCTM.LOC_CODE;WHLOCTM.WHLOC_NAME01" with a leading
                        // separator.
                        ZZColumn += ";" + "WHLOCTM.WH_CODE";
                        ZZColumn += ";" + "WHLOCTM.LOC_CODE";
                        ZZColumn += ";" + "WHLOCTM.WHLOC_NAME01";


                        _XEventArgs.Data["LOOKUP_DATA"] = _UID02151AV.ZZLookup;
                        _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = ZZColumn;

                        _UID02151AV.ZZPanels["UID02151A", "lookup"] = _UID02151AV.ZZLookup;
                        // The panel stores the marker rather than the built list, so ACTIVETAB
                        // restores ZZWebOption to the marker.
                        _UID02151AV.ZZPanels["UID02151A", "column"] = "ZZLOOKUP_ANY_COLUMN";
                    }
                }
                else
                {
                    _XEventArgs.Data["LOOKUP_DATA"] = _UID02151AV.ZZLookup;
                    _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = "LOC_CODE";

                    _UID02151AV.ZZPanels["UID02151A", "lookup"] = _UID02151AV.ZZLookup;
                    // The stored column is "LOC_CODE", the column sent to the retrieve.
                    _UID02151AV.ZZPanels["UID02151A", "column"] = "LOC_CODE";
                }
            }
            else if (cDefined_Code == "PICKUP")
            {
                // ZZEventOpts is split into pairs on '|' and each pair into name and value on '=',
                // with base64 decoding on, the same layout PK_DATA builds. Its WH_CODE and
                // LOC_CODE entries become the search keys.
                Spliter objKeys = new Spliter(_UID02151AV.ZZEventOpts);
                objKeys.Separator = '|';
                objKeys.Separatorb = '=';
                objKeys.DecodeBase64 = true;

                objKeys.Split();

                obj.WH_CODE = objKeys["WH_CODE"];
                obj.LOC_CODE = objKeys["LOC_CODE"];
            }
            else if (cDefined_Code == "ACTIVETAB")
            {
                // Restores the lookup text, column, stage and view status saved under the
                // UID02151A panel. It then takes the keys from the panel's XWH_CODE and XLOC_CODE
                // entries.
                _UID02151AV.ZZLookup = _UID02151AV.ZZPanels["UID02151A", "lookup"];
                _UID02151AV.ZZWebOption = _UID02151AV.ZZPanels["UID02151A", "column"];

                _UID02151AV.ZZEventStage = _UID02151AV.ZZPanels["UID02151A", "stage"];

                oWebWxfPanel.VIEW_STATUS = _UID02151AV.ZZPanels.getVContexts("UID02151A", "view_status");


                obj.WH_CODE = _UID02151AV.ZZPanels["UID02151A", "XWH_CODE"];
                obj.LOC_CODE = _UID02151AV.ZZPanels["UID02151A", "XLOC_CODE"];
            }

            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE1 ");

            UID02151AE nobj = _UID02151AM.Retrieves(_XEventArgs, obj);

            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + nobj.DATA_STATUS_CODE );
            foreach (LogisticException oexception in nobj.Exceptions )
            {
                ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + oexception.Name + " - " + oexception.Logistic + " - " + oexception.Refx);
            }
            ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + nobj.Exceptions.Count);

            ZZTrace.Debug(ZFILE_NAME, nobj.WH_CODE );
            ZZTrace.Debug(ZFILE_NAME, nobj.LOC_CODE );

            // Both branches apply the same rule: the retrieved entity, event status and stage
            // replace the view's only when the status is "Verified". Otherwise the view keeps what
            // it had.
            if (cDefined_Code == "LOOKUP")
            {
                if (nobj.DATA_STATUS_CODE == "Verified")
                {
                    _UID02151AV.Entity = nobj;

                    _UID02151AV.ZZVIEW_STATUS_CODE = _UID02151AV.ZZEventStatus;
                    _UID02151AV.ZZVIEW_STAGEU_CODE = _UID02151AV.ZZEventStage;
                }
            }
            else
            {
                if (nobj.DATA_STATUS_CODE == "Verified")
                {
                    _UID02151AV.Entity = nobj;

                    _UID02151AV.ZZVIEW_STATUS_CODE = _UID02151AV.ZZEventStatus;
                    _UID02151AV.ZZVIEW_STAGEU_CODE = _UID02151AV.ZZEventStage;
                }
            }

            // Assigned on every path, replacing the view's previous list even when the retrieve
            // succeeded.
            _UID02151AV.Exceptions = nobj.Exceptions;
        }

        /// <summary>
        /// Asks the model for a defaulted entity. With no exceptions it commits, then shows the
        /// result with the event status and stage.
        /// </summary>
        public override void OnDefault()
        {
            UID02151AE nobj = _UID02151AM.Default(_UID02151AV.Entity);
            if (nobj.Exceptions.Count == 0)
            {
                Trans.Commit();

                _UID02151AV.Entity = nobj;

                _UID02151AV.ZZVIEW_STATUS_CODE = _UID02151AV.ZZEventStatus;
                _UID02151AV.ZZVIEW_STAGEU_CODE = _UID02151AV.ZZEventStage;
            }

            _UID02151AV.Exceptions = nobj.Exceptions;
        }

        /// <summary>
        /// Update and AddNew share one pattern: call the model, trace the status and exceptions,
        /// and commit and adopt the result only when the list is empty. With exceptions, nothing is
        /// committed here.
        /// </summary>
        public override void OnUpdate()
        {
            // Commit Logic ...

            UID02151AE nobj = _UID02151AM.Update(_UID02151AV.Entity);

            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + nobj.DATA_STATUS_CODE);
            foreach (LogisticException oexception in nobj.Exceptions)
            {
                ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + oexception.Name + " - " + oexception.Logistic + " - " + oexception.Refx);
            }
            ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + nobj.Exceptions.Count);

            if (nobj.Exceptions.Count == 0)
            {
                Trans.Commit();

                _UID02151AV.Entity = nobj;

                _UID02151AV.ZZVIEW_STATUS_CODE = _UID02151AV.ZZEventStatus;
                _UID02151AV.ZZVIEW_STAGEU_CODE = _UID02151AV.ZZEventStage;
            }

            _UID02151AV.Exceptions = nobj.Exceptions;
        }

        public override void OnAddNew()
        {
            // Commit Logic ...

            UID02151AE nobj = _UID02151AM.AddNew(_UID02151AV.Entity);

            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + nobj.DATA_STATUS_CODE);
            foreach (LogisticException oexception in nobj.Exceptions)
            {
                ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + oexception.Name + " - " + oexception.Logistic + " - " + oexception.Refx);
            }
            ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + nobj.Exceptions.Count);

            if (nobj.Exceptions.Count == 0)
            {
                Trans.Commit();

                _UID02151AV.Entity = nobj;

                _UID02151AV.ZZVIEW_STATUS_CODE = _UID02151AV.ZZEventStatus;
                _UID02151AV.ZZVIEW_STAGEU_CODE = _UID02151AV.ZZEventStage;
            }

            _UID02151AV.Exceptions = nobj.Exceptions;
        }

        public override void OnDelete()
        {
            // Commit Logic ...

            UID02151AE nobj = _UID02151AM.Delete(_UID02151AV.Entity);

            if (nobj.Exceptions.Count == 0)
            {
                Trans.Commit();

                // After a committed delete, this re-retrieves with code "NEXT", which matches none
                // of the OnRetrieve branches. The current entity therefore goes to Retrieves
                // unchanged and is replaced only by a "Verified" result. OnRetrieve sets the
                // view's exceptions, but the assignment below overwrites them with the delete's
                // empty list.
                OnRetrieve("NEXT");

                _UID02151AV.ZZVIEW_STATUS_CODE = _UID02151AV.ZZEventStatus;
                _UID02151AV.ZZVIEW_STAGEU_CODE = _UID02151AV.ZZEventStage;
            }

            _UID02151AV.Exceptions = nobj.Exceptions;
        }

        /// <summary>
        /// Passes the action code, defined code, current view status and a sender name to the
        /// model's UserDefine. Unlike default, add, update and delete, this path never commits.
        /// </summary>
        public override void OnUserDef(string cAction_Code, string cDefined_Code)
        {
            _XEventArgs.UDEF_CODE = cDefined_Code;
            _XEventArgs.Events    = cAction_Code;
            _XEventArgs.STATUS_CODE = _UID02151AV.ZZVIEW_STATUS_CODE;
            // ZFILE_NAME "UID02151AC" has ten characters, so its first nine give "UID02151A", the
            // name also used for panels and wrapped exceptions.
            _XEventArgs.Sender = ZFILE_NAME.Substring(0, 9);

            UID02151AE nobj = _UID02151AM.UserDefine(_XEventArgs, _UID02151AV.Entity);

            if (nobj.Exceptions.Count == 0)
            {
                _UID02151AV.Entity = nobj;

                _UID02151AV.ZZVIEW_STATUS_CODE = _UID02151AV.ZZEventStatus;
                _UID02151AV.ZZVIEW_STAGEU_CODE = _UID02151AV.ZZEventStage;


                ZZTrace.Debug(ZFILE_NAME, cAction_Code + "," + cDefined_Code);
            }

            _UID02151AV.Exceptions = nobj.Exceptions;
        }


        #region viewS

        /// <summary>
        ///  這個層次以上不要負責 this.DbName的函名
        /// </summary>
        public override void Process()
        {
            // The writable context is handed to the model before Initialize and base.Process, so
            // the model's work and the handlers' Trans.Commit act on the same context.
            try
            {
                // Create Object
                base.Trans = new StreamContext(base.DbName);
                base.Trans.Writeable = true;

                _UID02151AM.Trans = base.Trans;
                //  分類設定
                _UID02151AM.ZZLiveBlock = _UID02151AV.ZZLiveBlock;
                
                _UID02151AM.Initialize();

                base.Process();

                ZZTrace.Debug(ZFILE_NAME, "Process");
            }
            catch (LogisticException uiex)
            {
                // Show Dialog Error
                _UID02151AV.Exceptions.Add(uiex);
                // A LogisticException is added to the view as is. Any other exception is wrapped
                // below as a LogisticException named UID02151A carrying its type name and message.
                ZZTrace.Error(ZFILE_NAME, uiex);
                try
                {
                    // The rollback sits in its own try, so a failure there is only logged and the
                    // original error stays on the view.
                    base.Trans.RollBack();
                }
                catch (Exception e)
                { 
                    ZZTrace.Error(ZFILE_NAME, e );
                }

            }
            catch (Exception e)
            {
                _UID02151AV.Exceptions.Add(new LogisticException("UID02151A" , e.GetType().Name , e.Message ));
                ZZTrace.Error(ZFILE_NAME, e );
                try
                {
                    base.Trans.RollBack();
                }
                catch (Exception ex)
                { 
                    ZZTrace.Error(ZFILE_NAME, ex );
                }
            }
            finally
            {
                // Runs on every path, after a commit made in a handler or a rollback above.
                base.Trans.Close();
                ZZTrace.Debug(ZFILE_NAME,"Finally");
            }
        }

        /// <summary>
        ///  初始化參數區 為了省事這都放在一起
        /// </summary>
        /// <param name="objHttpContext"></param>
        public override void OnInit(HttpContext objHttpContext)
        {
            // 取得資料庫名稱
            _UID02151AV.OnInit(objHttpContext);
            // Copied only after the view's OnInit has run. The logon id then goes to the model,
            // and setValue runs last.
            base.DbName = _UID02151AV.DbName;
            base.ZZEventArgs = _UID02151AV.ZZEventArgs;
            base.ZZVIEW_STATUS_CODE = _UID02151AV.ZZVIEW_STATUS_CODE;

            // 取 USERID額外值另外設定參數
            _UID02151AM.ZZLOGON_ID = _UID02151AV.ZZLOGON_ID;

            // 自動產生與值設定
            _UID02151AV.setValue();
        }

        /// <summary>
        /// 將 Contenxt.Request的值轉為 W2UI的訊息輸出
        /// </summary>
        /// <param name="objTextWriter"></param>
        public override void Render(HtmlTextWriter objTextWriter)
        {
            _UID02151AV.getValue();

            _UID02151AV.Render(objTextWriter);
        }
        #endregion
    }
}
