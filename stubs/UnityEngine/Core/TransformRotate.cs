// Stand-in for UnityEngine.Transform.Rotate(axis, angle): turns the transform about an axis of its own by degrees
// (an extension, so the shared Transform file stays as it is).
namespace UnityEngine
{
    public static class TransformRotate
    {
        public static void Rotate(this Transform transform, Vector3 axis, float angle)
        {
            Vector3 unit = axis.normalized;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float sin = Mathf.Sin(half);
            transform.localRotation = transform.localRotation * new Quaternion(unit.x * sin, unit.y * sin, unit.z * sin, Mathf.Cos(half));
        }
    }
}
