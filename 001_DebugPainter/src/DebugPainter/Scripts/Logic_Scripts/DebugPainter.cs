/*
 * Static entry points for queuing debug shapes. Each call fetches the shared DebugPainterMono,
 * takes a recycled or new DebugLine, DebugBounds or DebugCircle, fills it, and hands it to the
 * painter, which draws it after the camera renders. Octagons and rectangles are broken into
 * DrawLine calls. A duration of 0 leaves destroyTime at -1, so the shape is drawn for one frame. A
 * positive duration sets destroyTime to Time.time + duration, so with Time.time 10 and duration 2
 * the shape is drawn every frame until Time.time passes 12.
 */
using UnityEngine;

namespace Velverix.Utilities {
    public static class DebugPainter {
        /// <summary>
        /// All eight vertices end up at distance radius from center, at 45-degree steps, and they
        /// become Vector3 with z = 0 when passed to DrawLine.
        /// </summary>
        public static void DrawOctagon(Vector2 center, float radius, Color color, float duration = 0) {
            Vector2 upperLeft = new Vector2(center.x - radius, center.y - radius);
            Vector2 upperCenter = new Vector2(center.x,         center.y - radius);
            Vector2 upperRight = new Vector2(center.x + radius, center.y - radius);
            Vector2 middleLeft = new Vector2(center.x - radius, center.y);
            Vector2 middleRight = new Vector2(center.x + radius, center.y);
            Vector2 lowerLeft = new Vector2(center.x - radius,  center.y + radius);
            Vector2 lowerCenter = new Vector2(center.x,         center.y + radius);
            Vector2 lowerRight = new Vector2(center.x + radius, center.y + radius);

            // The corner points start at distance radius·√2, and normalizing pulls them onto the
            // circle: with radius 2, offset (-2,-2) becomes about (-1.41,-1.41).
            upperLeft = center + (upperLeft - center).normalized * radius;
            upperRight = center + (upperRight - center).normalized * radius;
            lowerLeft = center + (lowerLeft - center).normalized * radius;
            lowerRight = center + (lowerRight - center).normalized * radius;

            DrawLine(upperLeft, upperCenter, color, duration);
            DrawLine(upperCenter, upperRight, color, duration);
            DrawLine(upperRight, middleRight, color, duration);
            DrawLine(middleRight, lowerRight, color, duration);
            DrawLine(lowerRight, lowerCenter, color, duration);
            DrawLine(lowerCenter, lowerLeft, color, duration);
            DrawLine(lowerLeft, middleLeft, color, duration);
            DrawLine(middleLeft, upperLeft, color, duration);
        }

        public static void DrawCircle(Vector2 center, float radius, Color color, float duration = 0) {
            DebugPainterMono painter = DebugPainterMono.GetPainter();
            DebugCircle debugCircle = painter.GetEmptyDebugCircle();

            debugCircle.center = center;
            debugCircle.radius = radius;
            debugCircle.color = color;

            if (duration != 0) {
                debugCircle.destroyTime = Time.time + duration;
            }
            
            painter.DrawCircle(debugCircle);
        }

		/// <summary>
		/// Uses the transform position and the collider's radius as stored, so the collider's
		/// center offset and the transform's scale do not enter the sphere.
		/// </summary>
		public static void DrawSphere (SphereCollider collider, Color color, float duration = 0) {
			DrawSphere (collider.transform.position, collider.radius, color, duration);
		}

		public static void DrawSphere(Vector3 center, float radius, Color color, float duration = 0) {
			DebugPainterMono painter = DebugPainterMono.GetPainter();
			DebugCircle debugCircle = painter.GetEmptyDebugCircle();

			debugCircle.center = center;
			debugCircle.radius = radius;
			debugCircle.color = color;

			if (duration != 0) {
				debugCircle.destroyTime = Time.time + duration;
			}

			// Spheres share the circle pool and entry type, but go to a separate list drawn with
			// the sphere mesh.
			painter.DrawSphere(debugCircle);
		}

        /// <summary>
        /// Here yMin is taken as the top edge, and the four edges are queued as separate lines with
        /// the same color and duration.
        /// </summary>
        public static void DrawRect(Rect rectangle, Color color, float duration = 0) {
            Vector2 topLeft = new Vector2(rectangle.xMin, rectangle.yMin);
            Vector2 topRight = new Vector2(rectangle.xMax, rectangle.yMin);
            Vector2 bottomLeft = new Vector2(rectangle.xMin, rectangle.yMax);
            Vector2 bottomRight = new Vector2(rectangle.xMax, rectangle.yMax);

            DrawLine(topLeft, topRight, color, duration);
            DrawLine(topRight, bottomRight, color, duration);
            DrawLine(bottomRight, bottomLeft, color, duration);
            DrawLine(bottomLeft, topLeft, color, duration);
        }

        /// <summary>
        /// Setting this destroys the current painter component, so anything already queued is
        /// dropped, and the next draw call builds a new painter on the new camera.
        /// </summary>
        public static Camera Camera {
            get {
                return DebugPainterMono.GetDebugDrawCamera();
            }
            set {
                DebugPainterMono.SetDebugDrawCamera(value);
            }
        }

		public static void DrawBounds (BoxCollider collider, Color color, float duration = 0, Camera camera = null) {
			// Shapes whose world bounds fall wholly outside the given camera's frustum, or
			// Camera.main's when none is given, are never queued.
			Plane[] planes = GeometryUtility.CalculateFrustumPlanes ((camera == null) ? Camera.main : camera);

			if (!GeometryUtility.TestPlanesAABB (planes, collider.bounds)) {	// no need to draw collider if it is out of the scene
				return;
			}

			DebugPainterMono painter = DebugPainterMono.GetPainter();
			DebugBounds debugBounds = painter.GetEmptyDebugBounds();

			debugBounds.bounds = collider.bounds;
			debugBounds.bounds.size = collider.transform.lossyScale;
			// This matrix folds the collider's center offset and size into its transform; when it
			// is not identity, DrawBoxes draws with it and ignores bounds and rotation.
			debugBounds.worldMatrix = collider.transform.localToWorldMatrix * Matrix4x4.TRS (collider.center, Quaternion.identity, collider.size);
			debugBounds.rotation = collider.transform.rotation;

			debugBounds.color = color;

			if (duration != 0) {
				debugBounds.destroyTime = Time.time + duration;
			}

			painter.DrawBounds(debugBounds);
		}

        /// <summary>
        /// Culls against Camera.main rather than the debug draw camera. Rotation and worldMatrix
        /// keep their Reset identity, so DrawBoxes builds the box from bounds.center and
        /// bounds.size alone.
        /// </summary>
        public static void DrawBounds(Bounds bounds, Color color, float duration = 0) {
			Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
			if (!GeometryUtility.TestPlanesAABB(planes, bounds)) {  // no need to draw collider if it is out of the scene
                return;
            }

            DebugPainterMono painter = DebugPainterMono.GetPainter();
            DebugBounds debugBounds = painter.GetEmptyDebugBounds();

            debugBounds.bounds = bounds;

            debugBounds.color = color;

            if (duration != 0) {
                debugBounds.destroyTime = Time.time + duration;
            }

            painter.DrawBounds(debugBounds);
        }

        /// <summary>
        /// Start and end are taken as world-space points, since DrawLines puts them into one line
        /// mesh drawn with an identity matrix.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) {
			DebugPainterMono painter = DebugPainterMono.GetPainter();
			DebugLine debugLine = painter.GetEmptyDebugLine();

			debugLine.start = start;
			debugLine.end = end;

            debugLine.color = color;

            if (duration != 0) {
                debugLine.destroyTime = Time.time + duration;
			}

			painter.DrawLine(debugLine);
        }
    }
}
