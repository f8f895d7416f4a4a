// Stand-in for Databox (data editor asset) and its bundled copy of the Odin serializer.
using UnityEngine;

namespace Databox.OdinSerializer
{
    /// <summary>
    /// A ScriptableObject whose fields the bundled Odin serializer saves (here: a plain ScriptableObject).
    /// </summary>
    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}
