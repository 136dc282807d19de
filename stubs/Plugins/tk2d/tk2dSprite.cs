// Stand-in for 2D Toolkit's tk2dSprite: a sprite sized by its definition in the collection.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
    protected override Bounds LocalBounds()
    {
        return CurrentSprite.bounds;
    }
}
