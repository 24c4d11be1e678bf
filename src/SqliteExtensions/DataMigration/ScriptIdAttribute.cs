using System;

namespace SqliteExtensions.DataMigration
{
    /// <summary>
    /// The fixed identity of a migration script; it is recorded in MigrationScript once the script
    /// has run. Any Guid format is accepted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ScriptIdAttribute : Attribute
    {
        public Guid Id { get; }

        public ScriptIdAttribute(string id)
        {
            Id = new Guid(id);
        }
    }
}
