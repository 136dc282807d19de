/*
 * Slices a crowd texture into a grid of equally sized tk2d sprites and hands out sprite objects
 * made from it. BuildCollection must run first, since every getter reads the sprite collection it
 * creates. Cell 0 is reserved for the center crowd. The other cells are split into a home range
 * and an away range. Each random getter draws from its range without repeats until the range is
 * used up, then refills it.
 */
using UnityEngine;

public class StadiumCrowdBuilder : MonoBehaviour
{
    #region private
    private tk2dSpriteCollectionData m_collectionData = null;

    private int m_numSections = 0;
    private int m_numHomeSections = 0;
    private int m_numAwaySections = 0;

    private System.Collections.Generic.List<int> m_homeCrowdsIndex = new System.Collections.Generic.List<int>();
    private System.Collections.Generic.List<int> m_awayCrowdsIndex = new System.Collections.Generic.List<int>();
    #endregion

    #region public
    /// <summary>
    /// Cells are laid out row by row, left to right, and filling stops after numSections cells even
    /// if the grid has more. Home cells are 1..numHomeSections-1 and away cells are
    /// numHomeSections..numSections-1; for example, 8 sections with 5 home sections give home
    /// {1,2,3,4} and away {5,6,7}.
    /// </summary>
    public void BuildCollection(Texture2D texture, int numSections, int rows, int columns, int numHomeSections)
    {
        m_numSections = numSections;
        m_numHomeSections = numHomeSections - 1;
        m_numAwaySections = m_numSections - numHomeSections;
        
        // Integer division drops any remainder, so a 1024-pixel-wide texture with 3 columns yields
        // 341-pixel cells.
        int cellWidth = texture.width / columns;
        int cellHeight = texture.height / rows;
        
        Rect[] coords = new Rect[numSections];
        string[] sections = new string[numSections];
        Vector2[] anchors = new Vector2[numSections];
        
        int sectionIndex = 0;
        for (int rIndex = 0; rIndex < rows; ++rIndex)
        {
            for (int cIndex = 0; cIndex < columns; ++cIndex)
            {
                sections[sectionIndex] = "crowd_" + sectionIndex;
                coords[sectionIndex] = new Rect(cIndex * cellWidth, rIndex * cellHeight, cellWidth, cellHeight);
                anchors[sectionIndex] = Vector2.zero;
                
                sectionIndex++;
                
                if (sectionIndex >= numSections)
                {
                    break;
                }
            }
            
            if (sectionIndex >= numSections)
            {
                break;
            }
        }
        
        m_collectionData = tk2dSpriteCollectionData.CreateFromTexture(texture, tk2dSpriteCollectionSize.ForTk2dCamera(), sections, coords, anchors);
        //our content is two xs, and we store it in one x, so we *have* to do this...
        m_collectionData.halfTargetHeight = DeviceDefines.Use2xGameAssets() ? 0.25f : 0.5f;
    }
    
    /// <summary>
    /// Called lazily when the home pool is empty; indices start at 1 to keep cell 0 out of the
    /// random draws.
    /// </summary>
    private void FillHomeCrowdIndex()
    {
        for (int i = 0; i < m_numHomeSections; ++i)
        {
            m_homeCrowdsIndex.Add(i + 1);
        }
    }
    
    private void FillAwayCrowdIndex()
    {
        for (int i = 0; i < m_numAwaySections; ++i)
        {
            // Offsets past the home cells, so away index i maps to cell i + numHomeSections as
            // passed to BuildCollection.
            m_awayCrowdsIndex.Add(i + m_numHomeSections + 1);
        }
    }
    
    public tk2dSprite GetCenterCrowd()
    {
        tk2dSprite sprite = new GameObject("CrowdCenter").AddComponent<tk2dSprite>();
        sprite.SetSprite(m_collectionData, 0);
        //register sorting order so it gets selected despite having the same z pos as the crowds...
        sprite.SortingOrder = 8;
        sprite.MakePixelPerfect();
        sprite.gameObject.isStatic = true;
        
        return sprite;
    }
    
    /// <summary>
    /// Picks a random remaining home cell and removes it, so no cell repeats until all have been
    /// handed out. If the home range is empty, as with numHomeSections of 1, it falls back to cell
    /// 0.
    /// </summary>
    public tk2dSprite GetRandomHomeCrowd()
    {
        if (m_homeCrowdsIndex.Count == 0)
        {
            FillHomeCrowdIndex();
        }

        int selectedIndex = 0;
        if (m_homeCrowdsIndex.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, m_homeCrowdsIndex.Count);
            selectedIndex = m_homeCrowdsIndex[randomIndex];
            m_homeCrowdsIndex.RemoveAt(randomIndex);
        }

        return GetSprite(selectedIndex);
    }
    
    /// <summary>
    /// Uses the same draw-without-repeats scheme as the home getter, over the away cells; with no
    /// away cells it returns cell 0.
    /// </summary>
    public tk2dSprite GetRandomAwayCrowd()
    {
        if (m_awayCrowdsIndex.Count == 0)
        {
            FillAwayCrowdIndex();
        }
        
        int selectedIndex = 0;

        if (m_awayCrowdsIndex.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, m_awayCrowdsIndex.Count);
            selectedIndex = m_awayCrowdsIndex[randomIndex];
            m_awayCrowdsIndex.RemoveAt(randomIndex);
        }
        
        return GetSprite(selectedIndex);
    }
    
    /// <summary>
    /// Creates a new GameObject on every call, which the caller then owns; it uses the same sorting
    /// order as the center crowd.
    /// </summary>
    private tk2dSprite GetSprite(int index)
    {
        tk2dSprite sprite = new GameObject("CrowdNormal_" + index).AddComponent<tk2dSprite>();
        sprite.SetSprite(m_collectionData, index);
        sprite.MakePixelPerfect();
        int sortingOrder = 8;
        sprite.SortingOrder = sortingOrder;
      
        sprite.gameObject.isStatic = true;
        
        return sprite;
    }
    #endregion
}
