/*
 * Builds white line-topology meshes for debug drawing: a unit wire cube, a circle and a sphere
 * made of three rings. Each mesh is built on its first request and kept in a static field, so
 * later calls return that same instance. The circle and the sphere share one generator that emits
 * the circle as separate segment pairs. Each builder ends by painting every vertex white through
 * the vertex-color helper.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Velverix.Utilities
{ 
    public static class DebugPrimitives
    {
        /// <summary>
        /// Overwrites every vertex color with one value. The colors array read from the mesh has to
        /// be assigned back to mesh.colors for the change to take effect. When its length does not
        /// match vertexCount, for example on a mesh that has no colors yet, it is replaced by a new
        /// array of the right size.
        /// </summary>
        public static void SetMeshVertexColor(Mesh mesh, Color color)
        {
            Color[] colors = mesh.colors;

            if (colors.Length != mesh.vertexCount)
            {
                colors = new Color[mesh.vertexCount];
            }
            
            for (int i = 0; i < mesh.vertexCount; i++)
            {
                colors[i] = color;
            }
            mesh.colors = colors;
        }

        /// <summary>
        /// Cached cube. Every caller receives this same instance, so a change made to the returned
        /// mesh shows up wherever it is drawn.
        /// </summary>
        private static Mesh BoxMesh = null;
        public static Mesh GetDebugBoxMesh()
        {
            // Built once: a unit cube centered on the origin, with every corner at ±0.5 on each
            // axis.
            if(BoxMesh == null)
            {
                Vector3 boxOrigin = Vector3.zero;
                Vector3 halfSize = Vector3.one * 0.5f;
                BoxMesh = new Mesh();
                /*
                 *       4 ------ 5
                 *      /|       /|
                 *     0 ------ 1 |
                 *     | 7 -----|-6
                 *     |/       |/
                 *     3 ------ 2
                 */
                BoxMesh.vertices = new Vector3[]        // Corner vertices
                {
                    // Back
                    new Vector3(boxOrigin.x - halfSize.x, boxOrigin.y + halfSize.y, boxOrigin.z - halfSize.z),  // TL
                    new Vector3(boxOrigin.x + halfSize.x, boxOrigin.y + halfSize.y, boxOrigin.z - halfSize.z),  // TR
                    new Vector3(boxOrigin.x + halfSize.x, boxOrigin.y - halfSize.y, boxOrigin.z - halfSize.z),  // BR
                    new Vector3(boxOrigin.x - halfSize.x, boxOrigin.y - halfSize.y, boxOrigin.z - halfSize.z),  // BL

                    // Front
                    new Vector3(boxOrigin.x - halfSize.x, boxOrigin.y + halfSize.y, boxOrigin.z + halfSize.z),  // TL
                    new Vector3(boxOrigin.x + halfSize.x, boxOrigin.y + halfSize.y, boxOrigin.z + halfSize.z),  // TR
                    new Vector3(boxOrigin.x + halfSize.x, boxOrigin.y - halfSize.y, boxOrigin.z + halfSize.z),  // BR
                    new Vector3(boxOrigin.x - halfSize.x, boxOrigin.y - halfSize.y, boxOrigin.z + halfSize.z),  // BL
                };
                // Twelve edges as index pairs, 24 indices in all. Four run around the z = -0.5
                // face, four around z = +0.5, and four join matching corners; for example, 0-4
                // joins the back top-left corner to the front top-left corner.
                List<int> indices = new List<int>
                {
                    0, 1, // Back
                    1, 2,
                    2, 3,
                    3, 0,

                    4, 5, // Front
                    5, 6,
                    6, 7,
                    7, 4,

                    0, 4, // Back - front connections
                    1, 5, 
                    2, 6,
                    3, 7,
                };
                // With line topology, each consecutive index pair is drawn as one segment in
                // submesh 0. The vertices are assigned first so that every index is in range.
                BoxMesh.SetIndices(indices.ToArray(), MeshTopology.Lines, 0);
                // Colors are set after the vertices so the helper sizes its array to all 8
                // corners.
                SetMeshVertexColor(BoxMesh, Color.white);

                return BoxMesh;
            }
            return BoxMesh;
        }

        private static Mesh CircleMesh;
        public static Mesh GetDebugCircle()
        {
            if (CircleMesh == null)
            {
                CircleMesh = new Mesh();

                List<Vector3> vertices = new List<Vector3>();
                List<int> indices = new List<int>();
                // Fills one circle of radius 0.5 in the XY plane; the generator's Vector2 points
                // widen to Vector3 with z = 0.
                GetCircleMeshData(vertices, indices);
                CircleMesh.vertices = vertices.ToArray();
                CircleMesh.SetIndices(indices.ToArray(), MeshTopology.Lines, 0);
                
                SetMeshVertexColor(CircleMesh, Color.white);
            }
            return CircleMesh;
        }

        private static Mesh SphereMesh;
        /// <summary>
        /// Approximates a sphere with three rings of radius 0.5, one each in the XY, XZ and YZ
        /// planes.
        /// </summary>
        public static Mesh GetDebugSphere()
        {
            if (SphereMesh == null)
            {
                SphereMesh = new Mesh();

                List<Vector3> vertices = new List<Vector3>();
                List<int> indices = new List<int>();

                List<Vector3> tmpVertices = new List<Vector3>();
                List<int> tmpIndices = new List<int>();
                GetCircleMeshData(tmpVertices, tmpIndices);
                vertices.AddRange(tmpVertices);
                indices.AddRange(tmpIndices);

                // Second ring: the first ring's points are moved into the XZ plane as (x, 0, y).
                // tmpVertices already holds its segments as consecutive pairs, so appending one
                // index per vertex in order keeps every pair a segment.
                foreach (Vector3 vertex in tmpVertices)
                {
                    Vector3 v = new Vector3(vertex.x, 0.0f, vertex.y);
                    vertices.Add(v);
                    indices.Add(vertices.Count-1);
                }

                // Third ring: the circle's x is moved onto z, which places the ring in the YZ
                // plane.
                foreach (Vector3 vertex in tmpVertices)
                {
                    Vector3 v = new Vector3(0.0f, vertex.y, vertex.x);
                    vertices.Add(v);
                    indices.Add(vertices.Count-1);
                }

                SphereMesh.vertices = vertices.ToArray();
                SphereMesh.SetIndices(indices.ToArray(), MeshTopology.Lines, 0);

                SetMeshVertexColor(SphereMesh, Color.white);
            }
            return SphereMesh;
        }

        /// <summary>
        /// Appends one circle as independent segments. Each step adds the previous and current
        /// points as two new vertices plus their two indices, so points are duplicated rather than
        /// shared. The angle starts at 0 and advances by 2π/72 (5 degrees) for as long as it stays
        /// at or below 2π.
        /// </summary>
        public static void GetCircleMeshData(List<Vector3> vertices, List<int> indices)
        {
            Vector2 origin        = Vector2.zero;

            float radius = 0.5f;
            float degree = 0.0f;
            float diff = 2.0f * Mathf.PI / 72f;

            Vector2 tmpVertex = Vector2.zero;
            Vector2 prevVertex = Vector2.zero;
            while (degree <= 2.0f * Mathf.PI)
            {
                tmpVertex.x = origin.x + radius * Mathf.Cos(degree);
                tmpVertex.y = origin.y + radius * Mathf.Sin(degree);

                // No segment is added on the first pass, because prevVertex is still zero. No
                // point on a circle of radius 0.5 around the origin is zero, so only that first
                // pass is skipped.
                if (prevVertex != Vector2.zero)
                {
                    vertices.Add(prevVertex);
                    vertices.Add(tmpVertex);
                    indices.Add(vertices.Count - 2);
                    indices.Add(vertices.Count - 1);
                }
                prevVertex = tmpVertex;
                degree += diff;
            }
        }
    }
}
