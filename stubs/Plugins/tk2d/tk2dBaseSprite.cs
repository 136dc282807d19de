// Stand-in for 2D Toolkit's tk2dBaseSprite: a sprite that keeps its collection, sprite id, colour, scale and sorting order and lays its quad into the MeshFilter's mesh; nothing draws.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor
    {
        LowerLeft,
        LowerCenter,
        LowerRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        UpperLeft,
        UpperCenter,
        UpperRight
    }

    [SerializeField] private tk2dSpriteCollectionData m_collection;
    [SerializeField] private int m_spriteId;
    [SerializeField] private Color m_color = Color.white;
    [SerializeField] private Vector3 m_scale = Vector3.one;
    [SerializeField] private int m_sortingOrder;

    // Set: the renderer keeps the material its owner gave it instead of the collection's.
    public bool DisregardMaterialUpdate;

    public tk2dSpriteCollectionData Collection
    {
        get { return m_collection; }
        set { m_collection = value; }
    }

    public int spriteId
    {
        get { return m_spriteId; }
        set { SetSprite(m_collection, value); }
    }

    // The shown sprite's definition; a blank placeholder where the art is missing.
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return m_collection != null ? m_collection.Definition(m_spriteId) : new tk2dSpriteDefinition(); }
    }

    public Color color
    {
        get { return m_color; }
        // Only stored; in tk2d the setter also rewrites the mesh's vertex colours.
        set { m_color = value; }
    }

    public Vector3 scale
    {
        get { return m_scale; }
        set { m_scale = value; UpdateGeometry(); }
    }

    public int SortingOrder
    {
        get { return m_sortingOrder; }
        // Only stored; tk2d also passes it to the renderer's sortingOrder.
        set { m_sortingOrder = value; }
    }

    // A name the collection lacks gets a blank placeholder sprite of that name.
    public void SetSprite(string spriteName)
    {
        if (m_collection == null)
        {
            m_collection = new tk2dSpriteCollectionData();
        }
        // tk2d logs an error for an unknown name and keeps the current sprite instead.
        SetSprite(m_collection, m_collection.IdOrPlaceholder(spriteName));
    }

    public void SetSprite(int newSpriteId)
    {
        SetSprite(m_collection, newSpriteId);
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        m_collection = newCollection;
        m_spriteId = newSpriteId;
        if (!DisregardMaterialUpdate && m_collection != null && m_collection.material != null)
        {
            GetComponent<MeshRenderer>().material = m_collection.material;
        }
        UpdateGeometry();
    }

    // One texel per screen pixel on the tk2d camera, for the collection's target (halfTargetHeight 0.5 is 1:1).
    public void MakePixelPerfect()
    {
        float s = m_collection != null ? 0.5f / m_collection.halfTargetHeight : 1f;
        scale = new Vector3(Mathf.Sign(m_scale.x) * s, Mathf.Sign(m_scale.y) * s, m_scale.z);
    }

    // The sprite's box in local space, scale applied.
    public Bounds GetBounds()
    {
        Bounds local = LocalBounds();
        Vector3 size = Vector3.Scale(local.size, m_scale);
        return new Bounds(Vector3.Scale(local.center, m_scale), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
    }

    protected abstract Bounds LocalBounds();

    protected void UpdateGeometry()
    {
        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter == null)
        {
            return;
        }
        if (filter.mesh == null)
        {
            filter.mesh = new Mesh();
        }
        Bounds b = GetBounds();
        filter.mesh.vertices = new Vector3[]
        {
            new Vector3(b.min.x, b.min.y, 0f), new Vector3(b.max.x, b.min.y, 0f),
            new Vector3(b.min.x, b.max.y, 0f), new Vector3(b.max.x, b.max.y, 0f)
        };
    }

    protected virtual void Awake()
    {
        UpdateGeometry();
    }
}
