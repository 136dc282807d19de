/*
 * Renders stadium crowd sections into one texture atlas. For each section, pooled spectator and
 * empty-seat sprites are laid out in a grid. An orthographic camera then renders them into a
 * square power-of-two RenderTexture, and the centred region is copied into one cell of a
 * Texture2D. Generate runs two phases, home team then away team, and rebuilds randomly tinted
 * crowd materials from each team's colours plus random skin and hair. CreateCrowd recycles and
 * re-places the pooled sprites for every section. DoneWithGeneration must follow Generate; it
 * destroys the pools, materials, render target, camera object and this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Velverix.Utilities;

public class StadiumCrowdGenerator : MonoBehaviour
{
#pragma warning disable 649
    /// <summary>
    /// Nominal sprite size in pixels, used only to size the output cells; layout spacing uses the
    /// measured m_spriteSize instead.
    /// </summary>
    public Vector2 m_baseSpriteSize = Vector2.zero;

    /// <summary>
    /// Multipliers on the step between columns and rows; values below 1 make neighbouring sprites
    /// overlap.
    /// </summary>
    public float m_columnScaleFactor = 1f;
    public float m_rowScaleFactor = 1f;
    
    public tk2dSprite m_spritePrefab;
    public tk2dSprite m_seatSpritePrefab;
    
    public SpriteKit m_spriteKit;
    public Material m_crowdMaterial;

    public int m_numSpectatorSprites;
    public int m_numSeatSprites;

    /// <summary>
    /// Measured in Generate from one pixel-perfect spectator sprite and used by CreateCrowd as the
    /// grid step.
    /// </summary>
    private Vector2 m_spriteSize = Vector2.zero;

    public Camera m_renderCamera;
    
    private List<Material> m_crowdMaterials = new List<Material>();
    private Color m_seatColor = Color.white;
#pragma warning restore 649

    private List<ColorDefinition> m_hairColors;
    private List<ColorDefinition> m_skinColors;
    
    private ObjectPool<tk2dSprite> m_spritePool;
    private ObjectPool<tk2dSprite> m_seatSpritePool;

    /// <summary>
    /// Shared colour map: filled with team colours, then given Boots, Skin and Hair entries by
    /// CreateCrowdMaterials.
    /// </summary>
    private Dictionary<ESpriteKitColorType, ColorDefinition> m_colorDictionary = new Dictionary<ESpriteKitColorType,ColorDefinition>();

    /// <summary>
    /// firstSectionIgnoreRange holds four values: first row, last row, first column and last
    /// column. They apply only to the first section rendered. The last value passed to onDone is
    /// numSections minus numSectionsPerTeam, which equals the number of home sections.
    /// </summary>
    public void Generate(FullTeamData homeTeam, FullTeamData awayTeam, int numSectionsPerTeam, int numRows, int numColumns, bool shiftOddRows, 
        int numMaterials, float fullSeatsPercentage, bool addSpectatorSeat, Color seatColor, int[] firstSectionIgnoreRange, Action<Texture2D, int, int, int> onDone)
    {
        m_seatColor = seatColor;

        m_hairColors = ColorSettings.Current.HairColors.Values.ToList();
        m_skinColors = ColorSettings.Current.SkinColors.Values.ToList();      

        if (m_hairColors.Count == 0 || m_skinColors.Count == 0)
        {
            throw new UnityException("Must have skin or hair colors!");
        }

        if (firstSectionIgnoreRange == null || firstSectionIgnoreRange.Length != 4)
        {
            throw new UnityException("Can not use first section ignore without correct range values!");
        }

        // Pools from an earlier call are destroyed so repeated generation does not leave old
        // sprites in the scene.
        if (m_spritePool != null)
        {
            m_spritePool.DestroyObjects();
            m_spritePool = null;
        }

        if (m_seatSpritePool != null)
        {
            m_seatSpritePool.DestroyObjects();
            m_seatSpritePool = null;
        }

        m_spritePrefab.DisregardMaterialUpdate = true;
        m_spritePrefab.GetComponent<Renderer>().material = m_crowdMaterial;
        m_spritePool = new ObjectPool<tk2dSprite>(m_spritePrefab, numRows * numColumns, null);

        m_seatSpritePool = new ObjectPool<tk2dSprite>(m_seatSpritePrefab, numRows * numColumns, null);

        // One sample spectator is fetched only to measure its pixel-perfect bounds, then returned
        // to the pool.
        tk2dSprite spr = m_spritePool.FetchObject(null);
        spr.SetSprite(GetRandomSpriteName(true, 1));
        spr.MakePixelPerfect();
        m_spriteSize = spr.GetBounds().size;
		m_spritePool.RecycleObject(spr);

        // Cell width is columns × base width × column scale, halved without 2x assets; 20 columns
        // of 32 at scale 0.8 with 2x assets gives 512. Height adds base.y × (1 − rowScale) when
        // rows overlap, so the top row's uncovered part fits: 10 rows of 32 at 0.5 gives 160 + 16
        // = 176.
        int renderWidth = Mathf.RoundToInt(numColumns * m_baseSpriteSize.x * m_columnScaleFactor * (DeviceDefines.Use2xGameAssets() ? 1f : 0.5f));
        int renderHeight = Mathf.RoundToInt(((numRows * m_baseSpriteSize.y * m_rowScaleFactor) + (m_rowScaleFactor < 1f ? m_baseSpriteSize.y * (1f - m_rowScaleFactor) : 0f)) * (DeviceDefines.Use2xGameAssets() ? 1f : 0.5f));

        int renderPow2W = Mathf.NextPowerOfTwo(renderWidth);
        int renderPow2H = Mathf.NextPowerOfTwo(renderHeight);
        // The render target is square on the larger power of two: 512×176 gives 512 and 256, so a
        // 512×512 target.
        int renderPow2Size = renderPow2W > renderPow2H ? renderPow2W : renderPow2H;

        RenderTexture rt = new RenderTexture(renderPow2Size, renderPow2Size, 16, RenderTextureFormat.ARGB32);
        rt.filterMode = FilterMode.Point;
        rt.wrapMode = TextureWrapMode.Clamp;
        m_renderCamera.targetTexture = rt;
        m_renderCamera.aspect = 1f;

        // Sections are twice the per-team count plus one, plus one more when that count is 2 or 3.
        // For example, 1 gives 3, 3 gives 8 and 4 gives 9. The layout stops at 9, so a count of 5
        // or more throws.
        bool hasAwayExtraSection = numSectionsPerTeam >= 2 && numSectionsPerTeam <= 3;
        int numSections = numSectionsPerTeam * 2 + 1 + (hasAwayExtraSection ? 1 : 0);

        int numTextureRows = 0, numTextureColumns = 0;
        CalculateBestTexureLayout(numSections, out numTextureColumns, out numTextureRows);

        if (numTextureColumns * numTextureRows < numSections)
        {
            throw new UnityException("Too few texture row/columns compared to sections!");
        }

        Texture2D texture = new Texture2D(renderWidth * numTextureColumns, renderHeight * numTextureRows, TextureFormat.ARGB32, false);
        texture.filterMode = m_renderCamera.targetTexture.filterMode;
        texture.wrapMode = m_renderCamera.targetTexture.wrapMode;

        int textureX = 0, textureY = 0;

        int sectionCount = 0;
        for (int phase = 0; phase < 2; ++phase)
        {
            FullTeamData currTeamData = phase == 0 ? homeTeam : awayTeam;
            // Cleared per team so earlier colours do not carry over, and so the Add of Boots in
            // CreateCrowdMaterials finds no existing key.
            m_colorDictionary.Clear();
            TeamManager.Instance.GetSpriteKitTeamColors(currTeamData, phase == 0, false, m_colorDictionary);

            if (numMaterials > 0)
            {
                CreateCrowdMaterials(numMaterials);
            }
            else
            {
                throw new UnityException("Number of crowd materials can not be zero or less!");
            }

            int iterationOffset = 0;

            // We have an odd number of sections, the home-team spectators get the extra ones...
            if (phase == 0)
            {
                // The home phase takes the extra sections: with 2 per team it renders 4 and away
                // renders 2, together matching numSections of 6.
                iterationOffset = 1 + (hasAwayExtraSection ? 1 : 0);
            }

            for (int i = 0; i < numSectionsPerTeam + iterationOffset; ++i)
            {
                // Only the very first section, the first home one, gets the ignore range.
                Bounds bounds = CreateCrowd(numRows, numColumns, shiftOddRows, fullSeatsPercentage, addSpectatorSeat, sectionCount == 0 ? firstSectionIgnoreRange : null);

                // Extents are half-sizes, matching orthographicSize as half the view height. With
                // aspect 1 the larger half-extent is used, scaled by the power-of-two-to-cell
                // ratio so the crowd fills about renderWidth × renderHeight pixels at the target's
                // centre.
                float height = bounds.extents.y + 0f;
                float width = bounds.extents.x + 0f;

                Vector3 boundsCenter = bounds.center;
                // The camera is placed in front of the sprites on the z axis, centred on the
                // section.
                boundsCenter.z = -10f;

                m_renderCamera.transform.position = boundsCenter;
                m_renderCamera.orthographicSize = height > width ? height * ((float)renderPow2H / (float)renderHeight) : width * ((float)renderPow2W / (float)renderWidth);
                m_renderCamera.Render();

                // ReadPixels reads from the active RenderTexture, so the target must be active
                // before the copy.
                RenderTexture.active = rt;

                // The destination row is flipped because texture rows start at the bottom;
                // textureY 0 therefore fills the top row of cells.
                texture.ReadPixels(new Rect((rt.width - renderWidth) * 0.5f, (rt.height - renderHeight) * 0.5f, renderWidth, renderHeight), textureX * renderWidth, (numTextureRows - 1 - textureY) * renderHeight);
                
                //move position
                textureX++;

                // Cells fill left to right, then wrap to the next row.
                if (textureX == numTextureColumns)
                {
                    textureX = 0;
                    textureY++;
                }

                sectionCount++;
            }
        }

        RenderTexture.active = null;

        // Apply uploads the ReadPixels writes so the atlas holds them before onDone receives it.
        texture.Apply();
        onDone(texture, numTextureRows, numTextureColumns, numSections - numSectionsPerTeam);
    }

    /// <summary>
    /// The pools are nulled here, so a second call without a new Generate would fail. Because this
    /// also destroys the camera object and this game object, the generator cannot be reused.
    /// </summary>
    public void DoneWithGeneration()
    {
        m_spritePool.DestroyObjects();
		m_spritePool = null;

        m_seatSpritePool.DestroyObjects();
        m_seatSpritePool = null;

        foreach (Material mat in m_crowdMaterials)
        {
            Destroy(mat);
        }

        m_crowdMaterials.Clear();

        Destroy(m_renderCamera.targetTexture);
        Destroy(m_renderCamera.gameObject);
        Destroy(gameObject);
    }
    
    /// <summary>
    /// Returns the combined renderer bounds of the spectator or empty-seat sprite at each filled
    /// cell; the extra seats under spectators are not added.
    /// </summary>
    private Bounds CreateCrowd(int numRows, int numColumns, bool shiftOddRows, float fullSeatsPercentage, bool addSpectatorSeat, int[] ignoreAtRange)
    {
        m_spritePool.RecylceAllObjects();
        m_seatSpritePool.RecylceAllObjects();

        m_renderCamera.orthographicSize = 1f;
        
        int totalCount = numRows * numColumns;

        int numColumnIterations = 0, currColumnIndex = 0;
        Bounds crowdBounds = new Bounds();
        // Row 0 sits at y 0 and each later row is placed higher.
        Vector2 pos = new Vector3(0f, 0f);

        for (int rowIndex = 0; rowIndex < numRows; ++rowIndex)
        {
            bool hasCheckedIgnoreRange = ignoreAtRange != null && rowIndex >= ignoreAtRange[0] && rowIndex <= ignoreAtRange[1];

            // Shifted odd rows start half a sprite to the right, place one fewer sprite and count
            // from column 1.
            if (shiftOddRows && rowIndex % 2 == 1)
            {
                numColumnIterations = numColumns - 1;
                pos.x = m_spriteSize.x / 2f;
                currColumnIndex = 1;
            }
            else
            {
                numColumnIterations = numColumns;
                pos.x = 0f;
                currColumnIndex = 0;
            }

            for (int columnIndex = 0; columnIndex < numColumnIterations; ++columnIndex)
            {
                //skip the section conntaining the goal
                bool ignoreSection = hasCheckedIgnoreRange && columnIndex >= (ignoreAtRange[2] - currColumnIndex) && columnIndex <= ignoreAtRange[3];

                if (!ignoreSection)
                {
                    // A percentage of about 1 fills every seat without drawing a random number.
                    bool isFullSeat = Mathf.Approximately(fullSeatsPercentage, 1f) || UnityEngine.Random.Range(0f, 1f) < fullSeatsPercentage;

                    // Always start out with a spectator seat/full view...
                    tk2dSprite seatSprite = isFullSeat ? m_spritePool.FetchObject(null) : m_seatSpritePool.FetchObject(null);
                    // Rows lower in the grid sort higher, with random jitter inside a band. For
                    // 10×20, row 0 gets 200–219 and row 1 gets 180–199, so the bands never
                    // overlap. Empty seats use −1 and stay behind.
                    seatSprite.SortingOrder = isFullSeat ? totalCount - (rowIndex * numColumns) + UnityEngine.Random.Range(0, numColumns) : -1;
                    seatSprite.color = isFullSeat ? Color.white : m_seatColor;
                    seatSprite.name = string.Format("Sprite-{0}:{1}", rowIndex, columnIndex);
                    seatSprite.transform.localPosition = pos;

                    if (isFullSeat)
                    {
                        seatSprite.DisregardMaterialUpdate = true;
                        seatSprite.GetComponent<Renderer>().material = GetRandomCrowdMaterial();
                    }

                    // Integer Random.Range excludes its maximum, so the index falls in 0 to
                    // numSprites − 1.
                    seatSprite.SetSprite(GetRandomSpriteName(isFullSeat, isFullSeat ? m_numSpectatorSprites : m_numSeatSprites));
                    seatSprite.MakePixelPerfect();
                    crowdBounds.Encapsulate(seatSprite.GetComponent<MeshRenderer>().bounds);

                    // The seat uses the same position with sorting order −1, so it draws under the
                    // spectator.
                    if (addSpectatorSeat && isFullSeat)
                    {
                        // Add spectator seat...
                        seatSprite = m_seatSpritePool.FetchObject(null);
                        seatSprite.name = string.Format("Sprite-{0}:{1}-s", rowIndex, columnIndex);
                        seatSprite.color = m_seatColor;
                        seatSprite.transform.localPosition = pos;
                        seatSprite.SortingOrder = -1;
                        seatSprite.SetSprite(GetRandomSpriteName(false, m_numSeatSprites));
                        seatSprite.MakePixelPerfect();
                    }
                }

                // The position advances even for skipped cells, so gaps keep the grid aligned.
                pos.x += m_spriteSize.x * m_columnScaleFactor;
            }

            pos.y += m_spriteSize.y * m_rowScaleFactor;
        }
        
        return crowdBounds;
    }

    /// <summary>
    /// Maps a section count to a grid with at least that many cells, e.g. 7 gives 4×2; above 9 it
    /// throws.
    /// </summary>
    private void CalculateBestTexureLayout(int size, out int numX, out int numY)
    {
        if (size == 1)
        {
            numX = 1;
            numY = 1;
        }
        else if (size == 2)
        {
            numX = 2;
            numY = 1;
        }
        else if (size == 3 || size == 4)
        {
            numX = 2;
            numY = 2;
        }
        else if (size == 5 || size == 6)
        {
            numX = 3;
            numY = 2;
        }
        else if (size == 7 || size == 8)
        {
            numX = 4;
            numY = 2;
        }
        else if (size == 9)
        {
            numX = 3;
            numY = 3;
        }
        else
        {
            throw new UnityException("Does not support more then 9 in size...");
        }
    }
    
    private void CreateCrowdMaterials(int amount)
    {
        // Boots get one random skin colour per call, shared by every material built below.
        m_colorDictionary.Add(ESpriteKitColorType.Boots, m_skinColors[UnityEngine.Random.Range(0, m_skinColors.Count)]);
        
        foreach (Material mat in m_crowdMaterials)
        {
            // Materials from the previous phase are destroyed immediately before the list is
            // rebuilt.
            DestroyImmediate(mat);
        }

        m_crowdMaterials.Clear();
        
        for (int i = 0; i < amount; ++i)
        {
            Material crowdMat = new Material(m_crowdMaterial);

            ColorDefinition skinDef = m_skinColors[UnityEngine.Random.Range(0, m_skinColors.Count)];
            ColorDefinition hairDef = m_hairColors[UnityEngine.Random.Range(0, m_hairColors.Count)];

            // Skin and Hair are overwritten on every iteration, so each material gets its own
            // random pair.
            if (m_colorDictionary.ContainsKey(ESpriteKitColorType.Skin))
            {
                m_colorDictionary[ESpriteKitColorType.Skin] = skinDef;
            }
            else
            {
                m_colorDictionary.Add(ESpriteKitColorType.Skin, skinDef);
            }

            if (m_colorDictionary.ContainsKey(ESpriteKitColorType.Hair))
            {
                m_colorDictionary[ESpriteKitColorType.Hair] = hairDef;
            }
            else
            {
                m_colorDictionary.Add(ESpriteKitColorType.Hair, hairDef);
            }
            
            // Each material gets its own palette texture built from the current colour map, paired
            // with the kit's body texture.
            Texture2D paletteTex = PaletteColorizer.CreatePalette(m_spriteKit.Palette, m_colorDictionary);
            crowdMat.SetTexture("_MainTex", m_spriteKit.BodyTexture);
            crowdMat.SetTexture("_PaletteTex", paletteTex);
            
            m_crowdMaterials.Add(crowdMat);
        }
    }
    
    private Material GetRandomCrowdMaterial()
    {
        // Picks uniformly among the phase's materials; the list must not be empty.
        return m_crowdMaterials[UnityEngine.Random.Range(0, m_crowdMaterials.Count)];
    }
    
    private string GetRandomSpriteName(bool spectator, int numSprites)
    {
        // Produces names such as "spectator_3" or "seat_0".
        return string.Format("{0}_{1}", spectator ? "spectator" : "seat", UnityEngine.Random.Range(0, numSprites));
    }
}
