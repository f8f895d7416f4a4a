using Unity.Mathematics;

namespace UnityEngine.AI
{
	/// <summary>
	/// All is value zero, so unset fields gather every active source in the scene.
	/// </summary>
	public enum CollectObjects
	{
		/// <summary>
		/// Use all the active sources in the scene.
		/// </summary>
		All,
		/// <summary>
		/// Use the sources that are contained in the volume, specified by its world bounds.
		/// </summary>
		Volume,
		/// <summary>
		/// Use the sources that are children of the GameObject that the NavMeshSurface component is attached to.
		/// </summary>
		Children,
	}
}
