using System;
using System.Collections.Concurrent;
using System.Linq;

namespace SqliteExtensions.Logging
{
    /// <summary>
    /// The layout of the log tables and the names a log stores for an entity's type and table.
    /// </summary>
    public static class LogHelper
    {
        private static readonly ConcurrentDictionary<string, Type> _typesByName = new ConcurrentDictionary<string, Type>();

        /// <summary>
        /// Every log table has this layout in this column order, so rows can be copied between them
        /// with SELECT *.
        /// </summary>
        public static string GetLogTableCreationCommand(string tableName)
        {
            return "CREATE TABLE " + tableName + @" (OrderNumber INTEGER PRIMARY KEY AUTOINCREMENT, Id TEXT, Type INTEGER,
                CreationDate DATETIME, EntityType TEXT, EntityKey TEXT, TableName TEXT, Data TEXT);";
        }

        /// <summary>
        /// The full type name, which GetEntityTypeFromString turns back into the type.
        /// </summary>
        public static string GetEntityName(Type type)
        {
            return type?.FullName;
        }

        /// <summary>
        /// Looks the full type name up in the loaded assemblies; null when no type has it.
        /// </summary>
        public static Type GetEntityTypeFromString(string name)
        {
            if (name == null)
            {
                return null;
            }
            return _typesByName.GetOrAdd(name, n => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n)).FirstOrDefault(t => t != null));
        }

        /// <summary>
        /// The table of a row type is its class name.
        /// </summary>
        public static string GetTableName(Type type)
        {
            return type?.Name;
        }
    }
}
