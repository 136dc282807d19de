// Stand-in for 2D Toolkit's sprite collections (tk2dSpriteCollectionData, tk2dSpriteDefinition, tk2dSpriteCollectionSize, the editor's tk2dSpriteCollection): named sprite boxes over a texture.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name = string.Empty;
    // The sprite's box in local units around its anchor.
    public Bounds bounds;
}

public class tk2dSpriteCollectionData : Object
{
    public List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();
    public Material material;
    public float halfTargetHeight = 0.5f;

    // Sprites cut from the texture's regions (pixels), each anchored at its point (pixels from the region's lower left).
    public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, string[] names, Rect[] regions, Vector2[] anchors)
    {
        tk2dSpriteCollectionData data = new tk2dSpriteCollectionData();
        data.material = new Material(Shader.Find("tk2d/BlendVertexColor"));
        data.material.mainTexture = texture;
        for (int i = 0; i < names.Length; i++)
        {
            Vector3 extent = new Vector3(regions[i].width, regions[i].height, 0f) * size.unitsPerPixel;
            Vector3 center = extent * 0.5f - new Vector3(anchors[i].x, anchors[i].y, 0f) * size.unitsPerPixel;
            data.spriteDefinitions.Add(new tk2dSpriteDefinition { name = names[i], bounds = new Bounds(center, extent) });
        }
        return data;
    }

    public int GetSpriteIdByName(string name)
    {
        return spriteDefinitions.FindIndex(d => d.name == name);
    }

    internal int IdOrPlaceholder(string name)
    {
        if (GetSpriteIdByName(name) < 0)
        {
            spriteDefinitions.Add(new tk2dSpriteDefinition { name = name });
        }
        return GetSpriteIdByName(name);
    }

    internal tk2dSpriteDefinition Definition(int id)
    {
        return id >= 0 && id < spriteDefinitions.Count ? spriteDefinitions[id] : new tk2dSpriteDefinition();
    }
}

public class tk2dSpriteCollectionSize
{
    internal float unitsPerPixel = 1f;

    // Sizes for a tk2dCamera: one unit per pixel.
    public static tk2dSpriteCollectionSize ForTk2dCamera()
    {
        return new tk2dSpriteCollectionSize();
    }
}

public class tk2dSpriteCollection : Object
{
}
