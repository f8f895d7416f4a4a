// Stand-in for Sirenix Odin Inspector / Odin Serializer: the serialized ScriptableObject base and the serialize attribute.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// A ScriptableObject whose fields Odin serializes (here: a plain ScriptableObject).
    /// </summary>
    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}

namespace Sirenix.Serialization
{
    /// <summary>
    /// Marks a field for Odin serialization.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OdinSerializeAttribute : Attribute
    {
    }
}
