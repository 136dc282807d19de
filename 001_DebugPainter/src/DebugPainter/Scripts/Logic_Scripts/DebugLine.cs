using UnityEngine;

namespace Velverix.Utilities {
    public class DebugLine {
        public Vector3 start, end;
        public Color color;
        public float destroyTime = -1;	// -1 if the line is static and is not timed to being destroyed

		public DebugLine () { }

        /// <summary>
        /// Only the expiry is cleared; callers always set start, end and color.
        /// </summary>
        public void Reset() {
            destroyTime = -1;
        }
    }
}
