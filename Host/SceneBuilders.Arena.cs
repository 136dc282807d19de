// Game_XPlatform's arena, as the scene holds it: the pitch builder, a stand on each side built from tier and section
// prefabs (inactive templates here), the crowd generator with its render camera, and the weather with its rain and snow.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        /// <summary>
        /// How far a stand's bottom sits out from the pitch's edge along the stand's local y, which
        /// points away from the pitch once the stand is turned. It is also added to both ends of a
        /// stand's width, so an 800-long pitch side gets a stand 920 wide.
        /// </summary>
        private const float StandMargin = 60f;

        // Builds the arena around the pitch; the builders run as the objects wake (pitch first, then the stands).
        // The TeamManager with both teams and ColorSettings.Current must be there, as in a match.
        public static ArenaBuilder BuildArena(UIPitch uiPitch, Rect pitchRect)
        {
            // Templates are built under this inactive holder, so the tier, section, pavement and
            // crowd sprite templates never run Awake or Start themselves.
            GameObject prefabs = new GameObject("ArenaPrefabs");
            prefabs.SetActive(false);

            GameObject pitchGo = new GameObject("PitchBuilder");
            // Kept inactive while its fields are filled, so PitchBuilder wakes only at the end
            // with every reference in place.
            pitchGo.SetActive(false);
            PitchBuilder pitchBuilder = pitchGo.AddComponent<PitchBuilder>();
            pitchBuilder.m_uiPitch = uiPitch;
            pitchBuilder.m_pitchBounds = pitchGo.AddComponent<BoxCollider>();
            // For a Rect(0, 0, 800, 500) the box is centred at (400, 250, 0) with size (800, 500,
            // 1): the pitch rectangle as a thin box in z.
            pitchBuilder.m_pitchBounds.center = new Vector3(pitchRect.center.x, pitchRect.center.y, 0f);
            pitchBuilder.m_pitchBounds.size = new Vector3(pitchRect.width, pitchRect.height, 1f);
            pitchBuilder.m_grassSprite = AddChild(pitchGo, "Grass").AddComponent<tk2dTiledSprite>();
            // One mapping for each integer from 0 up to, but not including, TypeCount. Each sprite
            // name is "grass_" plus the enum value's string form, so a value with no named member
            // would give its number.
            for (int i = 0; i < (int)PitchBuilder.EPitchType.TypeCount; i++)
            {
                pitchBuilder.m_pitchMappings.Add(new PitchBuilder.PitchTypeMapping { type = (PitchBuilder.EPitchType)i, grassSpriteName = "grass_" + (PitchBuilder.EPitchType)i });
            }
            // Names gives billboard_small_0 to billboard_small_2, and the medium ones likewise.
            pitchBuilder.m_smallBillboards.AddRange(Names("billboard_small_", 3));
            pitchBuilder.m_mediumBillboards.AddRange(Names("billboard_medium_", 3));
            // A single row with one small and one medium sprite slot, each tagged with its size.
            PitchBillboardRow row = AddChild(pitchGo, "BillboardRow").AddComponent<PitchBillboardRow>();
            row.m_mappings.Add(new PitchBillboardRow.BillboardMapping { sprite = AddChild(row.gameObject, "Small").AddComponent<tk2dSprite>(), size = PitchBillboardRow.EPitchBillboardSize.Small });
            row.m_mappings.Add(new PitchBillboardRow.BillboardMapping { sprite = AddChild(row.gameObject, "Medium").AddComponent<tk2dSprite>(), size = PitchBillboardRow.EPitchBillboardSize.Medium });
            pitchBuilder.m_billboardRows.Add(row);

            GameObject arenaGo = new GameObject("Arena");
            // Inactive for the same reason as the pitch; it is woken after it, so the stands build
            // after the pitch.
            arenaGo.SetActive(false);
            ArenaBuilder arena = arenaGo.AddComponent<ArenaBuilder>();
            arena.m_uiPitch = uiPitch;
            arena.m_groundSprite = AddChild(arenaGo, "Ground").AddComponent<tk2dTiledSprite>();
            arena.m_smallBillboards.AddRange(Names("stadium_billboard_small_", 3));
            arena.m_mediumBillboards.AddRange(Names("stadium_billboard_medium_", 3));
            Vector2 c = pitchRect.center;
            // Each stand's origin is the middle of its pitch edge. Turning local +y by the angle
            // about z gives 0 → +y (North), 180 → −y (South), −90 → +x (East) and 90 → −x (West),
            // so tiers always stack outward. North and South span the pitch's width, East and West
            // its height, and only South is the entry stand.
            arena.m_stadiumBuilders.Add(CreateStand(arenaGo, prefabs, StadiumSection.ESide.North, new Vector2(c.x, pitchRect.yMax), 0f, pitchRect.width, false));
            arena.m_stadiumBuilders.Add(CreateStand(arenaGo, prefabs, StadiumSection.ESide.South, new Vector2(c.x, pitchRect.yMin), 180f, pitchRect.width, true));
            arena.m_stadiumBuilders.Add(CreateStand(arenaGo, prefabs, StadiumSection.ESide.East, new Vector2(pitchRect.xMax, c.y), -90f, pitchRect.height, false));
            arena.m_stadiumBuilders.Add(CreateStand(arenaGo, prefabs, StadiumSection.ESide.West, new Vector2(pitchRect.xMin, c.y), 90f, pitchRect.height, false));
            // The generator keeps its sprite templates in the inactive prefabs holder; its own
            // object is a separate root.
            arena.m_crowdGenerator = CreateCrowdGenerator(prefabs);

            StadiumHelpers helpers = AddChild(arenaGo, "StadiumHelpers").AddComponent<StadiumHelpers>();
            // Four helper sprites, Helper0 to Helper3, each on its own child.
            helpers.m_sprites = new tk2dSprite[4];
            for (int i = 0; i < helpers.m_sprites.Length; i++)
            {
                helpers.m_sprites[i] = AddChild(helpers.gameObject, "Helper" + i).AddComponent<tk2dSprite>();
            }

            // Built before the pitch and arena wake; the returned manager is not kept here.
            CreateWeatherManager();
            // This order is what makes the pitch's builder run before the arena's.
            pitchGo.SetActive(true);
            arenaGo.SetActive(true);
            return arena;
        }

        // The weather: a rain and a snow effect, each with its looping sound. It outlives the scene, as in the game.
        public static WeatherManager CreateWeatherManager()
        {
            GameObject go = new GameObject("WeatherManager");
            // Inactive until both mappings are in the list.
            go.SetActive(false);
            WeatherManager weather = go.AddComponent<WeatherManager>();
            GameObject effects = AddChild(go, "Effects");
            // The effects holder is never activated here, so the rain and snow objects act as
            // inactive templates.
            effects.SetActive(false);
            foreach (WeatherManager.EType type in new[] { WeatherManager.EType.Rain, WeatherManager.EType.Snow })
            {
                GameObject effect = AddChild(effects, type.ToString());
                AudioSource sound = AddChild(effect, "Sound").AddComponent<AudioSource>();
                // 44100 samples, one channel, at 44100 Hz makes a one-second clip; no sample data
                // is set on it.
                sound.clip = AudioClip.Create(type.ToString(), 44100, 1, 44100, false);
                sound.loop = true;
                weather.mappings.Add(new WeatherManager.Mapping { type = type, prefab = effect });
            }
            go.SetActive(true);
            return weather;
        }

        // A stand along one side: its base at the pitch's edge, turned so its tiers stack away from the pitch.
        private static StadiumBuilder CreateStand(GameObject arena, GameObject prefabs, StadiumSection.ESide side, Vector2 edge, float angle, float length, bool isEntry)
        {
            GameObject go = AddChild(arena, "Stadium" + side);
            go.transform.position = new Vector3(edge.x, edge.y, 0f);
            go.transform.rotation = Quaternion.Euler(0f, 0f, angle);
            StadiumBuilder stand = go.AddComponent<StadiumBuilder>();
            stand.m_side = side;
            stand.m_isEntry = isEntry;
            stand.m_bottomCenterTransform = AddChild(go, "BottomCenter").transform;
            // BottomCenter sits 60 out from the edge, and the pavement sits halfway between the
            // edge and it, at 30.
            stand.m_bottomCenterTransform.localPosition = new Vector3(0f, StandMargin, 0f);
            stand.m_pavementTransform = AddChild(go, "Pavement").transform;
            stand.m_pavementTransform.localPosition = new Vector3(0f, StandMargin * 0.5f, 0f);

            float width = length + 2f * StandMargin;
            // One seats section is shared by the regular tier and the entry seats tier. Every
            // other call makes its own section, so each stand adds six tiers, five sections and
            // two pavements to the holder.
            GameObject seats = CreateSection(prefabs, "Seats", false, false, false);
            // Tier depths are bottom 40 (billboards), regular 80 (seats), connection 20 (rail),
            // top 30 (roof), entry 100 and entry seats 80. CreateSection's flags are isEntry,
            // billboards and colored, in that order.
            stand.m_bottomTierSection = CreateTier(prefabs, "BottomTier", width, 40f, CreateSection(prefabs, "Billboards", false, true, false));
            stand.m_regularTierSection = CreateTier(prefabs, "Tier", width, 80f, seats);
            stand.m_connectionTierSection = CreateTier(prefabs, "Connection", width, 20f, CreateSection(prefabs, "Rail", false, false, true));
            stand.m_topTierSection = CreateTier(prefabs, "TopTier", width, 30f, CreateSection(prefabs, "Roof", false, false, true));
            stand.m_entryTierSection = CreateTier(prefabs, "EntryTier", width, 100f, CreateSection(prefabs, "Entry", true, false, false));
            stand.m_entrySeatSection = CreateTier(prefabs, "EntrySeats", width, 80f, seats);
            stand.m_pavementPrefab = CreatePavement(prefabs, "Pavement");
            stand.m_entryPavementPrefab = CreatePavement(prefabs, "EntryPavement");
            return stand;
        }

        // A tier prefab: its four edge points and three slots across it, each taking a copy of the section.
        private static StadiumTier CreateTier(GameObject prefabs, string name, float width, float depth, GameObject section)
        {
            StadiumTier tier = AddChild(prefabs, name).AddComponent<StadiumTier>();
            // The bottom point is at the tier's origin and the top is one depth out. Left and
            // right sit at mid-depth at ±width/2, so width 920 and depth 80 give (−460, 40) and
            // (460, 40).
            tier.m_centerBottom = Point(tier.gameObject, "CenterBottom", 0f, 0f);
            tier.m_centerTop = Point(tier.gameObject, "CenterTop", 0f, depth);
            tier.m_centerLeft = Point(tier.gameObject, "CenterLeft", -width * 0.5f, depth * 0.5f);
            tier.m_centerRight = Point(tier.gameObject, "CenterRight", width * 0.5f, depth * 0.5f);
            // Slots fall at x = −width/3, 0 and +width/3 (about −306.7, 0 and 306.7 for width
            // 920), all at mid-depth, and all three point at the same section template.
            for (int i = 0; i < 3; i++)
            {
                Transform slot = Point(tier.gameObject, "Slot" + i, (i - 1) * width / 3f, depth * 0.5f);
                tier.m_sectionPrefabs.Add(new StadiumTier.PrefabTransformMapping { m_prefab = section, m_transform = slot });
            }
            return tier;
        }

        // A section prefab: seats (with the place the crowd sits), a billboard board or a part dyed in the home colour.
        private static GameObject CreateSection(GameObject prefabs, string name, bool isEntry, bool billboards, bool colored)
        {
            GameObject go = AddChild(prefabs, name);
            // The flags are checked in order: billboards wins over colored, and isEntry counts
            // only for a plain seat section.
            if (billboards)
            {
                StadiumBillboardSection board = go.AddComponent<StadiumBillboardSection>();
                foreach (StadiumBillboardSection.EBillboardPosition position in new[] { StadiumBillboardSection.EBillboardPosition.Left, StadiumBillboardSection.EBillboardPosition.Center, StadiumBillboardSection.EBillboardPosition.Right })
                {
                    // Each board sprite is a child named by its position: Left, Center or Right.
                    board.m_billboards.Add(new StadiumBillboardSection.BillboardMapping { sprite = AddChild(go, position.ToString()).AddComponent<tk2dSprite>(), position = position });
                }
            }
            else if (colored)
            {
                // One Paint sprite is the only sprite the home colour affects.
                go.AddComponent<StadiumColoredSection>().m_colorAffectedSprites.Add(AddChild(go, "Paint").AddComponent<tk2dSprite>());
            }
            else
            {
                StadiumSection section = go.AddComponent<StadiumSection>();
                section.m_isEntry = isEntry;
                // The Crowd child is where the crowd's sprites are parented.
                section.m_seatParent = AddChild(go, "Crowd").transform;
            }
            return go;
        }

        /// <summary>
        /// A pavement template with one tiled walkway sprite, centred on its anchor and marked to
        /// stretch.
        /// </summary>
        private static StadiumPavement CreatePavement(GameObject prefabs, string name)
        {
            StadiumPavement pavement = AddChild(prefabs, name).AddComponent<StadiumPavement>();
            tk2dTiledSprite sprite = AddChild(pavement.gameObject, "Walkway").AddComponent<tk2dTiledSprite>();
            sprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
            pavement.m_pavementSprites.Add(new StadiumPavement.PavementSprite { pavementSprite = sprite, shouldStretch = true });
            return pavement;
        }

        // The crowd generator: spectator and seat sprites cut from a blank atlas, the crowd's sprite kit and a render camera.
        private static StadiumCrowdGenerator CreateCrowdGenerator(GameObject prefabs)
        {
            GameObject go = new GameObject("CrowdGenerator");
            // Left inactive here; the generator and its StadiumCrowdBuilder do not wake in this
            // method.
            go.SetActive(false);
            StadiumCrowdGenerator generator = go.AddComponent<StadiumCrowdGenerator>();
            go.AddComponent<StadiumCrowdBuilder>();
            generator.m_baseSpriteSize = new Vector2(16f, 24f);
            generator.m_rowScaleFactor = 0.75f;
            // The counts match the names list: indices 0–3 are the spectators and 4–5 the seats.
            generator.m_numSpectatorSprites = 4;
            generator.m_numSeatSprites = 2;
            List<string> names = new List<string>(Names("spectator_", 4));
            names.AddRange(Names("seat_", 2));
            Rect[] regions = new Rect[names.Count];
            Vector2[] anchors = new Vector2[names.Count];
            for (int i = 0; i < regions.Length; i++)
            {
                // Cells lie side by side, 16 wide, in one 24-high strip, so index 5 starts at x =
                // 80. The anchor (8, 0) is each cell's bottom centre.
                regions[i] = new Rect(i * 16f, 0f, 16f, 24f);
                anchors[i] = new Vector2(8f, 0f);
            }
            // The blank texture is 16 × 6 = 96 by 24, just wide enough for the six cells.
            tk2dSpriteCollectionData crowdSprites = tk2dSpriteCollectionData.CreateFromTexture(new Texture2D(16 * regions.Length, 24), tk2dSpriteCollectionSize.ForTk2dCamera(), names.ToArray(), regions, anchors);
            // Both templates share the one collection and sit in the inactive holder.
            generator.m_spritePrefab = CrowdSprite(prefabs, "Spectator", crowdSprites);
            generator.m_seatSpritePrefab = CrowdSprite(prefabs, "Seat", crowdSprites);
            generator.m_crowdMaterial = new Material(Shader.Find("Custom/PaletteSprite"));
            generator.m_spriteKit = CreateCrowdSpriteKit();
            GameObject cameraGo = AddChild(go, "CrowdRenderCamera");
            // Orthographic and disabled, so it does not draw each frame by itself; it renders only
            // when called on.
            generator.m_renderCamera = cameraGo.AddComponent<Camera>();
            generator.m_renderCamera.orthographic = true;
            generator.m_renderCamera.enabled = false;
            return generator;
        }

        /// <summary>
        /// A sprite template under the prefabs holder, using the given collection.
        /// </summary>
        private static tk2dSprite CrowdSprite(GameObject prefabs, string name, tk2dSpriteCollectionData collection)
        {
            tk2dSprite sprite = AddChild(prefabs, name).AddComponent<tk2dSprite>();
            sprite.Collection = collection;
            return sprite;
        }

        // The crowd's kit: a blank body and a palette holding one shade of each coloured part's hue band.
        private static SpriteKit CreateCrowdSpriteKit()
        {
            ESpriteKitColorType[] parts = { ESpriteKitColorType.Shirt, ESpriteKitColorType.ShirtAdditions, ESpriteKitColorType.Shorts, ESpriteKitColorType.Boots, ESpriteKitColorType.Skin, ESpriteKitColorType.Hair };
            // A 6 × 1 linear texture with no mipmaps: one pixel per part, in the order the parts
            // array lists them.
            Texture2D palette = new Texture2D(parts.Length, 1, TextureFormat.ARGB32, false, true);
            // SetPixels fills the six pixels left to right, and Apply uploads them.
            palette.SetPixels(System.Array.ConvertAll(parts, part => PaletteColorizer.GetColorFromType(part).ToColor()));
            palette.Apply();
            return new SpriteKit("crowd") { m_palette = palette, m_bodyTexture = new Texture2D(64, 64) };
        }

        /// <summary>
        /// A named child placed at local (x, y, 0); tiers use these as edge points and slots.
        /// </summary>
        private static Transform Point(GameObject parent, string name, float x, float y)
        {
            Transform t = AddChild(parent, name).transform;
            t.localPosition = new Vector3(x, y, 0f);
            return t;
        }

        /// <summary>
        /// prefix0 up to prefix(count−1); a count of 0 gives an empty array.
        /// </summary>
        private static string[] Names(string prefix, int count)
        {
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
            {
                names[i] = prefix + i;
            }
            return names;
        }
    }
}
