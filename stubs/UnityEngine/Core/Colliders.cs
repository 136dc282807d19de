// Stand-in for UnityEngine's colliders, Renderer and Rigidbody: components that keep their values (no physics).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            // Ignores the transform's rotation in this stub; Unity's bounds grow to enclose a
            // rotated box.
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }
    }

    public class Rigidbody : Component
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }
}
