using System;

namespace Dot.StreamObject
{
    /// <summary>
    /// Maps an entity property to a table column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AttributeMapping : Attribute
    {
        public string Name { get; set; } = "";
        public string TableName { get; set; } = "";
        public string ColumnName { get; set; } = "";
    }

    /// <summary>
    /// Base of every mapped row; Verified once the row was read from or saved to the database.
    /// </summary>
    public class EntityObject
    {
        public bool Verified { get; set; }
    }
}
