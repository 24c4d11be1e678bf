using System;

namespace SqliteExtensions.Utilities
{
    /// <summary>
    /// Turns rows into the JSON text stored in the log tables and back; the caller supplies the type.
    /// </summary>
    public interface IJsonSerializer
    {
        string Serialize(object entity);
        object Deserialize(string serializedEntity, Type type);
    }
}
