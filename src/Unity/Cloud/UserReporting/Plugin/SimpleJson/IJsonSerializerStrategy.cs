using System;
using System.CodeDom.Compiler;

namespace Unity.Cloud.UserReporting.Plugin.SimpleJson
{
    [GeneratedCode("simple-json", "1.0.0")]
    public interface IJsonSerializerStrategy
    {
        // Try to try to serialize unknown types
        bool TrySerializeNonPrimitiveObject(object input, out object output);

        //Try to deserialize from object to given type
        object DeserializeObject(object value, Type type);
    }
}
