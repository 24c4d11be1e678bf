using System;

namespace SqliteExtensions.DataMigration
{
    /// <summary>
    /// A known migration script with the values of its attributes.
    /// </summary>
    public class MigrationScriptDescriptor
    {
        public Guid Id { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public IDataMigrationScript MigrationScript { get; set; }
    }
}
