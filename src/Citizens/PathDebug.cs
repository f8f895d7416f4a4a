using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.Rendering;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// Builds one flat mesh of quads, one per edge of the named A* graph, for viewing it at
    /// runtime.
    /// </summary>
    public class PathDebug : MonoBehaviour
    {
        public string desiredGraphName;         // The name of the graph you want to draw
        public float lineWidth = 4f;            // Width of the line (thickness)
        public Material lineMaterial;           // Material for the line mesh

        private MeshFilter meshFilter;
        private MeshRenderer meshRenderer;
        
        private Mesh lineMesh;                  // Mesh to represent the line

        void Start()
        {
            // Initialize the MeshFilter and MeshRenderer components
            meshFilter = gameObject.AddComponent<MeshFilter>();
            meshRenderer = gameObject.AddComponent<MeshRenderer>();
            meshRenderer.material = lineMaterial;  // Set the material for the line
        }

        private void DrawGraph()
        {
            // Nothing is drawn until an active AstarPath with loaded data exists.
            if (AstarPath.active == null || AstarPath.active.data == null)
            {
                return;
            }

            Debug.Log("Attempting to draw the graph...");

            // Find the graph by its name
            NavGraph targetGraph = AstarPath.active.data.FindGraph(x => x != null && x.name == desiredGraphName);

            if (targetGraph == null)
            {
                Debug.LogWarning("Graph with name " + desiredGraphName + " not found.");
                return;
            }

            // Create lists to store the vertices and indices for the line mesh
            List<Vector3> vertices = new List<Vector3>();
            List<int> indices = new List<int>();

            // Get all the nodes in the graph and draw the edges
            targetGraph.GetNodes(delegate (GraphNode node)
            {
                Debug.Log("Node: " + node.position);
                
                // The cast converts the node's integer position into world units.
                Vector3 nodePosition = (Vector3)node.position;

                // Draw the edges using the lines defined by lineWidth
                node.GetConnections(delegate (GraphNode connection)
                {
                    Vector3 connectionPosition = (Vector3)connection.position;

                    // Calculate the direction and perpendicular vector
                    Vector3 lineDirection = connectionPosition - nodePosition;
                    // The offset lies in the horizontal plane. For a purely vertical or
                    // zero-length edge the cross product is zero, so the quad has no width.
                    Vector3 perpendicular = Vector3.Cross(lineDirection.normalized, Vector3.up);
                    // Half the width goes to each side. lineWidth 4 puts the corners 2 units
                    // either side of the edge.
                    Vector3 offset = perpendicular.normalized * lineWidth * 0.5f;

                    // Four corners of the line quad
                    Vector3 p1 = nodePosition - offset;
                    Vector3 p2 = nodePosition + offset;
                    Vector3 p3 = connectionPosition + offset;
                    Vector3 p4 = connectionPosition - offset;

                    // Add the vertices (4 vertices per line)
                    int startIndex = vertices.Count;
                    vertices.Add(p1);
                    vertices.Add(p2);
                    vertices.Add(p3);
                    vertices.Add(p4);

                    // Add the triangles (2 triangles per line)
                    indices.Add(startIndex);
                    indices.Add(startIndex + 1);
                    indices.Add(startIndex + 2);

                    indices.Add(startIndex);
                    indices.Add(startIndex + 2);
                    indices.Add(startIndex + 3);
                });
            });

            // Create the line mesh
            if (lineMesh != null)
                Destroy(lineMesh);

            lineMesh = new Mesh();
            // 16-bit indices would cap the mesh at 65536 vertices, which is 16384 edges at four
            // vertices each.
            lineMesh.indexFormat = IndexFormat.UInt32;  // Allow for larger vertex counts
            lineMesh.SetVertices(vertices);
            lineMesh.SetIndices(indices.ToArray(), MeshTopology.Triangles, 0);

            // Assign the mesh to the MeshFilter
            meshFilter.mesh = lineMesh;
        }

        public void Cleanup()
        {
            // Clean up the mesh
            if (lineMesh != null)
                Destroy(lineMesh);
        }

        void OnDestroy()
        {
            Cleanup();
        }
    }
}
