/*
 * Queues debug shapes and draws them right after the chosen camera renders. A single instance
 * lives as a component on the debug draw camera and is created lazily by GetPainter. OnPostRender
 * sets one vertex-colored material pass, then draws boxes, lines, circles and spheres in that
 * order. Expired timed entries, and each untimed (-1) entry after its one draw, go back to pooled
 * queues, which the GetEmpty methods hand out again after Reset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Velverix.Utilities {
	public class DebugPainterMono : MonoBehaviour {
        private static Material DebugMaterial;
		private static Camera DebugDrawCamera;

        private Mesh m_lineDrawMesh;
		private Queue<DebugLine> m_emptyDebugLines = new Queue<DebugLine>();
		private Queue<DebugBounds> m_emptyDebugBounds = new Queue<DebugBounds>();
		private Queue<DebugCircle> m_emptyDebugCircles = new Queue<DebugCircle>();
		private List<DebugBounds> m_boundsToDraw = new List<DebugBounds>();
		private List<DebugLine> m_linesToDraw = new List<DebugLine>();
		private List<DebugCircle> m_circlesToDraw = new List<DebugCircle>();
		private List<DebugCircle> m_spheresToDraw = new List<DebugCircle>();

		private List<Vector3> m_lineVertices = new List<Vector3> ();
		private List<int> m_lineIndices = new List<int> ();
		private List<Color> m_lineColors = new List<Color> ();

		/// <summary>
		/// The one shared instance; it is static so every DebugPainter call reaches the same
		/// queues.
		/// </summary>
		private static DebugPainterMono Painter = null;

        /// <summary>
        /// Falls back to Camera.main when no camera was set, then attaches the component to that
        /// camera's GameObject, because OnPostRender is called for scripts on a camera's object.
        /// </summary>
        public static DebugPainterMono GetPainter() {
            if (DebugDrawCamera == null) {
                DebugDrawCamera = Camera.main;
            }
			if (Painter == null) {
                Painter = DebugDrawCamera.gameObject.AddComponent<DebugPainterMono>();
            }
			return Painter;
        }

        public static void SetDebugDrawCamera(Camera camera)
        {
            if (Painter != null)
            {
                // Removing the old component drops its queued shapes and pools; the next
                // GetPainter adds a fresh one to the new camera.
                Destroy(Painter);
                Painter = null;
            }

            DebugDrawCamera = camera;
        }

        public static Camera GetDebugDrawCamera()
        {
            return DebugDrawCamera;
        }

        private static Material GetMaterial() {
            if (DebugMaterial == null) {
				// Built once and shared. The inline shader turns lighting off and binds vertex
				// position and vertex color, so the colors written into the meshes show unlit.
				DebugMaterial = new Material("Shader \"Custom/VertexColored\" {\nCategory {\nTags { \"Queue\"=\"Geometry\" }\nLighting Off\nBindChannels {\nBind \"Color\", color\nBind \"Vertex\", vertex\n}\nSubShader {\nPass \n{\n}\n}\n}\n}");
            }
			return DebugMaterial;
        }

        public void DrawLine(DebugLine debugLine) {
            m_linesToDraw.Add(debugLine);
        }

        public void DrawBounds(DebugBounds debugBounds) {
            m_boundsToDraw.Add(debugBounds);
        }

        public void DrawCircle(DebugCircle debugCircle) {
            m_circlesToDraw.Add(debugCircle);
        }

		public void DrawSphere(DebugCircle debugCircle) {
			m_spheresToDraw.Add(debugCircle);
		}

        /// <summary>
        /// Reset restores only destroyTime, plus rotation and matrix for bounds; callers overwrite
        /// the remaining fields before queuing.
        /// </summary>
        public DebugLine GetEmptyDebugLine() {
			if (m_emptyDebugLines.Count > 0) {
				DebugLine debugLine = m_emptyDebugLines.Dequeue();
				debugLine.Reset();
				return debugLine;
            }
            return new DebugLine();
        }

        public DebugBounds GetEmptyDebugBounds() {
            if (m_emptyDebugBounds.Count > 0) {
                DebugBounds debugBounds = m_emptyDebugBounds.Dequeue();
                debugBounds.Reset();
                return debugBounds;
            }
            return new DebugBounds();
        }

        public DebugCircle GetEmptyDebugCircle() {
            if (m_emptyDebugCircles.Count > 0) {
                DebugCircle debugCircle = m_emptyDebugCircles.Dequeue();
                debugCircle.Reset();
                return debugCircle;
            }
            return new DebugCircle();
        }

        /// <summary>
        /// The line mesh is reused every frame and cleared before each batch.
        /// </summary>
        void Awake() {
            m_lineDrawMesh = new Mesh();
        }

        /// <summary>
        /// SetPass runs once before all four draw groups, because DrawMeshNow draws with whatever
        /// pass is active.
        /// </summary>
        void OnPostRender() {
            GetMaterial().SetPass(0);

            DrawBoxes();
			DrawLines();
            DrawCircles();
			DrawSpheres();
        }

        void DrawLines() {
            m_lineDrawMesh.Clear();
			m_lineIndices.Clear();
			m_lineVertices.Clear();
			m_lineColors.Clear ();

            // Iterating backwards keeps indices valid while entries are removed mid-loop.
            for (int index = m_linesToDraw.Count - 1; index >= 0; --index) {
                DebugLine debugLine = m_linesToDraw[index];
				// Timed lines past their destroyTime are recycled without being drawn.
				if (debugLine.destroyTime > 0 && Time.time > debugLine.destroyTime) {
                    m_linesToDraw.RemoveAt(index);

					m_emptyDebugLines.Enqueue(debugLine);
                    continue;
                }

				m_lineVertices.Add (debugLine.start);
				m_lineVertices.Add (debugLine.end);

				m_lineColors.Add (debugLine.color);
				m_lineColors.Add (debugLine.color);

				// Each line adds two vertices and indexes them as one segment of the Lines
				// topology.
				m_lineIndices.Add (m_lineVertices.Count - 2);
				m_lineIndices.Add (m_lineVertices.Count - 1);

                // Untimed lines are drawn this frame only, then recycled.
                if (debugLine.destroyTime == -1) {
                    m_linesToDraw.RemoveAt(index);

                    m_emptyDebugLines.Enqueue(debugLine);
                }

				// Once the batch holds 64500 vertices (32250 lines), it is drawn and cleared, so
				// the next lines start a new mesh.
				if (m_lineVertices.Count >= 64500) {
					m_lineDrawMesh.vertices = m_lineVertices.ToArray ();
					m_lineDrawMesh.SetIndices (m_lineIndices.ToArray (), MeshTopology.Lines, 0);
					m_lineDrawMesh.colors = m_lineColors.ToArray ();

					Graphics.DrawMeshNow (m_lineDrawMesh, Matrix4x4.identity);
					m_lineDrawMesh.Clear ();
					m_lineIndices.Clear ();
					m_lineVertices.Clear ();
					m_lineColors.Clear ();
				}
            }

			// Draws what remains; the vertices are already in world space, so the matrix is
			// identity.
			if (m_lineVertices.Count > 0) {
				m_lineDrawMesh.vertices = m_lineVertices.ToArray ();
				m_lineDrawMesh.SetIndices (m_lineIndices.ToArray (), MeshTopology.Lines, 0);
				m_lineDrawMesh.colors = m_lineColors.ToArray ();

				Graphics.DrawMeshNow (m_lineDrawMesh, Matrix4x4.identity);
			}
        }

        void DrawBoxes() {
            Matrix4x4 worldMatrix = Matrix4x4.identity;
            Mesh debugMesh = DebugPrimitives.GetDebugBoxMesh();
            for (int index = m_boundsToDraw.Count - 1; index >= 0; --index) {
                DebugBounds debugBounds = m_boundsToDraw[index];

                if (debugBounds.destroyTime > 0 && Time.time > debugBounds.destroyTime) {
                    m_boundsToDraw.RemoveAt(index);

					m_emptyDebugBounds.Enqueue(debugBounds);
                    continue;
                }

				// One mesh serves every box, so the entry's color is passed to it right before
				// each immediate draw.
				DebugPrimitives.SetMeshVertexColor(debugMesh, debugBounds.color);

                // An identity worldMatrix, as the Bounds overload leaves it, means the box is
                // built from bounds center, rotation and bounds size instead.
                if (debugBounds.worldMatrix == Matrix4x4.identity) {
					worldMatrix = Matrix4x4.identity;
					worldMatrix.SetTRS(debugBounds.bounds.center, debugBounds.rotation, debugBounds.bounds.size);
                } else {
                    worldMatrix = debugBounds.worldMatrix;
                }

                Graphics.DrawMeshNow(debugMesh, worldMatrix);

				if (debugBounds.destroyTime == -1) {
					m_boundsToDraw.RemoveAt(index);

					m_emptyDebugBounds.Enqueue(debugBounds);
				}
            }
        }

        void DrawCircles() {
            Matrix4x4 worldMatrix = Matrix4x4.identity;
            Vector3 size = Vector3.one;
            Mesh debugMesh = DebugPrimitives.GetDebugCircle();

            for (int index = m_circlesToDraw.Count - 1; index >= 0; --index) {
                DebugCircle debugCircle = m_circlesToDraw[index];
                if (debugCircle.destroyTime > 0 && Time.time > debugCircle.destroyTime) {
                    m_circlesToDraw.RemoveAt(index);

					m_emptyDebugCircles.Enqueue(debugCircle);
                    continue;
                }

				DebugPrimitives.SetMeshVertexColor(debugMesh, debugCircle.color);

                float diameter = debugCircle.radius * 2;
                size = new Vector3(diameter, diameter, diameter);
                // LookRotation points the mesh's forward axis from the center toward the draw
                // camera, so the circle faces it. Radius 1.5 gives scale 3 on every axis.
                worldMatrix.SetTRS(debugCircle.center, Quaternion.LookRotation((DebugDrawCamera.transform.position - debugCircle.center).normalized), size);
                Graphics.DrawMeshNow(debugMesh, worldMatrix);

                if (debugCircle.destroyTime == -1) {
                    m_circlesToDraw.RemoveAt(index);

					m_emptyDebugCircles.Enqueue(debugCircle);
                }
            }
        }

		void DrawSpheres() {
			Matrix4x4 worldMatrix = Matrix4x4.identity;
			Vector3 size = Vector3.one;
			Mesh debugMesh = DebugPrimitives.GetDebugSphere();

			for (int index = m_spheresToDraw.Count - 1; index >= 0; --index) {
				DebugCircle debugCircle = m_spheresToDraw[index];
				if (debugCircle.destroyTime != -1 && Time.time > debugCircle.destroyTime) {
					m_spheresToDraw.RemoveAt(index);

					// Circles and spheres both return their entries to the same circle pool.
					m_emptyDebugCircles.Enqueue(debugCircle);
					continue;
				}

				DebugPrimitives.SetMeshVertexColor(debugMesh, debugCircle.color);

				// The sphere mesh is scaled by the radius itself, not the diameter used for
				// circles, so radius 1.5 gives scale 1.5.
				size = new Vector3(debugCircle.radius, debugCircle.radius, debugCircle.radius);
				worldMatrix.SetTRS(debugCircle.center, Quaternion.identity, size);
				Graphics.DrawMeshNow(debugMesh, worldMatrix);

				if (debugCircle.destroyTime == -1) {
					m_spheresToDraw.RemoveAt(index);

					m_emptyDebugCircles.Enqueue(debugCircle);
				}
			}
		}
	}
}
