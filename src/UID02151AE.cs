/*
 * Holds one storage location record keyed by warehouse code and location code. Alongside the keys
 * it carries display names, status and activity codes, per-action permission codes, audit stamps
 * and a list of exceptions. The UI action hands it to the model's retrieve, default, add, update,
 * delete and user-defined calls and gets an entity back. It adopts that entity only when its
 * exception list is empty or, for a retrieve, when DATA_STATUS_CODE is "Verified". PK_DATA packs
 * the two key codes into the '|' and '=' layout that the UI's PICKUP branch splits with base64
 * decoding.
 */
using System.Web;
using System.Security.Cryptography;
using System.Collections.Generic;
using Dot.StreamObject;
using Ixlelin.Framework;
using Ixlelin.Framework.Util;


namespace Ixlelin.UserPanel
{
    public class UID02151AE : EntityObject
	{

		#region Attributes
		/// <summary>
		/// Maps to the WH_CODE column of WHLOCTM. With LOC_CODE it forms the key pair that PK_DATA
		/// encodes and that PICKUP and ACTIVETAB set before a retrieve.
		/// </summary>
		[AttributeMapping(TableName="WHLOCTM", ColumnName="WH_CODE")]
		public string WH_CODE 
		{
			get
			{
				return _WH_CODE;
			}
			set
			{				
				_WH_CODE=value;
			}
		}		

		/// <summary>
		/// Mapped with the table name VARIABLE rather than WHLOCTM, as is LOC_NAME01, while
		/// WHLOC_NAME01 keeps the WHLOCTM mapping.
		/// </summary>
		[AttributeMapping(TableName="VARIABLE", ColumnName="WH_NAME01")]
		public string WH_NAME01
		{
			get
			{
				return _WH_NAME01;
			}
			set
			{				
				_WH_NAME01=value;
			}
		}		

		[AttributeMapping(TableName="WHLOCTM", ColumnName="LOC_CODE")]
		public string LOC_CODE 
		{
			get
			{
				return _LOC_CODE;
			}
			set
			{				
				_LOC_CODE=value;
			}
		}		

		[AttributeMapping(TableName="VARIABLE", ColumnName="LOC_NAME01")]
		public string LOC_NAME01
		{
			get
			{
				return _LOC_NAME01;
			}
			set
			{				
				_LOC_NAME01=value;
			}
		}		

		[AttributeMapping(TableName="WHLOCTM", ColumnName="WHLOC_NAME01")]
		public string WHLOC_NAME01
		{
			get
			{
				return _WHLOC_NAME01;
			}
			set
			{				
				_WHLOC_NAME01=value;
			}
		}		

		/// <summary>
		/// Starts as "Unproven". OnRetrieve copies a retrieved entity into the view only when this
		/// reads "Verified".
		/// </summary>
		public string DATA_STATUS_CODE 
		{
			get
			{
				return _DATA_STATUS_CODE;
			}
			set
			{				
				_DATA_STATUS_CODE=value;
			}
		}		
		public string DATA_ATVT_CODE 
		{
			get
			{
				return _DATA_ATVT_CODE;
			}
			set
			{				
				_DATA_ATVT_CODE=value;
			}
		}		
		public string ATVT_CODE 
		{
			get
			{
				return _ATVT_CODE;
			}
			set
			{				
				_ATVT_CODE=value;
			}
		}		
		public string P_DATA 
		{
			get
			{
				return _P_DATA;
			}
			set
			{				
				_P_DATA=value;
			}
		}		
		public Wxf Wxf 
		{
			get
			{
				return _Wxf;
			}
			set
			{				
				_Wxf=value;
			}
		}

        /// <summary>
        /// Read-only key text built from the current codes: each "name=value" pair goes through
        /// ZZGeneral.Base64Encoder and the two results are joined with '|'. For example, WH_CODE
        /// "A1" and LOC_CODE "B2" give Encoder("WH_CODE=A1") + "|" + Encoder("LOC_CODE=B2").
        /// </summary>
        public string PK_DATA
        {
            get
            {
                return ZZGeneral.Base64Encoder("WH_CODE=" + WH_CODE) + "|" + ZZGeneral.Base64Encoder("LOC_CODE=" + LOC_CODE );
            }
        }

        /// <summary>立即功能[查詢]權限</summary>
        public string USECURITY_CODE1 
		{
			get
			{
				return _USECURITY_CODE1;
			}
			set
			{				
				_USECURITY_CODE1=value;
			}
		}		
        /// <summary>立即功能[修改]權限</summary>
        public string USECURITY_CODE2 
		{
			get
			{
				return _USECURITY_CODE2;
			}
			set
			{				
				_USECURITY_CODE2=value;
			}
		}		
        /// <summary>立即功能[新增]權限</summary>
        public string USECURITY_CODE3 
		{
			get
			{
				return _USECURITY_CODE3;
			}
			set
			{				
				_USECURITY_CODE3=value;
			}
		}		
        /// <summary>立即功能[刪除]權限</summary>
        public string USECURITY_CODE4 
		{
			get
			{
				return _USECURITY_CODE4;
			}
			set
			{				
				_USECURITY_CODE4=value;
			}
		}		
        /// <summary>立即功能[複製]權限</summary>
        public string USECURITY_CODE5 
		{
			get
			{
				return _USECURITY_CODE5;
			}
			set
			{				
				_USECURITY_CODE5=value;
			}
		}		
        /// <summary>立即功能[保留]權限</summary>
        public string USECURITY_CODE6 
		{
			get
			{
				return _USECURITY_CODE6;
			}
			set
			{				
				_USECURITY_CODE6=value;
			}
		}		
        /// <summary>執行功能權利</summary>
        public int USECURITY_RIGHT 
		{
			get
			{
				return _USECURITY_RIGHT;
			}
			set
			{				
				_USECURITY_RIGHT=value;
			}
		}		
	
        /// <summary>年月日</summary>
        public string UZADD_DATE 
		{
			get
			{
				return _UZADD_DATE;
			}
			set
			{				
				_UZADD_DATE=value;
			}
		}		
        /// <summary>資料新增人員</summary>
        public string UZADD_USER 
		{
			get
			{
				return _UZADD_USER;
			}
			set
			{				
				_UZADD_USER=value;
			}
		}		
        /// <summary>年月日</summary>
        public string UZCHG_DATE 
		{
			get
			{
				return _UZCHG_DATE;
			}
			set
			{				
				_UZCHG_DATE=value;
			}
		}		
        /// <summary>資料修改人員</summary>
        public string UZCHG_USER 
		{
			get
			{
				return _UZCHG_USER;
			}
			set
			{				
				_UZCHG_USER=value;
			}
		}		


		#endregion Attributes
		
		#region private
		private string _WH_CODE = "";
		private string _WH_NAME01 = "";
		private string _LOC_CODE = "";
		private string _LOC_NAME01 = "";
		private string _WHLOC_NAME01 = "";

		/// <summary>
		/// Public field, not a property. Callers treat an empty list as success, and the UI copies
		/// it to the view after every call.
		/// </summary>
		public List<LogisticException> Exceptions = new List<LogisticException>();

		private string _DATA_ATVT_CODE = "";
		private string _DATA_STATUS_CODE = "Unproven";
		private string _ATVT_CODE = "";
		private string _P_DATA = "";
		private Wxf _Wxf = new Wxf();
		private string _USECURITY_CODE1 = "";
		private string _USECURITY_CODE2 = "";
		private string _USECURITY_CODE3 = "";
		private string _USECURITY_CODE4 = "";
		private string _USECURITY_CODE5 = "";
		private string _USECURITY_CODE6 = "";
		/// <summary>
		/// USECURITY_RIGHT starts at 50 rather than zero. Every other string field starts as ""
		/// instead of null until set, and _DATA_STATUS_CODE starts as "Unproven".
		/// </summary>
		private int _USECURITY_RIGHT = 50;
		private string _UZADD_DATE = "";
		private string _UZADD_USER = "";
		private string _UZCHG_DATE = "";
		private string _UZCHG_USER = "";
		#endregion private
	}
}
