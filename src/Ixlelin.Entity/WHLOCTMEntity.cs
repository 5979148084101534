/*
 * Declares three row types for WHLOCTM, WHCDTBM and LOCATBM, whose AttributeMapping tags
 * StreamContext reads through reflection to build SELECT, INSERT, UPDATE and DELETE statements.
 * Each class's table name comes from its first mapped property, and property order sets the column
 * order of the SQL it writes.
 */
using System;
using Dot.StreamObject;

namespace Ixlelin.Entity
{
    /// <summary>
    /// WHLOCTM 儲位資料檔: one row per warehouse code and location code.
    /// </summary>
    public class WHLOCTMEntity : EntityObject
    {
        /// <summary>
        /// TableName here names the table for the whole class, because StreamContext.TableOf reads
        /// only the first mapping.
        /// </summary>
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "WH_CODE")]
        public string WH_CODE { get; set; } = "";
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "LOC_CODE")]
        public string LOC_CODE { get; set; } = "";
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "WHLOC_NAME01")]
        public string WHLOC_NAME01 { get; set; } = "";
        /// <summary>
        /// Left unset it stays DateTime.MinValue, which SaveChanges writes as NULL; a NULL read
        /// back leaves the property unchanged.
        /// </summary>
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "ZADD_DATE")]
        public DateTime ZADD_DATE { get; set; }
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "ZADD_USER")]
        public string ZADD_USER { get; set; } = "";
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "ZCHG_DATE")]
        public DateTime ZCHG_DATE { get; set; }
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "ZCHG_USER")]
        public string ZCHG_USER { get; set; } = "";
        /// <summary>
        /// These six columns are what ZZDataPermission.AccessCondition matches against the user's
        /// SECURITY_CODE1 to SECURITY_CODE6.
        /// </summary>
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "ZSECURITY_CODE1")]
        public string ZSECURITY_CODE1 { get; set; } = "";
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "ZSECURITY_CODE2")]
        public string ZSECURITY_CODE2 { get; set; } = "";
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "ZSECURITY_CODE3")]
        public string ZSECURITY_CODE3 { get; set; } = "";
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "ZSECURITY_CODE4")]
        public string ZSECURITY_CODE4 { get; set; } = "";
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "ZSECURITY_CODE5")]
        public string ZSECURITY_CODE5 { get; set; } = "";
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "ZSECURITY_CODE6")]
        public string ZSECURITY_CODE6 { get; set; } = "";
        /// <summary>
        /// Filled by Convert.ChangeType from the value the reader returns.
        /// </summary>
        [AttributeMapping(TableName = "WHLOCTM", ColumnName = "ZSECURITY_RIGHT")]
        public int ZSECURITY_RIGHT { get; set; }
    }

    /// <summary>
    /// WHCDTBM 倉庫基本資料檔.
    /// </summary>
    public class WHCDTBMEntity : EntityObject
    {
        /// <summary>
        /// The single-column-name lookup in KeyWhere needs each key column of the table mapped by
        /// exactly one property name like this.
        /// </summary>
        [AttributeMapping(TableName = "WHCDTBM", ColumnName = "WH_CODE")]
        public string WH_CODE { get; set; } = "";
        [AttributeMapping(TableName = "WHCDTBM", ColumnName = "WH_NAME01")]
        public string WH_NAME01 { get; set; } = "";
    }

    /// <summary>
    /// LOCATBM 儲位基本資料檔.
    /// </summary>
    public class LOCATBMEntity : EntityObject
    {
        [AttributeMapping(TableName = "LOCATBM", ColumnName = "LOC_CODE")]
        public string LOC_CODE { get; set; } = "";
        [AttributeMapping(TableName = "LOCATBM", ColumnName = "LOC_NAME01")]
        public string LOC_NAME01 { get; set; } = "";
    }
}
