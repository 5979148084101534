/*
 * Business logic for WHLOCTM rows keyed by the pair WH_CODE and LOC_CODE. It checks input codes,
 * fills defaults, lists and pages through rows, and adds, updates and deletes them, filling the
 * WH_NAME01 and LOC_NAME01 display names from the WHCDTBM and LOCATBM tables. Initialize must run
 * first, once ZZLiveBlock, Trans and ZZLOGON_ID are set, because it copies them into the helper
 * objects the other methods use. Each public operation checks a document right through
 * _DocsPermission, then narrows its query through _DataPermission after pointing TABLE_NAME at the
 * table being read. Errors are added to the entity's Exceptions list instead of being thrown, and
 * AddNew and Update stop if Verify added any.
 */
using System;
using System.Collections.Generic;

using Dot.StreamObject;
using Ixlelin.Entity;
using Ixlelin.Framework.Util;
using Ixlelin.Framework;
using Ixlelin.Framework.Business;

namespace Ixlelin.UserPanel
{
    /// <summary>
    /// Every entry point takes a UID02151AE and returns that same instance after changing it in
    /// place. Callers read results and errors from its fields and its Exceptions list.
    /// </summary>
    public class UID02151AM : BLogic
    {
        /// <summary>
        /// Source tag passed to every ZZTrace.Debug call in this class.
        /// </summary>
        private const string ZFILE_NAME = "UID02151AM";
        private const string IXLELIN_EDITION = "MIN";
        /// <summary>
        /// Scratch state shared by all lookups. Each method assigns these fields again before it
        /// reads them, so their values carry no meaning between calls.
        /// </summary>
        private CriteriaRetrieve      objRetrieveEntity;
        private List<EntityObject>	  objEntityContainer;
        private Condition			  objCondition;

        /// <summary>
        /// Supplies per-field default values for Default. It is bound to the UID02151A code in the
        /// constructor and to the transaction in Initialize.
        /// </summary>
        ZZDefault objDefault = new ZZDefault();
        /// <summary>
        /// Adds row-level access rules to query conditions. Its TABLE_NAME must be set to the table
        /// being queried before each AccessCondition, UpdateCondition, DeleteCondition or
        /// DataAccessRight call.
        /// </summary>
        private ZZDataPermission _DataPermission = new ZZDataPermission();
        /// <summary>
        /// Answers whether the logged-on user holds ACCESS, ADDNEW, UPDATE or DELETE on document
        /// UID02151A.
        /// </summary>
        private ZZDocsPermission _DocsPermission = new ZZDocsPermission();
        private ZZSetting	 _Setting	  = new ZZSetting();
        private XConvert _Convert = new XConvert();
		#region _Init.
		/// <summary>
		/// Only binds the defaults helper to its code. Everything that needs the transaction or
		/// logon waits for Initialize.
		/// </summary>
		public UID02151AM()
		{
            objDefault.UID_CODE = "UID02151A";
        }

        /// <summary>
        /// Must be called after the base class has ZZLiveBlock, Trans and ZZLOGON_ID set and before
        /// any other method, since the helpers copy these values here and do not see later changes.
        /// </summary>
        public void Initialize()
        {
            objDefault.ZZLiveBlock = this.ZZLiveBlock;
            objDefault.Trans = this.Trans;
            objDefault.ZZLOGON_ID = this.ZZLOGON_ID;

            _Convert.ZZLiveBlock = this.ZZLiveBlock;
            _Convert.Trans = this.Trans;

            _DataPermission.ZZLiveBlock = this.ZZLiveBlock;
            _DataPermission.Trans = this.Trans;
            _DataPermission.TABLE_NAME = "WHLOCTM";
            _DataPermission.ZZLOGON_ID = this.ZZLOGON_ID;
            // Loads the data access rights for WHLOCTM at start-up. AddNew calls this again to
            // read the security codes it stamps on new rows.
            _DataPermission.DataAccessRight();

            _DocsPermission.ZZLiveBlock = this.ZZLiveBlock;
            _DocsPermission.Trans = this.Trans;

            _Setting.ZZLOGON_ID = this.ZZLOGON_ID;
            _Setting.Trans = this.Trans;
        }
        #endregion

        #region _Verify.
        /// <summary>
        /// Normalises and checks the two key codes, collecting every problem instead of stopping at
        /// the first one. A code that is empty after trimming gets DataMiss and is not looked up. A
        /// code with no visible row in its table, or whose row is not Verified, gets DataNotFd. A
        /// code that is found is replaced by the value stored in the table.
        /// </summary>
        public UID02151AE Verify(UID02151AE _Entity)
        {
            // Trim is called directly, so both codes must be non-null on entry. Trimming first
            // means a code of only spaces counts as empty below.
            _Entity.WH_CODE  =_Entity.WH_CODE.Trim();
            _Entity.LOC_CODE  =_Entity.LOC_CODE.Trim();

            if ( Util.IsNullOrEmpty(_Entity.WH_CODE ) )
            {
                _Entity.Exceptions.Add(new LogisticException("WH_CODE" , "DataMiss" , "" ));
            }

            if ( Util.IsNullOrEmpty(_Entity.LOC_CODE ) )
            {
                _Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataMiss" , "" ));
            }

            //倉庫基本資料檔
            if ( !Util.IsNullOrEmpty(_Entity.WH_CODE ) )
            {
                // Top 1 is enough, because only the existence of the row and its stored WH_CODE
                // are used.
                objRetrieveEntity            = new CriteriaRetrieve(typeof(WHCDTBMEntity));
                objRetrieveEntity.Top          = 1;

                objCondition                 = objRetrieveEntity.NewCondition();
                objCondition.Equals("WH_CODE" , _Entity.WH_CODE );
                _DataPermission.TABLE_NAME      = "WHCDTBM";
                // Adds the user's data permission rules for WHCDTBM, so a row the user may not see
                // is reported as DataNotFd.
                _DataPermission.AccessCondition(objCondition );

                objEntityContainer = Trans.RetrieveEntitys( objRetrieveEntity );
                if ( objEntityContainer.Count == 0 )
                {
                    _Entity.Exceptions.Add(new LogisticException("WH_CODE" , "DataNotFd" , _Entity.WH_CODE ));
                }else
                {
                    WHCDTBMEntity objEntity = (WHCDTBMEntity) objEntityContainer[0];
                    // RetrieveEntitys can return an entity that is not Verified, and that case is
                    // rejected the same way as no row at all.
                    if ( objEntity.Verified )
                    {	_Entity.WH_CODE  = objEntity.WH_CODE ;}
                    else
                    {
                        _Entity.Exceptions.Add(new LogisticException("WH_CODE" , "DataNotFd" , _Entity.WH_CODE ));
                    }
                }
            }

            //儲位基本資料檔
            if ( !Util.IsNullOrEmpty(_Entity.LOC_CODE ) )
            {
                // LOC_CODE is matched on its own here, without WH_CODE, so any LOCATBM row with
                // that code passes no matter which warehouse code was given.
                objRetrieveEntity            = new CriteriaRetrieve(typeof(LOCATBMEntity));
                objRetrieveEntity.Top          = 1;

                objCondition                 = objRetrieveEntity.NewCondition();
                objCondition.Equals("LOC_CODE" , _Entity.LOC_CODE );
                // Verify leaves TABLE_NAME set to LOCATBM when LOC_CODE is non-empty. Callers that
                // use _DataPermission afterwards must set it again.
                _DataPermission.TABLE_NAME      = "LOCATBM";
                _DataPermission.AccessCondition(objCondition );

                objEntityContainer = Trans.RetrieveEntitys( objRetrieveEntity );
                if ( objEntityContainer.Count == 0 )
                {
                    _Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataNotFd" , _Entity.LOC_CODE ));
                }else
                {
                    LOCATBMEntity objEntity = (LOCATBMEntity) objEntityContainer[0];
                    if ( objEntity.Verified )
                    {	_Entity.LOC_CODE  = objEntity.LOC_CODE ;}
                    else
                    {
                        _Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataNotFd" , _Entity.LOC_CODE ));
                    }
                }
            }
		    return _Entity;
        }
        /// <summary>
        /// Runs the single-entity Verify on each entry in input order. The result holds the same
        /// instances, now changed, so errors appear on the caller's objects too.
        /// </summary>
        public List<UID02151AE> Verify(List<UID02151AE> _Entitys)
        {
            List<UID02151AE>  _results = new List<UID02151AE>();
            foreach (UID02151AE _Entity in _Entitys ) {_results.Add(Verify(_Entity));}

            return _results;
        }
        #endregion

        #region _Default.
        /// <summary>
        /// Asks objDefault for a value for each of five fields, passing the current value along. It
        /// then overwrites WH_NAME01 and LOC_NAME01 with the names stored for the codes, when a
        /// Verified row is found. Codes that match nothing are left as they are, and no exception
        /// is ever added.
        /// </summary>
        public UID02151AE Default(UID02151AE _Entity)
        {
            _Entity.WH_CODE  = objDefault.getDefault("WH_CODE" , _Entity.WH_CODE );
            _Entity.WH_NAME01  = objDefault.getDefault("WH_NAME01" , _Entity.WH_NAME01 );
            _Entity.LOC_CODE  = objDefault.getDefault("LOC_CODE" , _Entity.LOC_CODE );
            _Entity.LOC_NAME01  = objDefault.getDefault("LOC_NAME01" , _Entity.LOC_NAME01 );
            _Entity.WHLOC_NAME01  = objDefault.getDefault("WHLOC_NAME01" , _Entity.WHLOC_NAME01 );

            ZZTrace.Debug( ZFILE_NAME, "_Entity.WH_CODE=" + _Entity.WH_CODE );
            // Uses the code as it came back from getDefault, so a default WH_CODE still gets its
            // name filled in.
            if ( !Util.IsNullOrEmpty(_Entity.WH_CODE ) )
            {
                objRetrieveEntity            = new CriteriaRetrieve(typeof(WHCDTBMEntity));
                objRetrieveEntity.Top          = 1;

                objCondition                 = objRetrieveEntity.NewCondition();
                objCondition.Equals("WH_CODE" , _Entity.WH_CODE );
                _DataPermission.TABLE_NAME      = "WHCDTBM";
                _DataPermission.AccessCondition(objCondition );

                objEntityContainer = Trans.RetrieveEntitys( objRetrieveEntity );
                ZZTrace.Debug( ZFILE_NAME, "WHCDTBM" + objEntityContainer.Count);
                if ( objEntityContainer.Count > 0 )
                {
                    WHCDTBMEntity objEntity = (WHCDTBMEntity) objEntityContainer[0];
                    // When the row is not Verified, WH_NAME01 keeps whatever getDefault returned.
                    if ( objEntity.Verified )
                    {
                        _Entity.WH_CODE  = objEntity.WH_CODE ;
                        _Entity.WH_NAME01  = objEntity.WH_NAME01 ;
                    }else
                    {
                    }
                }else
                {
                }
            }

            ZZTrace.Debug( ZFILE_NAME, "_Entity.LOC_CODE=" + _Entity.LOC_CODE );
            if ( !Util.IsNullOrEmpty(_Entity.LOC_CODE ) )
            {
                objRetrieveEntity            = new CriteriaRetrieve(typeof(LOCATBMEntity));
                objRetrieveEntity.Top          = 1;

                objCondition                 = objRetrieveEntity.NewCondition();
                objCondition.Equals("LOC_CODE" , _Entity.LOC_CODE );
                _DataPermission.TABLE_NAME      = "LOCATBM";
                _DataPermission.AccessCondition(objCondition );

                objEntityContainer = Trans.RetrieveEntitys( objRetrieveEntity );
                ZZTrace.Debug( ZFILE_NAME, "LOCATBM" + objEntityContainer.Count);
                if ( objEntityContainer.Count > 0 )
                {
                    LOCATBMEntity objEntity = (LOCATBMEntity) objEntityContainer[0];
                    if ( objEntity.Verified )
                    {
                        _Entity.LOC_CODE  = objEntity.LOC_CODE ;
                        _Entity.LOC_NAME01  = objEntity.LOC_NAME01 ;
                    }else
                    {
                    }
                }else
                {
                }
            }

		    return _Entity;
        }
        /// <summary>
        /// Applies Default to each entity in order and returns a list of the same instances.
        /// </summary>
        public List<UID02151AE> Default(List<UID02151AE> _Entitys)
        {
	        List<UID02151AE>  _results = new List<UID02151AE>();
            foreach (UID02151AE _Entity in _Entitys ) {_results.Add(Default(_Entity));}

            return _results;
        }			
        #endregion

        #region _Selects.
        /// <summary>
        /// Runs the list query QID02151A and loads each row into a Wxf grid that is attached to the
        /// entity. Each grid row also carries a PK_DATA string built from its primary-key columns.
        /// Without ACCESS the entity is returned with NotAccessRight and no query runs.
        /// </summary>
        public UID02151AE Search(XEventArgs objEventArgs, UID02151AE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02151A" , this.ZZLOGON_ID , "ACCESS") ) {_Entity.Exceptions.Add(new LogisticException("UID02151A" , "NotAccessRight" , "" )); return _Entity;}

            ZZSQLStatement _QZZSQLStatement = new ZZSQLStatement();
            _QZZSQLStatement.Trans        = Trans;
            _QZZSQLStatement.UID_CODE     = "UID02151A";
            _QZZSQLStatement.ZZLiveBlock  = ZZLiveBlock;
            // The statement and the reader both use Top + 1, so one more row than requested is
            // read; for example Top 50 returns up to 51 rows.
            _QZZSQLStatement.Restrict     = objEventArgs.Top + 1;
            _QZZSQLStatement.Process("QID02151A" );
            ZZQLite _Statement            = _QZZSQLStatement.oZZQLite ;
            // Three optional filters come from the T1/V1, T2/V2 and T3/V3 pairs in the event data,
            // and all three are passed through every time.
            _Statement.AddXWhereClause("" , objEventArgs.Data["T1"] , objEventArgs.Data["V1"] );
		    _Statement.AddXWhereClause("" , objEventArgs.Data["T2"] , objEventArgs.Data["V2"] );
		    _Statement.AddXWhereClause("" , objEventArgs.Data["T3"] , objEventArgs.Data["V3"] );
		
            // Make must come after all where clauses are added, because SQLStatement is read from
            // the statement once it is built.
            _Statement.Make();

            QueryRows _QueryRows = new QueryRows(Trans);
            _QueryRows.CommandText        = _Statement.SQLStatement ;
            _QueryRows.Top                = objEventArgs.Top + 1;
            _QueryRows.Open();

            Wxf _Wxf = new Wxf();
            _Wxf.XDeclareStart();
            // Grid columns are declared in the order of AttributeMappings. The row loop below
            // relies on that same order to read query columns by position.
            foreach( AttributeMapping attributeMapping in _Statement.AttributeMappings )
            {
                _Wxf.XDeclare(attributeMapping);
            }
            _Wxf.XDeclareFinal();

            ZZCOLUMN _ZZCOLUMN = new ZZCOLUMN();
            _ZZCOLUMN.Trans               = Trans;


            string PK_DATA;
            // The iterator part runs after each row body. It stores that row's PK_DATA, commits
            // the row with Update and then advances, so AddNew and Update always come in pairs.
            for( ;!_QueryRows.EOF ; _Wxf.PK_DATA = PK_DATA, _Wxf.Update(), _QueryRows.MoveNext())
            {
                PK_DATA                       = "";
                _Wxf.AddNew();
                int k = 0;
                foreach( AttributeMapping attributeMapping in _Statement.AttributeMappings )
                {
                    // Column k of the query row is taken to match the k-th attribute mapping, so
                    // the SQL column order must stay in line with AttributeMappings.
                    Object value                                = _QueryRows[k];
                    _Wxf[attributeMapping.Name ]                = value;
                    
                    // Looks up the column metadata to learn whether this column is part of the
                    // primary key.
                    _ZZCOLUMN.getDefault(attributeMapping.TableName , attributeMapping.ColumnName );
                    if ( _ZZCOLUMN.PK_COLUMN_BIT )
                    {
                        // Key parts are joined with a pipe in column order. For example, key
                        // columns WH_CODE=A1 and LOC_CODE=B2 give Base64Encoder("WH_CODE=A1") +
                        // "|" + Base64Encoder("LOC_CODE=B2"). A null value adds nothing after the
                        // equals sign, because string concatenation treats null as empty.
                        if ( PK_DATA != "" ) {PK_DATA += "|";}
                        PK_DATA += ZZGeneral.Base64Encoder( attributeMapping.ColumnName + "=" + value );
                    }
                    k ++;
                }
            }
            // The grid is attached only after the reader is closed. On an empty result the entity
            // still gets a grid with columns but no rows.
            _QueryRows.Close();

            _Entity.Wxf                   = _Wxf;

            return _Entity;
        }
        /// <summary>
        /// Loads one WHLOCTM row into the entity, picked by the command in UDEF_CODE. The commands
        /// are FIRST, LAST, NEXT, PREV, CANCEL, LOOKUP or ACTIVETAB, and anything else finds a row
        /// by exact key. Only the first returned row is used, and it decides the code, name, audit
        /// and security fields. Empty results map to DataEOF, DataBOF or DataBlank for the paging
        /// commands. Without ACCESS the entity is returned with NotAccessRight.
        /// </summary>
        public UID02151AE Retrieves(XEventArgs objEventArgs, UID02151AE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02151A" , this.ZZLOGON_ID , "ACCESS") ) {_Entity.Exceptions.Add(new LogisticException("UID02151A" , "NotAccessRight" , "" )); return _Entity;}

            CriteriaRetrieve _RetrieveEntity	   = new CriteriaRetrieve(typeof(WHLOCTMEntity));
            _RetrieveEntity.Top      = objEventArgs.Top ;

            objCondition               = _RetrieveEntity.NewCondition();
            // The ZZOrderByAsc setting, which falls back to YES, sets the natural order of
            // LOC_CODE. Every command below either follows it or reverses it.
            bool ZZOrderByAsc = _Setting.getBoolean("ZZOrderByAsc" , "YES");
            string				Name;
            string				value;
            string[]			Names;
		    switch ( objEventArgs.UDEF_CODE )
		    {
                case "FIRST":
                    _RetrieveEntity.OrderBy("LOC_CODE" , ZZOrderByAsc );
                break;
                case "LAST":
                    // LAST sorts the other way, so the first row returned is the last one in the
                    // natural order.
                    _RetrieveEntity.OrderBy("LOC_CODE" , !ZZOrderByAsc );
                break;
                case "NEXT":
                    // Paging moves on LOC_CODE alone, so rows that share a LOC_CODE under
                    // different WH_CODE values are skipped over. A non-empty P_DATA takes the
                    // place of the current LOC_CODE as the starting point.
                    if (_Entity.P_DATA == "" ) 
                    {
                        // The comparison is strict, so the current row is left out. For example,
                        // in ascending order with current B01, the query is LOC_CODE > B01 sorted
                        // ascending and returns B02 first.
                        if ( ZZOrderByAsc ) {objCondition.GreaterThan("LOC_CODE" , _Entity.LOC_CODE );} 
                        else               objCondition.LessThan("LOC_CODE" , _Entity.LOC_CODE );       
                    } 
                    else           
                    {
                        if ( ZZOrderByAsc ) {objCondition.GreaterThan("LOC_CODE" , _Entity.P_DATA );} 
                        else               objCondition.LessThan("LOC_CODE" , _Entity.P_DATA );       
                    }
                    _RetrieveEntity.OrderBy("LOC_CODE" , ZZOrderByAsc );
                break;
                case "PREV":
                    // PREV looks on the opposite side and sorts against the natural order, so the
                    // first row returned is the nearest one before the current code. For example,
                    // in ascending order with current B05 it returns B04 before B03.
                    if ( ZZOrderByAsc ) {objCondition.LessThan("LOC_CODE" , _Entity.LOC_CODE );}
                    else               objCondition.GreaterThan("LOC_CODE" , _Entity.LOC_CODE );
                    _RetrieveEntity.OrderBy("LOC_CODE" , !ZZOrderByAsc );
                break;
                case "CANCEL":
                    _RetrieveEntity.OrderBy("LOC_CODE" , ZZOrderByAsc );
                break;
                case "LOOKUP":
		            ZZTrace.Debug( ZFILE_NAME, "...LOOKUP_COLUMN_NAME...[" + objEventArgs.Data["LOOKUP_COLUMN_NAME"] );
                    ZZTrace.Debug( ZFILE_NAME, "...LOOKUP_DATA...[" + objEventArgs.Data["LOOKUP_DATA"] );
                    Name                      = objEventArgs.Data["LOOKUP_COLUMN_NAME"];
                    value                     = objEventArgs.Data["LOOKUP_DATA"];
                    // The added separator makes Split return at least two entries, the last one
                    // empty. For example, "LOC_CODE" becomes ["LOC_CODE", ""] and "A;B" becomes
                    // ["A", "B", ""].
                    Name                   += ";";
                    Names                     = Name.Split(';');
                    for(int i = 0 ; i < Names.Length ; i ++)
                    {
				        Name                = Names[i];
                        // When the event data has more than one entry, each column name gets its
                        // own sub-condition made by NewCondition. Otherwise the expression goes
                        // onto the main condition. Every column is given the same LOOKUP_DATA
                        // value.
                        if ( objEventArgs.Data.Count > 1 )
                        {
                            Condition condition                = objCondition.NewCondition();
                            condition.Expression(Name , value);
                        }else
                        {
                            objCondition.Expression(Name , value);
                        }
                    }
                    _RetrieveEntity.OrderBy("LOC_CODE" , ZZOrderByAsc );
                break;
                case "ACTIVETAB":
                    // Only non-empty codes filter the query, so two empty codes retrieve the first
                    // row visible in LOC_CODE order.
                    if (_Entity.WH_CODE != "" ) {objCondition.Equals("WH_CODE" , _Entity.WH_CODE );}
                    if (_Entity.LOC_CODE != "" ) {objCondition.Equals("LOC_CODE" , _Entity.LOC_CODE );}
                    _RetrieveEntity.OrderBy("LOC_CODE" , ZZOrderByAsc );
                    break;
                default:
                    if (_Entity.WH_CODE != "" ) {objCondition.Equals("WH_CODE" , _Entity.WH_CODE );}
                    if (_Entity.LOC_CODE != "" ) {objCondition.Equals("LOC_CODE" , _Entity.LOC_CODE );}
                    _RetrieveEntity.OrderBy("LOC_CODE" , ZZOrderByAsc );
                    break;
            }
            // The data permission rules for WHLOCTM are added after the command-specific criteria,
            // so every command sees only the rows the user is allowed to access.
            _DataPermission.TABLE_NAME      = "WHLOCTM";
		    _DataPermission.AccessCondition(objCondition);

            List<WHLOCTMEntity>  _WHLOCTMEntitys = Trans.RetrieveEntitys<WHLOCTMEntity>( _RetrieveEntity );
            ZZTrace.Debug( ZFILE_NAME, "...123456...[" + _WHLOCTMEntitys.Count);
            // The empty-result branches are checked in order. NEXT, PREV, FIRST and LAST return
            // with an exception. LOOKUP and ACTIVETAB return the entity unchanged without any
            // status. Any other command also leaves it unchanged, except CANCEL, which marks it
            // Verified.
            if ( _WHLOCTMEntitys.Count == 0 && objEventArgs.UDEF_CODE == "NEXT" )
            {
                _Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataEOF" , "DataEOF" ));

                return _Entity;
            }else if( _WHLOCTMEntitys.Count == 0 && objEventArgs.UDEF_CODE == "PREV" )
            {
                _Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataBOF" , "DataBOF" ));

                return _Entity;
            }else if( _WHLOCTMEntitys.Count == 0 && ( objEventArgs.UDEF_CODE == "FIRST" || objEventArgs.UDEF_CODE == "LAST" ) )
            {
                _Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataBlank" , "DataBlank" ));

                return _Entity;
            }else if( _WHLOCTMEntitys.Count == 0 && objEventArgs.UDEF_CODE == "LOOKUP" )
            {
            }else if( _WHLOCTMEntitys.Count == 0 && objEventArgs.UDEF_CODE == "ACTIVETAB" )
            {
            }else if( _WHLOCTMEntitys.Count == 0 )
            {
                if ( objEventArgs.UDEF_CODE == "CANCEL" ) {_Entity.DATA_STATUS_CODE = "Verified";}
            }else
            {
                // Only the first row matters: with FIRST it is the lowest code in the natural
                // order, and with NEXT or PREV it is the neighbour of the current code.
                WHLOCTMEntity objEntity           = _WHLOCTMEntitys[0];
                ZZTrace.IXLELIN_DEBUG_LOG				  = true;
                _Entity.WH_CODE  	  = objEntity.WH_CODE ;
                _Entity.LOC_CODE  	  = objEntity.LOC_CODE ;
                _Entity.WHLOC_NAME01  	  = objEntity.WHLOC_NAME01 ;
                // Audit dates are turned into strings for display through _Convert.
                _Entity.UZADD_DATE          = _Convert.ToDateTimeString(objEntity.ZADD_DATE );
                _Entity.UZADD_USER          = objEntity.ZADD_USER ;
                _Entity.UZCHG_DATE          = _Convert.ToDateTimeString(objEntity.ZCHG_DATE );
                _Entity.UZCHG_USER          = objEntity.ZCHG_USER ;
                _Entity.USECURITY_CODE1     = objEntity.ZSECURITY_CODE1 ;
                _Entity.USECURITY_CODE2     = objEntity.ZSECURITY_CODE2 ;
                _Entity.USECURITY_CODE3     = objEntity.ZSECURITY_CODE3 ;
                _Entity.USECURITY_CODE4     = objEntity.ZSECURITY_CODE4 ;
                _Entity.USECURITY_CODE5     = objEntity.ZSECURITY_CODE5 ;
                _Entity.USECURITY_CODE6     = objEntity.ZSECURITY_CODE6 ;

                //倉庫基本資料檔
                ZZTrace.Debug( ZFILE_NAME, "_Entity.WH_CODE=" + _Entity.WH_CODE );
                if ( !Util.IsNullOrEmpty(_Entity.WH_CODE ) )
                {
                    objRetrieveEntity            = new CriteriaRetrieve(typeof(WHCDTBMEntity));
                    objRetrieveEntity.Top          = 1;

                    // The condition field is reused from here on, which is fine because the
                    // WHLOCTM query has already run.
                    objCondition                 = objRetrieveEntity.NewCondition();
                    objCondition.Equals("WH_CODE" , _Entity.WH_CODE );
                    _DataPermission.TABLE_NAME      = "WHCDTBM";
                    _DataPermission.AccessCondition(objCondition );

                    objEntityContainer = Trans.RetrieveEntitys( objRetrieveEntity );
                    ZZTrace.Debug( ZFILE_NAME, "WHCDTBM" + objEntityContainer.Count);
                    if ( objEntityContainer.Count > 0 )
                    {
                        WHCDTBMEntity objEntity1 = (WHCDTBMEntity) objEntityContainer[0];
                        if ( objEntity1.Verified )
                        {
                            _Entity.WH_CODE  = objEntity1.WH_CODE ;
                            _Entity.WH_NAME01  = objEntity1.WH_NAME01 ;
                        }else
                        {
                        }
                    }else
                    {
                    }
                }

                //儲位基本資料檔
                ZZTrace.Debug( ZFILE_NAME, "_Entity.LOC_CODE=" + _Entity.LOC_CODE );
                if ( !Util.IsNullOrEmpty(_Entity.LOC_CODE ) )
                {
                    objRetrieveEntity            = new CriteriaRetrieve(typeof(LOCATBMEntity));
                    objRetrieveEntity.Top          = 1;

                    objCondition                 = objRetrieveEntity.NewCondition();
                    objCondition.Equals("LOC_CODE" , _Entity.LOC_CODE );
                    _DataPermission.TABLE_NAME      = "LOCATBM";
                    _DataPermission.AccessCondition(objCondition );

                    objEntityContainer = Trans.RetrieveEntitys( objRetrieveEntity );
                    ZZTrace.Debug( ZFILE_NAME, "LOCATBM" + objEntityContainer.Count);
                    if ( objEntityContainer.Count > 0 )
                    {
                        LOCATBMEntity objEntity1 = (LOCATBMEntity) objEntityContainer[0];
                        if ( objEntity1.Verified )
                        {
                            _Entity.LOC_CODE  = objEntity1.LOC_CODE ;
                            _Entity.LOC_NAME01  = objEntity1.LOC_NAME01 ;
                        }else
                        {
                        }
                    }else
                    {
                    }
                }

                // Verified is set once a row was found, even when the name lookups above matched
                // nothing.
                _Entity.DATA_STATUS_CODE = "Verified";
            }
            return _Entity;
        }
        /// <summary>
        /// Inserts a new WHLOCTM row. The order is: ADDNEW right, Verify, a duplicate-key check,
        /// then audit and security stamping, then saving. It returns early with an exception if any
        /// step fails, and on success it fills the display names and marks the entity Verified.
        /// </summary>
        public UID02151AE AddNew(UID02151AE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02151A" , this.ZZLOGON_ID , "ADDNEW") ) {_Entity.Exceptions.Add(new LogisticException("UID02151A" , "NotAddnewRight" , "" )); return _Entity;}

            _Entity.ATVT_CODE              = "ADDNEW";
            // Any exception from Verify stops the insert, including DataNotFd for a code that is
            // missing from WHCDTBM or LOCATBM.
            _Entity = Verify(_Entity);
            if (_Entity.Exceptions.Count > 0 )             { return _Entity;}

            WHLOCTMEntity objEntity            = new WHLOCTMEntity();
            ZZHDKeyLib	 HDKeyLib		    = new ZZHDKeyLib();
            HDKeyLib.Trans                  = Trans;

            objEntity.WH_CODE  = _Entity.WH_CODE ;
            objEntity.LOC_CODE  = _Entity.LOC_CODE ;
            // The entity is filled in place by its key fields. If it comes back Verified, a row
            // with this WH_CODE and LOC_CODE pair already exists, and the insert stops with
            // DataExist.
            this.Trans.RetrieveEntity(objEntity);
            if (objEntity.Verified)              
            {
                _Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataExist" , _Entity.LOC_CODE ));
                return _Entity;
            }

            objEntity.ZADD_DATE            = System.DateTime.Now;
            objEntity.ZADD_USER            = this.ZZLOGON_ID ;
            // Verify last pointed TABLE_NAME at LOCATBM, so it must be set back to WHLOCTM before
            // DataAccessRight. Otherwise the security codes would come from the wrong table's
            // rights.
            _DataPermission.TABLE_NAME  = "WHLOCTM" ;
            _DataPermission.DataAccessRight();
            // The six security codes and the security right come from the adding user's access
            // rights on WHLOCTM. The new row therefore carries that user's data permission values.
            objEntity.ZSECURITY_CODE1			 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE1" );
            objEntity.ZSECURITY_CODE2			 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE2" );
            objEntity.ZSECURITY_CODE3			 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE3" );
            objEntity.ZSECURITY_CODE4			 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE4" );
            objEntity.ZSECURITY_CODE5			 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE5" );
            objEntity.ZSECURITY_CODE6			 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE6" );
            objEntity.ZSECURITY_RIGHT			 = _DataPermission.ACCESS_AUTH.getInteger("SECURITY_RIGHT" );

            // The audit and security values are copied to the entity before saving, so the caller
            // sees what was stamped on the row.
            _Entity.UZADD_DATE          = _Convert.ToDateTimeString(objEntity.ZADD_DATE );
            _Entity.UZADD_USER          = objEntity.ZADD_USER ;
            _Entity.UZCHG_DATE          = _Convert.ToDateTimeString(objEntity.ZCHG_DATE );
            _Entity.UZCHG_USER          = objEntity.ZCHG_USER ;
            _Entity.USECURITY_CODE1     = objEntity.ZSECURITY_CODE1 ;
            _Entity.USECURITY_CODE2     = objEntity.ZSECURITY_CODE2 ;
            _Entity.USECURITY_CODE3     = objEntity.ZSECURITY_CODE3 ;
            _Entity.USECURITY_CODE4     = objEntity.ZSECURITY_CODE4 ;
            _Entity.USECURITY_CODE5     = objEntity.ZSECURITY_CODE5 ;
            _Entity.USECURITY_CODE6     = objEntity.ZSECURITY_CODE6 ;


            objEntity.WH_CODE  = _Entity.WH_CODE ;
            objEntity.LOC_CODE  = _Entity.LOC_CODE ;
            objEntity.WHLOC_NAME01  = _Entity.WHLOC_NAME01 ;
            // SaveChanges writes the row. The name lookups that follow only fill in display fields
            // and do not change what was saved.
            this.Trans.SaveChanges(objEntity);

            //倉庫基本資料檔
            ZZTrace.Debug( ZFILE_NAME, "_Entity.WH_CODE=" + _Entity.WH_CODE );
            if ( !Util.IsNullOrEmpty(_Entity.WH_CODE ) )
            {
                objRetrieveEntity            = new CriteriaRetrieve(typeof(WHCDTBMEntity));
                objRetrieveEntity.Top          = 1;

                objCondition                 = objRetrieveEntity.NewCondition();
                objCondition.Equals("WH_CODE" , _Entity.WH_CODE );
                _DataPermission.TABLE_NAME      = "WHCDTBM";
                _DataPermission.AccessCondition(objCondition );

                objEntityContainer = Trans.RetrieveEntitys( objRetrieveEntity );
                ZZTrace.Debug( ZFILE_NAME, "WHCDTBM" + objEntityContainer.Count);
                if ( objEntityContainer.Count > 0 )
                {
                    WHCDTBMEntity objEntity1 = (WHCDTBMEntity) objEntityContainer[0];
                    if ( objEntity1.Verified )
                    {
                        _Entity.WH_CODE  = objEntity1.WH_CODE ;
                        _Entity.WH_NAME01  = objEntity1.WH_NAME01 ;
                    }else
                    {
                    }
                }else
                {
                }
            }

            //儲位基本資料檔
            ZZTrace.Debug( ZFILE_NAME, "_Entity.LOC_CODE=" + _Entity.LOC_CODE );
            if ( !Util.IsNullOrEmpty(_Entity.LOC_CODE ) )
            {
                objRetrieveEntity            = new CriteriaRetrieve(typeof(LOCATBMEntity));
                objRetrieveEntity.Top          = 1;

                objCondition                 = objRetrieveEntity.NewCondition();
                objCondition.Equals("LOC_CODE" , _Entity.LOC_CODE );
                _DataPermission.TABLE_NAME      = "LOCATBM";
                _DataPermission.AccessCondition(objCondition );

                objEntityContainer = Trans.RetrieveEntitys( objRetrieveEntity );
                ZZTrace.Debug( ZFILE_NAME, "LOCATBM" + objEntityContainer.Count);
                if ( objEntityContainer.Count > 0 )
                {
                    LOCATBMEntity objEntity1 = (LOCATBMEntity) objEntityContainer[0];
                    if ( objEntity1.Verified )
                    {
                        _Entity.LOC_CODE  = objEntity1.LOC_CODE ;
                        _Entity.LOC_NAME01  = objEntity1.LOC_NAME01 ;
                    }else
                    {
                    }
                }else
                {
                }
            }

            _Entity.DATA_STATUS_CODE = "Verified";

            return _Entity;
        }
        /// <summary>
        /// Changes WHLOC_NAME01 on an existing WHLOCTM row and stamps the change audit fields. The
        /// order is: UPDATE right, key checks, Verify, then fetching the row under the update
        /// permission rules. A missing or unverified row gives DataNotFd on LOC_CODE.
        /// </summary>
        public UID02151AE Update(UID02151AE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02151A" , this.ZZLOGON_ID , "UPDATE") ) {_Entity.Exceptions.Add(new LogisticException("UID02151A" , "NotUpdateRight" , "" )); return _Entity;}

            _Entity.ATVT_CODE              = "UPDATE";
            // These checks run before trimming, and Verify repeats them after trimming. A code of
            // "" therefore collects two DataMiss entries, while a code of spaces collects one.
            if ( _Entity.WH_CODE     == "" ){_Entity.Exceptions.Add(new LogisticException("WH_CODE" , "DataMiss" , "" )); }
            if ( _Entity.LOC_CODE     == "" ){_Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataMiss" , "" )); }
            _Entity = Verify(_Entity);
            if (_Entity.Exceptions.Count > 0 )             { return _Entity;}

            objRetrieveEntity		   = new CriteriaRetrieve(typeof(WHLOCTMEntity));
            objCondition               = objRetrieveEntity.NewCondition();
            objCondition.Equals("WH_CODE", _Entity.WH_CODE);
            objCondition.Equals("LOC_CODE", _Entity.LOC_CODE);
            _DataPermission.TABLE_NAME      = "WHLOCTM";
            // UpdateCondition rather than AccessCondition is used, so a row the user may read but
            // not change is not found and ends as DataNotFd.
            _DataPermission.UpdateCondition(objCondition);

            EntityObject objEntity = Trans.RetrieveEntity(objRetrieveEntity);
            if ( objEntity != null )
            {
                WHLOCTMEntity _WHLOCTMEntity   = (WHLOCTMEntity) objEntity;
                if ( _WHLOCTMEntity.Verified)
                {
                    _WHLOCTMEntity.ZCHG_DATE              = DateTime.Now;
                    _WHLOCTMEntity.ZCHG_USER              = this.ZZLOGON_ID ;

                    // The key fields are written back with the same values used to find the row,
                    // so in effect only the name and the change audit fields change.
                    _WHLOCTMEntity.WH_CODE  = _Entity.WH_CODE ;
                    _WHLOCTMEntity.LOC_CODE  = _Entity.LOC_CODE ;
                    _WHLOCTMEntity.WHLOC_NAME01  = _Entity.WHLOC_NAME01 ;
                    this.Trans.SaveChanges(_WHLOCTMEntity);

                    //倉庫基本資料檔
                    ZZTrace.Debug( ZFILE_NAME, "_Entity.WH_CODE=" + _Entity.WH_CODE );
                    if ( !Util.IsNullOrEmpty(_Entity.WH_CODE ) )
                    {
                        objRetrieveEntity            = new CriteriaRetrieve(typeof(WHCDTBMEntity));
                        objRetrieveEntity.Top          = 1;

                        objCondition                 = objRetrieveEntity.NewCondition();
                        objCondition.Equals("WH_CODE" , _Entity.WH_CODE );
                        _DataPermission.TABLE_NAME      = "WHCDTBM";
                        _DataPermission.AccessCondition(objCondition );

                        objEntityContainer = Trans.RetrieveEntitys( objRetrieveEntity );
                        ZZTrace.Debug( ZFILE_NAME, "WHCDTBM" + objEntityContainer.Count);
                        if ( objEntityContainer.Count > 0 )
                        {
                            WHCDTBMEntity objEntity1 = (WHCDTBMEntity) objEntityContainer[0];
                            if ( objEntity1.Verified )
                            {
                                _Entity.WH_CODE  = objEntity1.WH_CODE ;
                                _Entity.WH_NAME01  = objEntity1.WH_NAME01 ;
                            }else
                            {
                            }
                        }else
                        {
                        }
                    }
                    //儲位基本資料檔
                    ZZTrace.Debug( ZFILE_NAME, "_Entity.LOC_CODE=" + _Entity.LOC_CODE );
                    if ( !Util.IsNullOrEmpty(_Entity.LOC_CODE ) )
                    {
                        objRetrieveEntity            = new CriteriaRetrieve(typeof(LOCATBMEntity));
                        objRetrieveEntity.Top          = 1;

                        objCondition                 = objRetrieveEntity.NewCondition();
                        objCondition.Equals("LOC_CODE" , _Entity.LOC_CODE );
                        _DataPermission.TABLE_NAME      = "LOCATBM";
                        _DataPermission.AccessCondition(objCondition );

                        objEntityContainer = Trans.RetrieveEntitys( objRetrieveEntity );
                        ZZTrace.Debug( ZFILE_NAME, "LOCATBM" + objEntityContainer.Count);
                        if ( objEntityContainer.Count > 0 )
                        {
                            LOCATBMEntity objEntity1 = (LOCATBMEntity) objEntityContainer[0];
                            if ( objEntity1.Verified )
                            {
                                _Entity.LOC_CODE  = objEntity1.LOC_CODE ;
                                _Entity.LOC_NAME01  = objEntity1.LOC_NAME01 ;
                            }else
                            {
                            }
                        }else
                        {
                        }
                    }

                    // The audit fields are read from the saved entity, so UZCHG_DATE shows the
                    // timestamp set just above.
                    _Entity.UZADD_DATE          = _Convert.ToDateTimeString(_WHLOCTMEntity.ZADD_DATE );
                    _Entity.UZADD_USER          = _WHLOCTMEntity.ZADD_USER ;
                    _Entity.UZCHG_DATE          = _Convert.ToDateTimeString(_WHLOCTMEntity.ZCHG_DATE );
                    _Entity.UZCHG_USER          = _WHLOCTMEntity.ZCHG_USER ;
                    _Entity.USECURITY_CODE1     = _WHLOCTMEntity.ZSECURITY_CODE1 ;
                    _Entity.USECURITY_CODE2     = _WHLOCTMEntity.ZSECURITY_CODE2 ;
                    _Entity.USECURITY_CODE3     = _WHLOCTMEntity.ZSECURITY_CODE3 ;
                    _Entity.USECURITY_CODE4     = _WHLOCTMEntity.ZSECURITY_CODE4 ;
                    _Entity.USECURITY_CODE5     = _WHLOCTMEntity.ZSECURITY_CODE5 ;
                    _Entity.USECURITY_CODE6     = _WHLOCTMEntity.ZSECURITY_CODE6 ;

                    _Entity.DATA_STATUS_CODE = "Verified";

                }else
                {

                    _Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataNotFd" , "" ));
                }
            }else
            {
                _Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataNotFd" , "" ));
            }

            return _Entity;
        }
        /// <summary>
        /// Removes the WHLOCTM row with the given WH_CODE and LOC_CODE. Unlike Update, there is no
        /// trimming and no Verify, and it stops at the first missing code. The row is fetched under
        /// the delete permission rules and removed only if it is Verified.
        /// </summary>
        public UID02151AE Delete(UID02151AE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02151A" , this.ZZLOGON_ID , "DELETE") ) {_Entity.Exceptions.Add(new LogisticException("UID02151A" , "NotDeleteRight" , "" )); return _Entity;}

            _Entity.ATVT_CODE               = "DELETE";
            // Codes are compared as given, so a code of spaces is not treated as missing here and
            // is simply searched for as it stands.
            if ( _Entity.WH_CODE    == "" ){_Entity.Exceptions.Add(new LogisticException("WH_CODE" , "DataMiss" , "" )); return _Entity;}
	        if ( _Entity.LOC_CODE    == "" ){_Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataMiss" , "" )); return _Entity;}

	        objRetrieveEntity		   = new CriteriaRetrieve(typeof(WHLOCTMEntity));
            objCondition               = objRetrieveEntity.NewCondition();
            objCondition.Equals("WH_CODE", _Entity.WH_CODE);
            objCondition.Equals("LOC_CODE", _Entity.LOC_CODE);
            _DataPermission.TABLE_NAME      = "WHLOCTM";
            // DeleteCondition limits the lookup to rows the user may delete. A row outside those
            // rules is reported as DataNotFd instead of being removed.
            _DataPermission.DeleteCondition(objCondition);

			EntityObject objEntity = Trans.RetrieveEntity(objRetrieveEntity);
			if ( objEntity != null )
			{
                if ( objEntity.Verified)
                {
            		// The entity comes back without a status change after a delete. Success can be
            		// told only by the absence of exceptions.
            		Trans.DeleteEntity(objEntity);
            	}else
            	{
                    _Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataNotFd" , "" ));

                    return _Entity;
            	}
            }else
            {
                _Entity.Exceptions.Add(new LogisticException("LOC_CODE" , "DataNotFd" , "" ));
			  }

            return _Entity;
        }
        #endregion

        #region UserDefine.
        /// <summary>
        /// Returns the entity unchanged and does not read objEventArgs.
        /// </summary>
        public UID02151AE UserDefine(XEventArgs objEventArgs, UID02151AE _Entity)
        {

            return _Entity;
        }		
        #endregion

    }
}
