/*
 * Marker attribute with no members; only its presence carries meaning.
 */
using System;

namespace SqliteExtensions.Synchronization
{
    public class RunMigrationScriptOnSynchronizationAttribute : Attribute
    {
        public RunMigrationScriptOnSynchronizationAttribute() { }
    }
}
