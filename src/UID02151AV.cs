/*
 * Builds and renders a browse page with a lookup search over records keyed by WH_CODE and
 * LOC_CODE, using the framework's Window, XForm and grid panel. OnInit must run first, because it
 * reads the request status bag, creates the shared StreamContext (Trans) and sets up the panels,
 * the lookup options, the form fields, the custom fields, the authorization captions and the paged
 * grid, then registers each with oWindow. setValue copies form control text (or request link
 * values on a first load) into the entity, and getValue pushes entity values back into panels and
 * controls. Render then builds toolbars, writes the view status back into the status bag, turns
 * the lookup text into a grid filter, processes the grid and renders the window.
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using Dot.StreamObject;

using Ixlelin.Framework;
using Ixlelin.Framework.UI;
using Ixlelin.Framework.Util;
using Ixlelin.Framework.Business;

namespace Ixlelin.UserPanel 
{
	#region UID02151AV
 
/// <summary>
/// Designer Code UID02151A
///		xf-action  Browse/Viewer<br/>
///		x-permission  DEBUG ZZSYSTEM<br/>
///		x-form-title  建立儲位<br/>
///		xUget-Code  UID02151A<br/>
///		xUsql-Code  QID02151A<br/>
///		x-auth-object  xuid_code,ustage_code,uxuser_default,uxuser_customer,xunit_code<br/>
///		x-user-key  xuser_default,xuser_key<br/>
///		x-group-key  xuser_group<br/>
///		x-org-key<br/>
///		x-upload-key<br/>
///		x-update  whloctm<br/>
///		x-user-setting  UID025100_S_C<br/>
///		x-lookup  OK<br/>
///		x-fields  whloctm.wh_code,whloctm.loc_code,whloctm.whloc_name01<br/>
///		x-where ZZLOOKUP_ANY_COLUMN<br/>
///		<br/>
///	</summary>
public class UID02151AV 
{
	#region MyRegion
 
 	/// <summary>
 	/// Source tag passed to ZZTrace.Debug and ZZTrace.Error so trace lines from this page can be
 	/// told apart.
 	/// </summary>
 	const string ZFILE_NAME="UID02151AV";
	/// <summary>
	/// Handed to _WebCellsPanel.ZZMUKI_EDITION in OnInit.
	/// </summary>
	const string IXLELIN_EDITION="MIN";
    #endregion


	// 主要 WinForm 介面定義
	XForm		oXForm;

	#region UID02151AV VARIABLES
 
	private string _ATVT_CODE = ""; 
	/// <summary>
	/// Placeholder only: OnInit replaces it with the panels built by dbTab, so anything written to
	/// this first instance before OnInit is lost.
	/// </summary>
	private WebPanels objWebPanels = new WebPanels();
	/// <summary>
	/// Key for captions, permissions, panels, toolbars and the grid; OnInit sets it again to the
	/// same value.
	/// </summary>
	private string UID_CODE = "UID02151A";
    /// <summary>
    /// Filled from ZZGeneral.DbName() in OnInit and copied to every helper that opens data.
    /// </summary>
    private string _DbName = "";
    /// <summary>
    /// Exposed through DATA_STATUS_CODE; the toolbars in Render read the entity's DATA_STATUS_CODE,
    /// not this field.
    /// </summary>
    private string _DATA_STATUS_CODE = "NONE";

	XEventArgs objXEventArgs = new XEventArgs();
	/// <summary>
	/// Shared data context, created in OnInit from DbName and handed to converters, permissions,
	/// tab, settings, lookup, window, toolbars and grid; it stays null until OnInit runs.
	/// </summary>
	StreamContext Trans ;
	ZZDocsPermission _DocsPermission = new ZZDocsPermission();

	// Status Data Object Bag 
	XStatus _STATUS_DATA=new XStatus();
	/// <summary>
	/// Taken from the status bag, with the live block's LOGON_LANG as a fallback when the bag value
	/// is empty.
	/// </summary>
	string _LOGON_LANG = "";
	/// <summary>
	/// Key into the XLiveManagement store, used to read LOGON_ID and LOGON_LANG for the current
	/// session.
	/// </summary>
	private string _ZZLiveBlock = "";
	private string _ZZEventOpts = "";

	
	/// <summary>
	/// View status and stage are read from the status bag in OnInit and written back to it in
	/// Render, so they carry over between requests.
	/// </summary>
	string _ZZVIEW_STATUS_CODE = "";
	string _ZZVIEW_STAGEU_CODE = "";
	string _ZZEventStatus = "";
	string _ZZEventStage = "";
	string _ZZEventArgs = "";
	string _ZZLOGON_ID = "";	

	/// <summary>
	/// Receives the live block and Trans in OnInit before setValue or getValue use it.
	/// </summary>
	XConvert _Convert = new XConvert();
	/// <summary>
	/// Replaced by a fresh instance in OnInit that gets DbName before LoadCaption.
	/// </summary>
	ZZCaptions _Captions=new ZZCaptions();
 
    #endregion
 
    #region UsqlEntity 
 
	/// <summary>
	/// Entity shared by setValue, getValue and Render, where its PK_DATA and DATA_STATUS_CODE drive
	/// the grid pointer and the toolbars.
	/// </summary>
	UID02151AE _UID02151AEntity = new UID02151AE();
    #endregion
 
	// Look UP Objects
	WebLookup _WebLookup=new WebLookup();		// Look Up 
	/// <summary>
	/// _WebOption holds the chosen search column(s) and _WebLookup holds the search text; Render
	/// adds a grid filter only when both are non-empty.
	/// </summary>
	WebOption _WebOption=new WebOption();		// Look Up WebOption
 
    #region Window objects 
 
	/// <summary>
	/// Container that collects panels, lookup, form, grid and toolbar, and renders them all at the
	/// end of Render.
	/// </summary>
	Window	oWindow		  = new Window();
    #endregion
 
 
    #region WWW objects
 
	WebBTNS	objWebBTNS	  = new WebBTNS();
	/// <summary>
	/// Paged grid ("Wxf") over QID02151A; it takes the lookup filter and the current record pointer
	/// in Render.
	/// </summary>
	WebCellsPanel _WebCellsPanel = new WebCellsPanel();
    #endregion
 
 
    #region usqlObject
 
	/// <summary>
	/// Code field with a companion browser; Render's any-column filter also searches this column.
	/// </summary>
	WebTextBox objWHLOCTM_WH_CODE = new WebTextBox(); 
	WebBrowser objWHLOCTM_WH_CODEBrw = new WebBrowser();
	WebTextBox objVARIABLE_WH_NAME01 = new WebTextBox(); 
	WebTextBox objWHLOCTM_LOC_CODE = new WebTextBox(); 
	WebBrowser objWHLOCTM_LOC_CODEBrw = new WebBrowser();
	WebTextBox objVARIABLE_LOC_NAME01 = new WebTextBox(); 
	WebTextBox objWHLOCTM_WHLOC_NAME01 = new WebTextBox(); 
    #endregion
 
    #region 權限欄位
 
	/// <summary>
	/// Security and audit captions; OnInit names and registers them only when the user has
	/// SECURITY_CODE access, but getValue fills their text either way.
	/// </summary>
	WebCaption 	objWHLOCTM_USECURITY_CODE1 = new WebCaption();
	WebCaption 	objWHLOCTM_USECURITY_CODE2 = new WebCaption();
	WebCaption 	objWHLOCTM_USECURITY_CODE3 = new WebCaption();
	WebCaption 	objWHLOCTM_USECURITY_CODE4 = new WebCaption();
	WebCaption 	objWHLOCTM_USECURITY_CODE5 = new WebCaption();
	WebCaption 	objWHLOCTM_USECURITY_CODE6 = new WebCaption();
	WebCaption 	objWHLOCTM_UZADD_DATE = new WebCaption();
	WebCaption 	objWHLOCTM_UZADD_USER = new WebCaption();
	WebCaption 	objWHLOCTM_UZCHG_DATE = new WebCaption();
	WebCaption 	objWHLOCTM_UZCHG_USER = new WebCaption();
	WebCaption 	objWHLOCTM_USECURITY_RIGHT = new WebCaption();
	WebCaption 	objWHLOCTM_USTAGE_CODE = new WebCaption();
	/// <summary>
	/// Hidden field whose Index places it just after the WH_CODE field in the form order.
	/// </summary>
	WebHideBox objDATA_VFS_UXDIR_CODE = new WebHideBox();
	WebCaption 	objWHLOCTM_XUID_CODE = new WebCaption();
    #endregion
 

	/// <summary>
	/// Collects the custom-field controls created from the CDF rows in OnInit.
	/// </summary>
	List<AComponent>   _ZZCDFElect = new List<AComponent>();
	/// <summary>
	/// Handed to oWindow just before it renders.
	/// </summary>
	public List<LogisticException> Exceptions = new List<LogisticException>();


	/// <summary>
	/// Gets UID02151AE Entity of Ixlelin.UserPanel.UID02151AV.
	/// </summary>
	public UID02151AE Entity 
	{ 
		get { return _UID02151AEntity; } 
		set { _UID02151AEntity = value; } 
	}

	public string ZZLookup 
	{ 
		// Search text that Render turns into a grid filter.
		get { return _WebLookup.Text ; } 
		set { _WebLookup.Text = value ; } 
	}

	public string ZZWebOption 
	{ 
		// Selected search column, or a ";"-separated list, or ZZLOOKUP_ANY_COLUMN; Render picks
		// the filter form from this value.
		get { return _WebOption.Text ; } 
		set { _WebOption.Text = value ; } 
	}

	public WebPanels ZZPanels 
	{
		// OnInit overwrites this with the panels created by dbTab.
		get { return objWebPanels ; } 
		set { objWebPanels = value ; } 
	}

	public string DbName
	{
		get { return _DbName ; } 
		set { _DbName = value ; } 
	}

	public string ZZLiveBlock 
	{
		get {return _ZZLiveBlock;} 
		set {_ZZLiveBlock = value;} 
	}

	public string ZZLOGON_ID 
	{
		get {return _ZZLOGON_ID;} 
		set {_ZZLOGON_ID = value;} 
	}
		
	public string ZZEventOpts 
	{
		get {return _ZZEventOpts;} 
		set {_ZZEventOpts = value;} 
	}

	public string ZZVIEW_STATUS_CODE 
	{
		get {return _ZZVIEW_STATUS_CODE;} 
		set {_ZZVIEW_STATUS_CODE = value;} 
	}

	public string ZZVIEW_STAGEU_CODE 
	{
		get {return _ZZVIEW_STAGEU_CODE;} 
		set {_ZZVIEW_STAGEU_CODE = value;} 
	}
		
	public string ZZEventStatus 
	{
		get {return _ZZEventStatus;} 
		set {_ZZEventStatus = value;} 
	}

	public string ZZEventStage 
	{
		get {return _ZZEventStage;} 
		set {_ZZEventStage = value;} 
	}

	public string ZZEventArgs 
	{
		get {return _ZZEventArgs;} 
		set {_ZZEventArgs = value;} 
	}
	
	public string LOGON_LANG
	{
		get {return _LOGON_LANG;} 
		set {_LOGON_LANG = value;} 
	}

	public string ATVT_CODE
	{
		get {return _ATVT_CODE;} 
		set {_ATVT_CODE = value;} 
	}

	public string DATA_STATUS_CODE 
	{
		get {return _DATA_STATUS_CODE;} 
		set {_DATA_STATUS_CODE = value;} 
	}

	#region Window DataBinding() and getValue() and setValue() 
 
	/// <summary>
	/// AAA Window DataBinding() and getValue() and setValue()<br/>
	/// 	tab=main<br/>
	/// 	XForm Controls to Entity From<br/>
	/// </summary>
	public void setValue()
	{
		// WH_CODE normally comes from the textbox, but on a first load (status bag IsPostBack is
		// "") a non-empty request value lnk_WHLOCTM_WH_CODE overrides it; e.g.
		// lnk_WHLOCTM_WH_CODE=A1 gives WH_CODE A1 whatever the textbox holds.
		_UID02151AEntity.WH_CODE = _Convert.ToString(objWHLOCTM_WH_CODE.Text);
		if( _STATUS_DATA["IsPostBack"]=="" )
			if ( ZZGeneral.XRequest("lnk_WHLOCTM_WH_CODE") != "" )
				_UID02151AEntity.WH_CODE = ZZGeneral.XRequest("lnk_WHLOCTM_WH_CODE");

		// The name fields have no link override; their text is copied as entered.
		_UID02151AEntity.WH_NAME01 = _Convert.ToString(objVARIABLE_WH_NAME01.Text);
		// Same first-load rule as WH_CODE, driven by lnk_WHLOCTM_LOC_CODE.
		_UID02151AEntity.LOC_CODE = _Convert.ToString(objWHLOCTM_LOC_CODE.Text);
		if( _STATUS_DATA["IsPostBack"]=="" )
			if ( ZZGeneral.XRequest("lnk_WHLOCTM_LOC_CODE") != "" )
				_UID02151AEntity.LOC_CODE = ZZGeneral.XRequest("lnk_WHLOCTM_LOC_CODE");

		_UID02151AEntity.LOC_NAME01 = _Convert.ToString(objVARIABLE_LOC_NAME01.Text);
		_UID02151AEntity.WHLOC_NAME01 = _Convert.ToString(objWHLOCTM_WHLOC_NAME01.Text);
	}
 
	/// <summary>
	/// BBB Window DataBinding() and getValue() and setValue()<br/>
	/// 	tab=main<br/>
	/// 	Entity to Web Panels <br/>
	/// </summary>
	public void getValue() 
	{
		// The key codes go into the UID02151A panel as XWH_CODE and XLOC_CODE before the controls
		// are filled, so the panel state and the form show the same record.
		objWebPanels["UID02151A","XWH_CODE"] = _Convert.ToString(_UID02151AEntity.WH_CODE);
		objWebPanels["UID02151A","XLOC_CODE"] = _Convert.ToString(_UID02151AEntity.LOC_CODE);

		// Get Data for XForm Controls data
		objWHLOCTM_WH_CODE.Text = _Convert.ToString(_UID02151AEntity.WH_CODE);
		objVARIABLE_WH_NAME01.Text = _Convert.ToString(_UID02151AEntity.WH_NAME01);
		objWHLOCTM_LOC_CODE.Text = _Convert.ToString(_UID02151AEntity.LOC_CODE);
		objVARIABLE_LOC_NAME01.Text = _Convert.ToString(_UID02151AEntity.LOC_NAME01);
		objWHLOCTM_WHLOC_NAME01.Text = _Convert.ToString(_UID02151AEntity.WHLOC_NAME01);

		// Security and audit captions are copied straight from the entity, without the
		// _Convert.ToString step the editable fields use.
		objWHLOCTM_USECURITY_CODE1.Text = _UID02151AEntity.USECURITY_CODE1 ;
		objWHLOCTM_USECURITY_CODE2.Text = _UID02151AEntity.USECURITY_CODE2 ;
		objWHLOCTM_USECURITY_CODE3.Text = _UID02151AEntity.USECURITY_CODE3 ;
		objWHLOCTM_USECURITY_CODE4.Text = _UID02151AEntity.USECURITY_CODE4 ;
		objWHLOCTM_USECURITY_CODE5.Text = _UID02151AEntity.USECURITY_CODE5 ;
		objWHLOCTM_USECURITY_CODE6.Text = _UID02151AEntity.USECURITY_CODE6 ;
		objWHLOCTM_USECURITY_RIGHT.Text = _UID02151AEntity.USECURITY_RIGHT.ToString() ;
		objWHLOCTM_UZADD_DATE.Text = _UID02151AEntity.UZADD_DATE ;
		objWHLOCTM_UZADD_USER.Text = _UID02151AEntity.UZADD_USER ;
		objWHLOCTM_UZCHG_DATE.Text = _UID02151AEntity.UZCHG_DATE ;
		objWHLOCTM_UZCHG_USER.Text = _UID02151AEntity.UZCHG_USER ;
	}
 

	#endregion

	/// <summary>
	/// Setup order matters: the status bag, DbName and Trans come first, then captions, panels,
	/// lookup, form fields, custom fields, auth captions and depends, and finally the grid and
	/// window init.
	/// </summary>
	public void OnInit(HttpContext objHttpContext)
	{
		#region Admin Basic Parameter Setting
 
		UID_CODE = "UID02151A";
        //**** UAP US DEBUG
        DbName = ZZGeneral.DbName();

		// The status bag must be initialised from the context before any of its keys are read
		// below.
		_STATUS_DATA.OnInit(objHttpContext);
	
		// Writes this page's form and query codes into the bag so later steps and the rendered
		// window can see them.
		_STATUS_DATA["ZZXUID_CODE"]=UID_CODE;
		_STATUS_DATA["ZZUSQL_CODE"]="QID02151A";	

		// 用於 FormModule DataSource Process
		ZZEventOpts			= _STATUS_DATA["ZZEventOpts"];
		ZZLiveBlock			= _STATUS_DATA["ZZLiveBlock"];
		LOGON_LANG			= _STATUS_DATA["LOGON_LANG"];
		ZZEventStatus		= _STATUS_DATA["ZZEventStatus"];
		ZZEventStage		= _STATUS_DATA["ZZEventStage"];
		ZZEventArgs			= _STATUS_DATA["ZZEventArgs"];

		ZZVIEW_STATUS_CODE	= _STATUS_DATA["ZZVIEW_STATUS_CODE"];
		ZZVIEW_STAGEU_CODE	= _STATUS_DATA["ZZVIEW_STAGEU_CODE"];

		// Trans is created only after DbName is known; every helper below gets this same instance.
		Trans = new StreamContext(DbName);
        //**** UAP US DEBUG
        ZZTrace.Debug(ZFILE_NAME, "...123456...---"+ZZLiveBlock);

		// Shared live-session store; DbName is set before indexing it by the live block.
		XLiveManagement o = XLiveManagement.getInstance();
		o.DbName = DbName;
		ZZLOGON_ID =   o[ZZLiveBlock].getValue("LOGON_ID");
		// The language comes from the status bag first and falls back to the session value only
		// when the bag value is empty.
		if ( LOGON_LANG == "" ) 
			LOGON_LANG =   o[ZZLiveBlock].getValue("LOGON_LANG");

		_Convert.ZZLiveBlock = ZZLiveBlock;
		_Convert.Trans = Trans;
		_Captions = new ZZCaptions();
		_Captions.DbName = DbName;
		_DocsPermission.Trans = Trans;

		// Create Tab
		dbTab tab = new dbTab();
		tab.UID_CODE = UID_CODE ;
		tab.Trans = Trans ;
		// Create builds the panels for this UID, which then replace the placeholder objWebPanels
		// and go to the window.
		tab.Create();
		objWebPanels = tab.Panels;
		oWindow.AddPanels(objWebPanels);


		// XForm Setup
		oWindow.Trans = Trans;
		oWindow.ZZLiveBlock = ZZLiveBlock;
		oWindow.LOGON_LANG = LOGON_LANG;

		// Get Business Rule
		ZZSetting objZZSetting = new ZZSetting();
		// Settings reader used just below to decide whether an any-column search option is
		// offered.
		objZZSetting.Trans = Trans;


		// Load Captions
		_Captions.LoadCaption();		// Load Captions

		// Process Option ;
		_WebOption.Name = "Txt_Quick_Field"; 
		// Defaults for the option list; if the any-column setting is on, the list becomes HIDDEN.
		_WebOption.STATUS_CODE="VIEW";
		_WebOption.VIEW_STATUS_CODE="VIEW";
		// With the setting on (default "YES"), ZZLOOKUP_ANY_COLUMN is added first, ahead of the
		// three column options added after it.
		bool _ZZLOOKUP_ANY_COLUMN = objZZSetting.getBoolean("ZZLOOKUP_ANY_COLUMN","YES");
		if ( _ZZLOOKUP_ANY_COLUMN  ) 
		{
			_WebOption.Add("ZZLOOKUP_ANY_COLUMN", _Captions.Caption(UID_CODE, "lbl_ZZLOOKUP_ANY_COLUMN"));
			_WebOption.STATUS_CODE="HIDDEN";
			_WebOption.VIEW_STAGEU_CODE = "HIDDEN";
		}
		// Column options use table.column names; Render passes the chosen one to the grid filter
		// unchanged.
		_WebOption.Add("WHLOCTM.WH_CODE", _Captions.Caption(UID_CODE, "lbl_WH_CODE"));
		_WebOption.Add("WHLOCTM.LOC_CODE", _Captions.Caption(UID_CODE, "lbl_LOC_CODE"));
		_WebOption.Add("WHLOCTM.WHLOC_NAME01", _Captions.Caption(UID_CODE, "lbl_WHLOC_NAME01"));
		
		// Process Lookup WEBFORM
		_WebLookup.UGET_CODE="QDD02151A";
		_WebLookup.Trans = Trans;
		_WebLookup.DbName = DbName;
		
		// Prepare for Look Up Option
		_WebLookup.XWebOption = _WebOption;
		// The lookup carries the option list, so the window renders the search text and column
		// choice together.
		oWindow.AddLookUp(_WebLookup);

		// Process Auth ..
		XOption xOption = new XOption();
		xOption.UID_CODE = UID_CODE;
		xOption.Trans = Trans;

		// Process Depends ..
		XDepend xDepend = new XDepend();
		xDepend.UID_CODE = UID_CODE;
		xDepend.Trans = Trans;
 
		// init cdf Vars
		ZZCDF oZZCDF = new ZZCDF();
		oZZCDF.UID_CODE = UID_CODE;
		oZZCDF.Trans = Trans;

		#region AddXForm()
 
	 	oXForm = new XForm();
		oXForm.UID_CODE = UID_CODE;
		oXForm.DbName = DbName;

       
 		// Process WebForm
        objWHLOCTM_WH_CODE.Name = "Txt_WHLOCTM_WH_CODE";
        objWHLOCTM_WH_CODE.OnBlurEvents = "";
        // Code field: 8 characters, required, editable only in ADDNEW status, and laid out on its
        // own line at index 102000.
        objWHLOCTM_WH_CODE.Length =  8 ;
        objWHLOCTM_WH_CODE.Height =  0 ;
        objWHLOCTM_WH_CODE.Decimal_Point =  0 ;
        objWHLOCTM_WH_CODE.STATUS_CODE = "ADDNEW";
        objWHLOCTM_WH_CODE.Compulsory =  true ;
		objWHLOCTM_WH_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_WH_CODE");
		objWHLOCTM_WH_CODE.COLSPAN =  1 ;
		objWHLOCTM_WH_CODE.ROWSPAN =  1 ;
		// Indexes rise by 1000 per field (102000 to 106000), which leaves room between them, as
		// used by the hidden field at 102002.
		objWHLOCTM_WH_CODE.Index = 102000 ;
		objWHLOCTM_WH_CODE.NEW_LINE =   true;
		objWHLOCTM_WH_CODE.NEW_CELL =   true;
		objWHLOCTM_WH_CODE.LINE_REVEAL = false ;
		oXForm.AddObject(objWHLOCTM_WH_CODE);
		// Attaches a browser over BXD20052A that returns WHCDTBM.WH_CODE.
		objWHLOCTM_WH_CODE.Browser = objWHLOCTM_WH_CODEBrw;
		objWHLOCTM_WH_CODEBrw.UGET_CODE = "BXD20052A";
		objWHLOCTM_WH_CODEBrw.Data_Viewer = "" ;
		objWHLOCTM_WH_CODEBrw.ACTIVE_FIELD = "WHCDTBM.WH_CODE" ;
		objWHLOCTM_WH_CODE.OnBlurEvents = "RefreshData('BXD20052A','XREF','Txt_WHLOCTM_WH_CODE');";
		// This second assignment replaces the one above, so only the VIEW refresh call stays bound
		// to blur.
		objWHLOCTM_WH_CODE.OnBlurEvents = "RefreshData('BXD20052A','VIEW','Txt_WHLOCTM_WH_CODE');";
		objWHLOCTM_WH_CODE.UGET_CODE = "BXD20052A";
 		// Process WebForm
        objVARIABLE_WH_NAME01.Name = "Txt_VARIABLE_WH_NAME01";
        objVARIABLE_WH_NAME01.OnBlurEvents = "";
        objVARIABLE_WH_NAME01.Length =  40 ;
        objVARIABLE_WH_NAME01.Height =  0 ;
        objVARIABLE_WH_NAME01.Decimal_Point =  0 ;
        // Empty STATUS_CODE and not compulsory: a 40-character name field filled on refresh, not
        // in any edit status.
        objVARIABLE_WH_NAME01.STATUS_CODE = "";
        objVARIABLE_WH_NAME01.Compulsory =  false ;
		objVARIABLE_WH_NAME01.Caption = _Captions.Caption(UID_CODE, "lbl_WH_NAME01");
		objVARIABLE_WH_NAME01.COLSPAN =  1 ;
		objVARIABLE_WH_NAME01.ROWSPAN =  1 ;
		objVARIABLE_WH_NAME01.Index = 103000 ;
		objVARIABLE_WH_NAME01.NEW_LINE =   true;
		objVARIABLE_WH_NAME01.NEW_CELL =   true;
		objVARIABLE_WH_NAME01.LINE_REVEAL = false ;
		oXForm.AddObject(objVARIABLE_WH_NAME01);
 		// Process WebForm
        objWHLOCTM_LOC_CODE.Name = "Txt_WHLOCTM_LOC_CODE";
        objWHLOCTM_LOC_CODE.OnBlurEvents = "";
        objWHLOCTM_LOC_CODE.Length =  8 ;
        objWHLOCTM_LOC_CODE.Height =  0 ;
        objWHLOCTM_LOC_CODE.Decimal_Point =  0 ;
        // Location code uses the same rules as the code field: 8 characters, required, ADDNEW
        // only.
        objWHLOCTM_LOC_CODE.STATUS_CODE = "ADDNEW";
        objWHLOCTM_LOC_CODE.Compulsory =  true ;
		objWHLOCTM_LOC_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_LOC_CODE");
		objWHLOCTM_LOC_CODE.COLSPAN =  1 ;
		objWHLOCTM_LOC_CODE.ROWSPAN =  1 ;
		objWHLOCTM_LOC_CODE.Index = 104000 ;
		objWHLOCTM_LOC_CODE.NEW_LINE =   true;
		objWHLOCTM_LOC_CODE.NEW_CELL =   true;
		objWHLOCTM_LOC_CODE.LINE_REVEAL = false ;
		oXForm.AddObject(objWHLOCTM_LOC_CODE);
		// Browser over BXD20053A returning LOCATBM.LOC_CODE.
		objWHLOCTM_LOC_CODE.Browser = objWHLOCTM_LOC_CODEBrw;
		objWHLOCTM_LOC_CODEBrw.UGET_CODE = "BXD20053A";
		objWHLOCTM_LOC_CODEBrw.Data_Viewer = "" ;
		objWHLOCTM_LOC_CODEBrw.ACTIVE_FIELD = "LOCATBM.LOC_CODE" ;
		objWHLOCTM_LOC_CODE.OnBlurEvents = "RefreshData('BXD20053A','XREF','Txt_WHLOCTM_LOC_CODE');";
		// As above, the VIEW refresh call replaces the XREF one.
		objWHLOCTM_LOC_CODE.OnBlurEvents = "RefreshData('BXD20053A','VIEW','Txt_WHLOCTM_LOC_CODE');";
		objWHLOCTM_LOC_CODE.UGET_CODE = "BXD20053A";
 		// Process WebForm
        objVARIABLE_LOC_NAME01.Name = "Txt_VARIABLE_LOC_NAME01";
        objVARIABLE_LOC_NAME01.OnBlurEvents = "";
        objVARIABLE_LOC_NAME01.Length =  40 ;
        objVARIABLE_LOC_NAME01.Height =  0 ;
        objVARIABLE_LOC_NAME01.Decimal_Point =  0 ;
        objVARIABLE_LOC_NAME01.STATUS_CODE = "";
        objVARIABLE_LOC_NAME01.Compulsory =  false ;
		objVARIABLE_LOC_NAME01.Caption = _Captions.Caption(UID_CODE, "lbl_LOC_NAME01");
		objVARIABLE_LOC_NAME01.COLSPAN =  1 ;
		objVARIABLE_LOC_NAME01.ROWSPAN =  1 ;
		objVARIABLE_LOC_NAME01.Index = 105000 ;
		objVARIABLE_LOC_NAME01.NEW_LINE =   true;
		objVARIABLE_LOC_NAME01.NEW_CELL =   true;
		objVARIABLE_LOC_NAME01.LINE_REVEAL = false ;
		oXForm.AddObject(objVARIABLE_LOC_NAME01);
 		// Process WebForm
        objWHLOCTM_WHLOC_NAME01.Name = "Txt_WHLOCTM_WHLOC_NAME01";
        objWHLOCTM_WHLOC_NAME01.OnBlurEvents = "";
        objWHLOCTM_WHLOC_NAME01.Length =  40 ;
        objWHLOCTM_WHLOC_NAME01.Height =  0 ;
        objWHLOCTM_WHLOC_NAME01.Decimal_Point =  0 ;
        // The only field editable in both ADDNEW and UPDATE status.
        objWHLOCTM_WHLOC_NAME01.STATUS_CODE = "ADDNEW,UPDATE";
        objWHLOCTM_WHLOC_NAME01.Compulsory =  false ;
		objWHLOCTM_WHLOC_NAME01.Caption = _Captions.Caption(UID_CODE, "lbl_WHLOC_NAME01");
		objWHLOCTM_WHLOC_NAME01.COLSPAN =  1 ;
		objWHLOCTM_WHLOC_NAME01.ROWSPAN =  1 ;
		objWHLOCTM_WHLOC_NAME01.Index = 106000 ;
		objWHLOCTM_WHLOC_NAME01.NEW_LINE =   true;
		objWHLOCTM_WHLOC_NAME01.NEW_CELL =   true;
		objWHLOCTM_WHLOC_NAME01.LINE_REVEAL = false ;
		oXForm.AddObject(objWHLOCTM_WHLOC_NAME01);

        #endregion

		// Add CDF Column
        #region CDF & COLUM_AUTH VARS
 
		oZZCDF.Process();

		AComponent oCDFColumn;
 
		foreach ( VContexts rs in oZZCDF.ZZCDFS ) 
		{
			// CDF_TP_CODE picks the control type: D gives a date box, L a checkbox, N a float box,
			// and any other value a textbox.
			if ( rs.getValue("CDF_TP_CODE")=="D" )
				oCDFColumn = new WebDateBox() ;
			else if ( rs.getValue("CDF_TP_CODE")=="L" )
				oCDFColumn = new WebCheckBox() ;
			else if ( rs.getValue("CDF_TP_CODE")=="N" )
				oCDFColumn = new WebFloatBox() ;
			else
				oCDFColumn = new WebTextBox() ;

			// The name is derived from CDF_CODE; e.g. CDF_CODE X1 gives Txt_CDF_X1.
			oCDFColumn.Name = "Txt_CDF_"+rs.getValue("CDF_CODE") ;
			oCDFColumn.Length = rs.getInteger("CDF_LENGTH") ;
			oCDFColumn.Height = 1 ;
			oCDFColumn.Decimal_Point = rs.getInteger("DECIMAL_POINT") ;
			oCDFColumn.STATUS_CODE =  rs.getValue("STATUS_CODE");
			// Required when the column is not nullable, e.g. COLUMN_NULLABLE false makes
			// Compulsory true.
			oCDFColumn.Compulsory =  !rs.getBoolean("COLUMN_NULLABLE");
			
			// A LABEL_ID gives a translated caption; without one the raw CDF_NAME01 is shown.
			if ( rs.getValue("LABEL_ID")!="" ) 
				oCDFColumn.Caption = _Captions.Caption(UID_CODE, rs.getValue("LABEL_ID") ); 
			else
				oCDFColumn.Caption = rs.getValue("CDF_NAME01");

			oCDFColumn.COLSPAN = 1 ;
			oCDFColumn.ROWSPAN = 1 ;
			// ORDINAL sets the position among the fixed fields.
			oCDFColumn.Index = rs.getInteger("ORDINAL") ;
			oCDFColumn.NEW_LINE = true ;
			oCDFColumn.NEW_CELL = true ;
			oCDFColumn.LINE_REVEAL = false ;
 
			_ZZCDFElect.Add(oCDFColumn) ;
			oXForm.AddObject(oCDFColumn);
		}

		// The security and audit captions are named and registered only when the logon user has
		// SECURITY_CODE access; NEW_LINE on codes 1, 3 and 5 lays them out two per line.
		if ( _DocsPermission.AccessRight(UID_CODE, ZZLOGON_ID, "SECURITY_CODE")    )
		{
			objWHLOCTM_USECURITY_CODE1.NEW_LINE = true ;
			objWHLOCTM_USECURITY_CODE1.Name = "Txt_WHLOCTM_USECURITY_CODE1";
			objWHLOCTM_USECURITY_CODE1.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE1"); 
			oXForm.AuthObject(objWHLOCTM_USECURITY_CODE1) ; 
			objWHLOCTM_USECURITY_CODE2.Name = "Txt_WHLOCTM_USECURITY_CODE2";
			objWHLOCTM_USECURITY_CODE2.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE2"); 
			oXForm.AuthObject(objWHLOCTM_USECURITY_CODE2) ; 
			objWHLOCTM_USECURITY_CODE3.NEW_LINE = true ;
			objWHLOCTM_USECURITY_CODE3.Name = "Txt_WHLOCTM_USECURITY_CODE3";
			objWHLOCTM_USECURITY_CODE3.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE3"); 
			oXForm.AuthObject(objWHLOCTM_USECURITY_CODE3) ; 
			objWHLOCTM_USECURITY_CODE4.Name = "Txt_WHLOCTM_USECURITY_CODE4";
			objWHLOCTM_USECURITY_CODE4.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE4"); 
			oXForm.AuthObject(objWHLOCTM_USECURITY_CODE4) ; 
			objWHLOCTM_USECURITY_CODE5.NEW_LINE = true ;
			objWHLOCTM_USECURITY_CODE5.Name = "Txt_WHLOCTM_USECURITY_CODE5";
			objWHLOCTM_USECURITY_CODE5.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE5"); 
			oXForm.AuthObject(objWHLOCTM_USECURITY_CODE5) ; 
			objWHLOCTM_USECURITY_CODE6.Name = "Txt_WHLOCTM_USECURITY_CODE6";
			objWHLOCTM_USECURITY_CODE6.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE6"); 
			oXForm.AuthObject(objWHLOCTM_USECURITY_CODE6) ; 
			objWHLOCTM_USECURITY_RIGHT.NEW_LINE = true ;
			objWHLOCTM_USECURITY_RIGHT.Name = "Txt_WHLOCTM_USECURITY_RIGHT";
			objWHLOCTM_USECURITY_RIGHT.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_RIGHT"); 
			oXForm.AuthObject(objWHLOCTM_USECURITY_RIGHT) ; 
			// NEW_LINE false keeps the stage caption on the same line as the security right.
			objWHLOCTM_USTAGE_CODE.NEW_LINE = false ;
			objWHLOCTM_USTAGE_CODE.Name = "Txt_WHLOCTM_USTAGE_CODE";
			objWHLOCTM_USTAGE_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_USTAGE_CODE"); 
			oXForm.AuthObject(objWHLOCTM_USTAGE_CODE) ; 
			objWHLOCTM_UZADD_DATE.NEW_LINE = true ;
			objWHLOCTM_UZADD_DATE.Name = "Txt_WHLOCTM_UZADD_DATE";
			objWHLOCTM_UZADD_DATE.Caption = _Captions.Caption(UID_CODE, "lbl_UZADD_DATE"); 
			oXForm.AuthObject(objWHLOCTM_UZADD_DATE) ; 
			objWHLOCTM_UZADD_USER.Name = "Txt_WHLOCTM_UZADD_USER";
			objWHLOCTM_UZADD_USER.Caption = _Captions.Caption(UID_CODE, "lbl_UZADD_USER"); 
			oXForm.AuthObject(objWHLOCTM_UZADD_USER) ; 
			objWHLOCTM_UZCHG_DATE.NEW_LINE = true ;
			objWHLOCTM_UZCHG_DATE.Name = "Txt_WHLOCTM_UZCHG_DATE";
			objWHLOCTM_UZCHG_DATE.Caption = _Captions.Caption(UID_CODE, "lbl_UZCHG_DATE"); 
			oXForm.AuthObject(objWHLOCTM_UZCHG_DATE) ; 
			objWHLOCTM_UZCHG_USER.Name = "Txt_WHLOCTM_UZCHG_USER";
			objWHLOCTM_UZCHG_USER.Caption = _Captions.Caption(UID_CODE, "lbl_UZCHG_USER"); 
			oXForm.AuthObject(objWHLOCTM_UZCHG_USER) ; 
		}


		#region 自動建檔所有欄位
 
		// Hidden field registered with AddObject; index 102002 falls between the WH_CODE (102000)
		// and name (103000) fields.
		objDATA_VFS_UXDIR_CODE.Name = "Txt_DATA_VFS_UXDIR_CODE" ;
		objDATA_VFS_UXDIR_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_UXDIR_CODE"); 
		objDATA_VFS_UXDIR_CODE.NEW_CELL = true ;
		objDATA_VFS_UXDIR_CODE.NEW_LINE = true ;
		objDATA_VFS_UXDIR_CODE.Index = 102002 ;
		objDATA_VFS_UXDIR_CODE.STATUS_CODE="HIDDEN";
		oXForm.AddObject(objDATA_VFS_UXDIR_CODE);


		// Registered whatever the access check gives, with the page code as its text.
		objWHLOCTM_XUID_CODE.NEW_LINE = true;
		objWHLOCTM_XUID_CODE.Name = "Txt_WHLOCTM_XUID_CODE";
		objWHLOCTM_XUID_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_XUID_CODE");
		objWHLOCTM_XUID_CODE.Text = UID_CODE;
		oXForm.AuthObject(objWHLOCTM_XUID_CODE) ; 
		_Captions.Caption(UID_CODE, "lbl_XUID_CODE"); 

		// Process Depends 
		xDepend.Process();
		oXForm.AddXDepend(xDepend.Depends);

        #endregion
		#region Exit.. 
		// The form joins the window only after all fields, custom fields and auth captions have
		// been added.
		oWindow.AddWebForm(oXForm);
        #endregion
		#endregion
 
 		// Grid setup: view status, rendered, 15 rows per page, over QID02151A.
 		_WebCellsPanel.ZZMUKI_EDITION = IXLELIN_EDITION;	
		_WebCellsPanel.Name = "Wxf" ;
		_WebCellsPanel.UID_CODE = UID_CODE;
		_WebCellsPanel.USQL_CODE = "QID02151A";	
		_WebCellsPanel.STATUS_CODE = "VIEW";	
		_WebCellsPanel.IsRender = true ;
		_WebCellsPanel.DbName = DbName;
		_WebCellsPanel.PageSize = 15 ;

		// The grid's own OnInit runs before WxfLook_Up is set.
		_WebCellsPanel.OnInit(objHttpContext);
		_WebCellsPanel.WxfLook_Up = true ;

		// The grid is added only with a non-empty query code.
		if ( _WebCellsPanel.USQL_CODE!="" )
			oWindow.AddWxfPanel(_WebCellsPanel);

		oWindow.DbName = DbName;
		// The window is initialised last, once panels, lookup, form and grid are all attached.
		oWindow.OnInit(objHttpContext);
		#endregion
 	}
 
	/// <summary>
	/// Toolbars are built first, then the view status is synced, then the grid is filtered and
	/// processed, and finally the window renders.
	/// </summary>
	public void Render(HtmlTextWriter objTextWriter)
	{
		#region setValue
 
		#region 重設 Panel Status
 
		// Copies the grid's view status and the current stage into this page's panel before
		// rendering.
		objWebPanels.setValue( UID_CODE , "view_status" , _WebCellsPanel.VIEW_STATUS ) ;
		objWebPanels[UID_CODE , "stage"] = ZZVIEW_STAGEU_CODE;
		#endregion

		#endregion

		#region Toolbox

		// For EXT.
		dbToolbar oT = new dbToolbar ();
		// Basic buttons depend on the entity's data status; the result replaces objWebBTNS, which
		// is added to the window below.
		oT.BTNS_CODE = "BASIC;";
		oT.UID_CODE = UID_CODE;
		oT.Trans = Trans;
		oT.DATA_STATUS_CODE = _UID02151AEntity.DATA_STATUS_CODE;
		oT.Process();
		objWebBTNS = oT.XWebBTNS; 

	
		// Get Print Toolbar
		ZZBTNS objVFS= new ZZBTNS();
		// These buttons are processed, but only objWebBTNS is passed to AddToolBar below.
		objVFS.BTNS_CODE = "UID02151A_FUNS;Basic_VFS";
		objVFS.UID_CODE = UID_CODE ;
		objVFS.BTN_CLASS_CODE = "FUNS" ;
		objVFS.Trans = Trans;
		objVFS.DATA_STATUS_CODE = _UID02151AEntity.DATA_STATUS_CODE;
		objVFS.Process();
		if ( objVFS.BTNS != null )
		{
		}

		// Get Print Toolbar
		ZZBTNS objZZBTNS= new ZZBTNS();
		objZZBTNS.BTNS_CODE = "ADVANCE;UID02151A";
		objZZBTNS.UID_CODE = UID_CODE ;
		objZZBTNS.BTN_CLASS_CODE = "PRINT" ;
		objZZBTNS.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE ;
		objZZBTNS.Trans = Trans;
		objZZBTNS.DATA_STATUS_CODE = _UID02151AEntity.DATA_STATUS_CODE;
		objZZBTNS.Process();
		if ( objZZBTNS.BTNS != null )
		{
		}


		oWindow.AddToolBar(objWebBTNS);

		#endregion

		// Shows the current stage in the stage caption.
		objWHLOCTM_USTAGE_CODE.Text =  ZZVIEW_STAGEU_CODE;
 
		// UAP= ZZSetViewStatus Browse , Entry
		#region Update ViewStatus to Status Bag

		_STATUS_DATA["ZZVIEW_STATUS_CODE"] = ZZVIEW_STATUS_CODE;
		_STATUS_DATA["ZZVIEW_STAGEU_CODE"] = ZZVIEW_STAGEU_CODE;
		#endregion

		// WINFrom I/O Object
		oWindow.VIEW_STATUS_CODE = ZZVIEW_STATUS_CODE ;
		oWindow.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE ;



		_WebCellsPanel.Trans = Trans ;	
		_WebCellsPanel.VIEW_STATUS_CODE = ZZVIEW_STATUS_CODE ;
		_WebCellsPanel.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE ;
		
		_WebCellsPanel.ZZEventArgs = ZZEventArgs;

		// Points the grid at the entity's key, so the current record can be located in the list.
		_WebCellsPanel.Pointer_Value = _UID02151AEntity.PK_DATA ;
	
		if ( _WebCellsPanel.USQL_CODE!="" )
		{
			// A filter is added only when both option and search text are set. With option
			// WHLOCTM.WH_CODE and text A1, the single-column call gets ("", "WHLOCTM.WH_CODE",
			// "A1"). With option ZZLOOKUP_ANY_COLUMN, the built list
			// ";WHLOCTM.WH_CODE;WHLOCTM.LOC_CODE;WHLOCTM.WHLOC_NAME01" is searched instead. An
			// option already holding ";" is passed through as an any-column list.
			if(_WebOption.Text!="" && _WebLookup.Text !="")
			{
				string xList="";
				xList += ";" + "WHLOCTM.WH_CODE";
				xList += ";" + "WHLOCTM.LOC_CODE";
				xList += ";" + "WHLOCTM.WHLOC_NAME01";

				ZZTrace.Error(ZFILE_NAME,"lookup_xxxxxx"+_WebOption.Text);
				if(_WebOption.Text.IndexOf(";")>=0)
					_WebCellsPanel.AddXWhereClause("ZZLOOKUP_ANY_COLUMN",_WebOption.Text,_WebLookup.Text);
				else
					if (_WebOption.Text == "ZZLOOKUP_ANY_COLUMN" )
						_WebCellsPanel.AddXWhereClause("ZZLOOKUP_ANY_COLUMN",xList,_WebLookup.Text);
					else
						_WebCellsPanel.AddXWhereClause("",_WebOption.Text,_WebLookup.Text);
			}
		}

		#region Summary and Group 
		#endregion

		// Runs after the pointer and any filter are set, so both apply to the rows fetched.
		_WebCellsPanel.Process();
 
		// The window takes the status bag, Trans and exceptions, then writes the whole page to the
		// writer.
		oWindow.WindowsStatus = _STATUS_DATA;
		oWindow.UID_CODE ="UID02151A";
		oWindow.Template = "";
		oWindow.Trans = Trans ;
		oWindow.Exceptions = Exceptions;
		oWindow.Render(objTextWriter);  
	}

}

 
#endregion

}
