using UnityEngine;

namespace Velverix.Utilities {
	public class DebugCircle {
		public Vector3 center;
		public float radius;
		public Color color;
		public float destroyTime = -1;  // -1 if the line is static and is not timed to being destroyed

		/// <summary>
		/// Only the expiry needs clearing; callers overwrite center, radius and color.
		/// </summary>
		public void Reset() {
			destroyTime = -1;
		}
	}
}
