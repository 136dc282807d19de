/*
 * Resizes the width of tiled pavement sprites to reach an edge of a given rectangle, choosing the
 * edge from each sprite's anchor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StadiumPavement : MonoBehaviour
{
    [Serializable]
    public class PavementSprite
    {
        /// <summary>
        /// Must be set on every entry flagged to stretch; its anchor decides which length it takes.
        /// </summary>
        public tk2dTiledSprite pavementSprite = null;
        public bool shouldStretch = false;
    }

    public List<PavementSprite> m_pavementSprites = new List<PavementSprite>();

    /// <summary>
    /// Only entries flagged shouldStretch change, and only dimensions.x changes while dimensions.y
    /// is kept. Center anchors take the rectangle's full height. Sprites with other anchors are
    /// left unchanged.
    /// </summary>
    public void Stretch(Rect totalBounds)
    {
        foreach (PavementSprite pavementSprite in m_pavementSprites)
        {
            if (pavementSprite.shouldStretch)
            {
                if (pavementSprite.pavementSprite.anchor == tk2dBaseSprite.Anchor.MiddleCenter || pavementSprite.pavementSprite.anchor == tk2dBaseSprite.Anchor.UpperCenter || pavementSprite.pavementSprite.anchor == tk2dBaseSprite.Anchor.LowerCenter)
                {
                    pavementSprite.pavementSprite.dimensions = new Vector2(totalBounds.height, pavementSprite.pavementSprite.dimensions.y);
                }
                else if (pavementSprite.pavementSprite.anchor == tk2dBaseSprite.Anchor.MiddleLeft || pavementSprite.pavementSprite.anchor == tk2dBaseSprite.Anchor.UpperLeft || pavementSprite.pavementSprite.anchor == tk2dBaseSprite.Anchor.LowerLeft)
                {
                    // Left-anchored sprites span from their y position down to yMin when
                    // unrotated, or up to yMax when rotated. Abs keeps the length positive if the
                    // sprite lies outside the rectangle.
                    if (pavementSprite.pavementSprite.transform.rotation != Quaternion.identity)
                        pavementSprite.pavementSprite.dimensions = new Vector2(Mathf.Abs(totalBounds.yMax - pavementSprite.pavementSprite.transform.position.y), pavementSprite.pavementSprite.dimensions.y);
                    else
                        pavementSprite.pavementSprite.dimensions = new Vector2(Mathf.Abs(pavementSprite.pavementSprite.transform.position.y - totalBounds.yMin), pavementSprite.pavementSprite.dimensions.y);
                }
                else if (pavementSprite.pavementSprite.anchor == tk2dBaseSprite.Anchor.MiddleRight || pavementSprite.pavementSprite.anchor == tk2dBaseSprite.Anchor.UpperRight || pavementSprite.pavementSprite.anchor == tk2dBaseSprite.Anchor.LowerRight)
                {
                    // Right-anchored sprites reverse the left case: rotated ones reach yMin and
                    // unrotated ones reach yMax.
                    if (pavementSprite.pavementSprite.transform.rotation != Quaternion.identity)
                        pavementSprite.pavementSprite.dimensions = new Vector2(Mathf.Abs(pavementSprite.pavementSprite.transform.position.y - totalBounds.yMin), pavementSprite.pavementSprite.dimensions.y);
                    else
                        pavementSprite.pavementSprite.dimensions = new Vector2(Mathf.Abs(totalBounds.yMax - pavementSprite.pavementSprite.transform.position.y), pavementSprite.pavementSprite.dimensions.y);
                }
            }
        }
    }    
}
