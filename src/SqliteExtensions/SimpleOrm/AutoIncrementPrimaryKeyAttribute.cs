using System;

namespace SqliteExtensions.SimpleOrm
{
    /// <summary>
    /// Marks the key that the database assigns: it is left out of INSERT and read back from
    /// last_insert_rowid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementPrimaryKeyAttribute : Attribute
    {
    }
}
