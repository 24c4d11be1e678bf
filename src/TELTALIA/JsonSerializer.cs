/*
 * Adapts Newtonsoft Json.NET to IJsonSerializer, turning objects into JSON strings and back into
 * instances of a type given at runtime.
 */
using Newtonsoft.Json;
using SqliteExtensions.Utilities;
using System;

namespace TELTALIA
{
    public class JsonSerializer : IJsonSerializer
    {
        public string Serialize(object entity)
        {
            return JsonConvert.SerializeObject(entity);
        }

        public object Deserialize(string serializedEntity, Type type)
        {
            return JsonConvert.DeserializeObject(serializedEntity, type);
        }
    }
}
