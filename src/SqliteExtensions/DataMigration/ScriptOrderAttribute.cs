using System;

namespace SqliteExtensions.DataMigration
{
    /// <summary>
    /// Scripts run by ascending order; scripts with the same order run by full class name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ScriptOrderAttribute : Attribute
    {
        public int Order { get; }

        public ScriptOrderAttribute(int order)
        {
            Order = order;
        }
    }
}
