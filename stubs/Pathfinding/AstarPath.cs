// Stand-in for A* Pathfinding Project (v5): the path-finding root, its named graphs and graph masks; no real path-finding.
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// The path-finding root of a scene. The last one awake is <see cref="active"/>.
/// </summary>
public class AstarPath : MonoBehaviour
{
    /// <summary>The path-finding root in use.</summary>
    public static AstarPath active;

    /// <summary>The graphs of this root.</summary>
    public AstarData data = new AstarData();

    private void Awake()
    {
        active = this;
    }

    private void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }
}

namespace Pathfinding
{
    /// <summary>
    /// The graphs of a path-finding root; a graph's index is its place in the list.
    /// </summary>
    public class AstarData
    {
        internal readonly List<NavGraph> graphs = new List<NavGraph>();

        /// <summary>
        /// The first graph that matches, or null.
        /// </summary>
        public NavGraph FindGraph(Func<NavGraph, bool> predicate)
        {
            foreach (NavGraph g in graphs)
            {
                if (predicate(g))
                {
                    return g;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a graph named <paramref name="name"/> (how scenes set up their graphs).
        /// </summary>
        public T AddGraph<T>(string name) where T : NavGraph, new()
        {
            var g = new T { name = name };
            graphs.Add(g);
            return g;
        }
    }

    /// <summary>
    /// A graph of nodes. The stand-in keeps no nodes, so a graph is only its name.
    /// </summary>
    public abstract class NavGraph
    {
        public string name;

        internal readonly List<GraphNode> nodes = new List<GraphNode>();

        /// <summary>
        /// Calls <paramref name="action"/> for each node.
        /// </summary>
        public void GetNodes(Action<GraphNode> action)
        {
            foreach (GraphNode n in nodes)
            {
                action(n);
            }
        }

        /// <summary>
        /// Rebuilds the graph from the scene; the stand-in builds no nodes (units move in straight lines).
        /// </summary>
        public void Scan()
        {
        }
    }

    /// <summary>A navmesh graph built from the scene geometry.</summary>
    public class RecastGraph : NavGraph
    {
    }

    /// <summary>A grid graph.</summary>
    public class GridGraph : NavGraph
    {
    }

    /// <summary>A node of a graph, joined to other nodes.</summary>
    public class GraphNode
    {
        public Int3 position;

        internal readonly List<GraphNode> connections = new List<GraphNode>();

        /// <summary>
        /// Calls <paramref name="action"/> for each connected node.
        /// </summary>
        public void GetConnections(Action<GraphNode> action)
        {
            foreach (GraphNode n in connections)
            {
                action(n);
            }
        }
    }

    /// <summary>
    /// An integer position in thousandths of a world unit.
    /// </summary>
    public struct Int3
    {
        public int x;
        public int y;
        public int z;

        public static explicit operator Vector3(Int3 p) => new Vector3(p.x * 0.001f, p.y * 0.001f, p.z * 0.001f);

        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }

    /// <summary>
    /// A set of graphs, one bit per graph index.
    /// </summary>
    [Serializable]
    public struct GraphMask
    {
        public uint value;

        public GraphMask(uint value)
        {
            this.value = value;
        }

        /// <summary>
        /// The mask of the graph named <paramref name="name"/> of the active root; throws when there is none.
        /// </summary>
        public static GraphMask FromGraphName(string name)
        {
            List<NavGraph> graphs = AstarPath.active != null ? AstarPath.active.data.graphs : null;
            int index = graphs != null ? graphs.FindIndex(g => g.name == name) : -1;
            if (index < 0)
            {
                throw new ArgumentException("Could not find any graph with the name '" + name + "'");
            }
            return new GraphMask(1u << index);
        }

        public static GraphMask operator |(GraphMask a, GraphMask b) => new GraphMask(a.value | b.value);

        public static implicit operator uint(GraphMask mask) => mask.value;

        public static implicit operator GraphMask(uint value) => new GraphMask(value);
    }

    /// <summary>Shows an enum field as flags in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumFlagAttribute : Attribute
    {
    }
}
