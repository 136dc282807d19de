// Stand-in for 2D Toolkit's animation library (tk2dSpriteAnimation) and its clips and frames.
using UnityEngine;

public class tk2dSpriteAnimation : Object
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        Loop,
        Once
    }

    public string name = string.Empty;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public float fps = 30f;
    public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimationFrame
{
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;
}
