using UnityEngine;

namespace Velverix.Utilities {
	public class DebugBounds {
		public Bounds bounds;
		public Color color;
		public Quaternion rotation = Quaternion.identity;
		public Matrix4x4 worldMatrix = Matrix4x4.identity;
		public float destroyTime = -1;	// -1 if the line is static and is not timed to being destroyed

		/// <summary>
		/// Returns a pooled instance to identity transforms and no expiry, so nothing from its last
		/// use leaks into the next.
		/// </summary>
		public void Reset() {
			rotation = Quaternion.identity;
			worldMatrix = Matrix4x4.identity;
			destroyTime = -1;
		}
	}
}
