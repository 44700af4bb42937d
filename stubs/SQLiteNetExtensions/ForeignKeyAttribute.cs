// Stands in for SQLiteNetExtensions.Attributes.ForeignKeyAttribute (SQLiteNetExtensions): marks a column that holds
// another table's key; like the library's, it is an sqlite-net index, so the column gets an index.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }
}
