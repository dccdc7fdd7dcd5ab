/*
 * Lays out every loaded BirdDefinition as a grid of cells under one shared root object, which is
 * located by name alone. Each cell holds a floor tile, the definition's first variant prefab (or a
 * reddish tile when there is none), an optional sprite standee and flat text labels. Start builds
 * the grid in play mode, and the Rebuild and Clear Spawned context-menu commands reach the same
 * clear-then-build path. Clearing removes the cells but keeps the root, which GetOrCreateRoot then
 * reuses. Icon sprites are found by reflection, and Update turns each standee toward Camera.main
 * every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteAlways]
[DisallowMultipleComponent]
public class BirdGymSpawner : MonoBehaviour
{
    [Header("Source")]
    [Tooltip("Editor-only: Folder under Assets/ to scan for BirdDefinition assets.\nExample: Assets/Birdseed/Content/Birds/Definitions")]
    public string assetFolderPath = "Assets/";

    [Header("Layout")]
    public int columns = 8;
    /// <summary>
    /// Together with tileSpacing this sets the grid pitch: 1 plus 0.5 puts cell centres 1.5 units
    /// apart on both axes.
    /// </summary>
    public float tileSize = 1f;
    public float tileSpacing = 0.5f;
    /// <summary>
    /// Height of the tile cube. Birds, icons and text are each raised by this value so they rest on
    /// the tile's top face.
    /// </summary>
    public float tileThicknessY = 0.02f;
    public float yLift = 0.001f;
    /// <summary>
    /// Local Z of the icon label inside the standee, measured in the standee's scaled space.
    /// </summary>
    public float iconLabelZOffset;

    [Header("Bird Placement")]
    public float birdScale = 1f;
    public Vector3 birdLocalOffset = Vector3.zero;
    public Vector3 birdLocalEulerRotation = new Vector3(0f, 180f, 0f);

    [Header("Text")]
    public bool drawText = true;
    public float bigNameFontSize = 4f;
    public float smallInfoFontSize = 1.4f;
    public float bigNameZOffset = 0.22f;
    public float smallInfoZOffset = -0.25f;
    public float textY = 0.01f;

    [Header("Icon Cutout (optional)")]
    public bool spawnIconCutout = true;

    [Tooltip("Field/property name on UnlockableItem (or BirdDefinition) that contains the bird icon sprite.\nIf unsure, leave as 'Icon' and the script will try common fallbacks.")]
    public string iconMemberName = "Icon";

    public Vector3 iconLocalOffset = new Vector3(0f, 0.35f, -0.35f);
    /// <summary>
    /// The sprite is scaled so its bounds match this size in X and Y.
    /// </summary>
    public Vector2 iconWorldSize   = new Vector2(0.6f, 0.6f);

    [Tooltip("If true, icon standees face the camera (SceneView camera in edit mode, Camera.main in play mode).")]
    public bool iconBillboardToCamera = true;

    [Tooltip("Extra rotation applied on top of the billboard (or base) rotation, in LOCAL Euler degrees.")]
    public Vector3 iconLocalEulerRotationOffset = Vector3.zero;

    [Header("Icon Label")]
    public bool showIconLabel = true;
    public string iconLabelText = "Icon";
    public float iconLabelFontSize = 1.2f;
    public float iconLabelYOffset = 0.03f;

    [Header("Runtime")]
    public bool spawnOnPlay = true;

    [Tooltip("If enabled, the gym rebuilds automatically in edit mode when values change.\nIn Unity 6, rebuilds are queued (delayCall) to avoid OnValidate/DestroyImmediate restrictions.")]
    public bool rebuildInEditMode = false;

    [Header("Debug")]
    public bool logMemberResolutionFailures;

    [Tooltip("Logs what sprite member was used (or that none were found).")]
    public bool logIconResolution;

    [Tooltip("In the Editor, logs ALL Sprite fields/properties found on BirdDefinition/UnlockableItem once.")]
    public bool logAllSpriteCandidatesOnce;
    private bool _loggedSpriteCandidates;

    /// <summary>
    /// Update, clearing and building each find the root by this name alone, using GameObject.Find.
    /// </summary>
    private const string SpawnRootName = "=== BirdGym Spawned ===";
    void Start()
    {
        // ExecuteAlways also starts the component in the editor, where this check spawns nothing.
        if (Application.isPlaying && spawnOnPlay)
            RebuildRuntime();
    }
    void OnEnable()
    {
    }

    void OnValidate()
    {

    }
    void Update()
    {
        // Because of ExecuteAlways this also runs in edit mode, but only Camera.main is ever used,
        // never a scene-view camera.
        if (!iconBillboardToCamera) return;

        var cam = Camera.main;
        if (cam == null) return;

        var root = GameObject.Find(SpawnRootName);
        if (root == null) return;

        // Update any icon cutout under spawned birds
        foreach (Transform child in root.transform)
        {
            // Standees sit directly under each cell, so only the cell's immediate child named
            // IconCutout is turned.
            var icon = child.Find("IconCutout");
            if (icon == null) continue;

            var camPos = cam.transform.position;
            var iconPos = icon.position;

            // Point toward the camera but KEEP IT VERTICAL: zero out Y difference
            var dir = camPos - iconPos;
            // Flattening the direction leaves only a yaw, so the standee stays upright even when
            // the camera looks down on it.
            dir.y = 0f;

            // When the camera is almost straight above the icon, the flattened direction is near
            // zero and gives no usable heading, so that icon keeps its last rotation.
            if (dir.sqrMagnitude < 0.0001f) continue;

            // This makes the icon face the player horizontally
            var lookRot = Quaternion.LookRotation(dir.normalized, Vector3.up);

            // The offset is multiplied after the yaw, so it turns the standee about its own local
            // axes.
            icon.rotation = lookRot * Quaternion.Euler(iconLocalEulerRotationOffset);

            // Optional: orient label to face camera as well
            var label = icon.Find("IconLabel");
            if (label != null)
            {
                // Keeps the label lying flat relative to the standee, matching the 90 degree X
                // tilt it gets in SpawnOne.
                label.rotation = icon.rotation * Quaternion.Euler(90f, 0f, 0f);
            }
        }
    }
    [ContextMenu("Rebuild Bird Gym")]
    public void Rebuild()
    {
        RebuildRuntime();
    }



    private void RebuildRuntime()
    {
        // Clearing must come first; otherwise the new cells would be added beside the old ones
        // under the same root.
        ClearSpawnedRuntime();
        BuildSpawnedBirds();
    }

    [ContextMenu("Clear Spawned")]
    public void ClearSpawned()
    {
        ClearSpawnedRuntime();
    }
    void ClearSpawnedRuntime()
    {
        var existing = GameObject.Find(SpawnRootName);
        // Only the root's children are removed. The root stays in place and is reused by
        // GetOrCreateRoot, so it keeps the position it was first created at.
        if (existing == null) return;

        // iterate children safely; outside play mode (the editor's context menu) Destroy is
        // refused, so the cells are destroyed at once
        for (int i = existing.transform.childCount - 1; i >= 0; i--)
        {
            // Counting down keeps the remaining indices valid when DestroyImmediate removes a
            // child at once. In play mode Destroy waits until the end of the frame.
            if (Application.isPlaying)
                Destroy(existing.transform.GetChild(i).gameObject);
            else
                DestroyImmediate(existing.transform.GetChild(i).gameObject);
        }
    }
    GameObject GetOrCreateRoot()
    {
        var existing = GameObject.Find(SpawnRootName);
        if (existing != null) return existing;

        var root = new GameObject(SpawnRootName);
        // The root is placed only when it is created. Cells are later positioned in world space,
        // so the root's transform does not move them.
        root.transform.position = transform.position;
        return root;
    }

    void BuildSpawnedBirds()

    {
        var defs = LoadBirdDefinitions();

        // With no definitions, nothing is built and no root is created.
        if (defs == null || defs.Count == 0)
        {
            Debug.LogWarning("[BirdGymSpawner] No BirdDefinition assets found. Check assetFolderPath.", this);
            return;
        }

        var root = GetOrCreateRoot();
        // Sorting by species name gives an alphabetical grid order. Null entries sort under an
        // empty key instead of throwing, and the loop skips them.
        defs = defs
            .OrderBy(d => d != null ? d.SpeciesName : "")
            .ToList();

        int cols = Mathf.Max(1, columns);

        for (int i = 0; i < defs.Count; i++)
        {
            var def = defs[i];
            if (def == null) continue;

            // With 8 columns, tileSize 1 and spacing 0.5, index 10 lands at column 2, row 1: 3
            // units along X and 1.5 units back along negative Z from the spawner. A skipped null
            // still uses its index and leaves an empty slot.
            int col = i % cols;
            int row = i / cols;

            Vector3 pos = transform.position + new Vector3(col * (tileSize + tileSpacing), 0f, -row * (tileSize + tileSpacing));
            SpawnOne(def, root.transform, pos);
        }

        Debug.Log($"[BirdGymSpawner] Spawned {defs.Count} birds.", this);
    }



    void SpawnOne(BirdDefinition def, Transform parent, Vector3 worldPos)
    {
        // Falls back to the asset name when SpeciesName is blank, and the big label below does the
        // same.
        var cell = new GameObject(string.IsNullOrWhiteSpace(def.SpeciesName) ? def.name : def.SpeciesName);
        // The parent is set with world position kept, then the position is set directly, so the
        // cell ends up at worldPos plus yLift whatever the root's transform is.
        cell.transform.SetParent(parent, true);
        cell.transform.position = worldPos + new Vector3(0f, yLift, 0f);

        var tile = GameObject.CreatePrimitive(PrimitiveType.Cube);
        tile.name = "Tile";
        tile.transform.SetParent(cell.transform, false);
        // Raising the cube by half its thickness puts its bottom face at the cell origin and its
        // top at tileThicknessY.
        tile.transform.localPosition = new Vector3(0f, tileThicknessY * 0.5f, 0f);
        tile.transform.localScale = new Vector3(tileSize, tileThicknessY, tileSize);

        // Only the first variant is shown. A null or empty Variants array takes the tinted-tile
        // branch instead.
        var prefab = (def.Variants != null && def.Variants.Length > 0) ? def.Variants[0] : null;

        if (prefab != null)
        {
            var birdGo = UnityEngine.Object.Instantiate(prefab, cell.transform);
            birdGo.name = "Bird";
            birdGo.transform.localPosition = new Vector3(0f, tileThicknessY, 0f) + birdLocalOffset;
            birdGo.transform.localRotation = Quaternion.Euler(birdLocalEulerRotation);
            birdGo.transform.localScale = Vector3.one * birdScale;
        }
        else
        {
            // A new reddish material is made for each cell that has no variant prefab.
            var r = tile.GetComponent<Renderer>();
            if (r != null)
            {
                var m = new Material(Shader.Find("Standard"));
                m.color = new Color(1f, 0.4f, 0.4f, 1f);
                r.sharedMaterial = m;
            }
        }

        if (spawnIconCutout)
        {
            var sprite = TryGetIconSprite(def);
            if (sprite != null)
            {
                var iconRoot = new GameObject("IconCutout");
                iconRoot.transform.SetParent(cell.transform, false);
                iconRoot.transform.localPosition = new Vector3(0f, tileThicknessY, 0f) + iconLocalOffset;

                // With billboarding off, the standee keeps a fixed rotation equal to the offset
                // alone. With it on, Update overwrites the rotation every frame.
                if (!iconBillboardToCamera)
                {
                    iconRoot.transform.localRotation =
                        Quaternion.Euler(0f, 0f, 0f) * Quaternion.Euler(iconLocalEulerRotationOffset);
                }
                else
                {
                    // Keep local identity; Update() will rotate to face camera
                    iconRoot.transform.localRotation = Quaternion.identity;
                }

                var sr = iconRoot.AddComponent<SpriteRenderer>();
                sr.sprite = sprite;
                sr.sortingOrder = 10;

                // Example: a sprite 2 by 1 units with iconWorldSize 0.6 by 0.6 gets scale 0.3 by
                // 0.6. A zero dimension keeps scale 1 on that axis to avoid dividing by zero.
                var spriteSize = sprite.bounds.size; // world units of the sprite
                float scaleX = (spriteSize.x != 0f) ? iconWorldSize.x / spriteSize.x : 1f;
                float scaleY = (spriteSize.y != 0f) ? iconWorldSize.y / spriteSize.y : 1f;
                iconRoot.transform.localScale = new Vector3(scaleX, scaleY, 1f);

                if (showIconLabel)
                {
                    var labelGo = new GameObject("IconLabel");
                    labelGo.transform.SetParent(iconRoot.transform, false);
                    // The label is a child of the scaled standee, so these offsets are multiplied
                    // by the icon scale in world space.
                    labelGo.transform.localPosition = new Vector3(0f, -iconWorldSize.y * 0.5f - iconLabelYOffset, iconLabelZOffset);
                    labelGo.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);

                    var tm = labelGo.AddComponent<TextMesh>();
                    tm.text = iconLabelText;
                    // The font size is multiplied by 12 and rounded, so 1.2 gives 14.
                    // CreateGroundText uses the same conversion and the same 0.1 character size.
                    tm.fontSize = Mathf.RoundToInt(iconLabelFontSize * 12f);
                    tm.characterSize = 0.1f;
                    tm.anchor = TextAnchor.UpperCenter;
                    tm.alignment = TextAlignment.Center;
                }
            }
        }

        // With drawText off, the tile, bird and standee are still built; only the two ground
        // labels are left out.
        if (!drawText) return;
        // Big name above bird
        CreateGroundText(cell.transform,
            (string.IsNullOrWhiteSpace(def.SpeciesName) ? def.name : def.SpeciesName).ToUpperInvariant(),
            bigNameFontSize,
            new Vector3(0f, tileThicknessY + textY, bigNameZOffset));

        // Small info at bottom
        string control = GetControllerLabel(def.targetController);
        string rarity  = def.rarity.ToString();
        // Average reads the bounds by reflection. If neither bound resolves, both count as 0 and
        // the size shows as 0.00 (Extra Small).
        float avgSize  = Average(def.sizeRange);
        string sizeStr = SizeBucket(avgSize);

        // include the number + bucket, e.g. "0.18 (Small)"
        string sizeDisplay = $"{avgSize:0.00} ({sizeStr})";
        // Each behavior is shown by its ToString, joined by commas. A null or empty array shows
        // None.
        string behaviors = (def.possibleBehaviors != null && def.possibleBehaviors.Length > 0)
            ? string.Join(", ", def.possibleBehaviors.Select(b => b.ToString()))
            : "None";

        string info =
            "Controller: " + control +
            "\nRarity: " + rarity +
            "\nSize: " + sizeDisplay +
            "\nBehaviors: " + behaviors;

        CreateGroundText(cell.transform, info,
            smallInfoFontSize,
            new Vector3(0f, tileThicknessY + textY, smallInfoZOffset));
    }

    List<BirdDefinition> LoadBirdDefinitions()
    {
        // Collects every BirdDefinition object currently loaded in memory, including assets not
        // placed in any scene. A definition that is not loaded is not returned.
        return Resources.FindObjectsOfTypeAll<BirdDefinition>().ToList();
    }

    static string GetControllerLabel(AnimatorOverrideController c)
    {
        // A missing controller shows None.
        if (c == null) return "None";
        var n = c.name;

        // Your naming: AOC_birdController_TypeA, AOC_birdController_TypeB, AOC_birdController_TypeC
        if (n.IndexOf("TypeA", StringComparison.OrdinalIgnoreCase) >= 0) return "Type A (" + n + ")";
        if (n.IndexOf("TypeB", StringComparison.OrdinalIgnoreCase) >= 0) return "Type B (" + n + ")";
        if (n.IndexOf("TypeC", StringComparison.OrdinalIgnoreCase) >= 0) return "Type C (" + n + ")";
        // The tags are checked in A, B, C order and ignore case, so a name holding several gets
        // the first match. A name with none is shown unchanged.
        return n;
    }

    static float Average(FloatRange r)
    {
        // For example, a range with min 0.3 and max 0.5 averages 0.4, which SizeBucket calls
        // Small.
        float min = TryGetFloatRangeValue(r, "min", "Min");
        float max = TryGetFloatRangeValue(r, "max", "Max");
        return (min + max) * 0.5f;
    }

    static float TryGetFloatRangeValue(FloatRange r, string name1, string name2)
    {
        // Reflection lets this read the bound whether it is a field or a property, public or
        // private.
        var t = r.GetType();

        // fields
        var f = t.GetField(name1, System.Reflection.BindingFlags.Public
                                | System.Reflection.BindingFlags.NonPublic
                                | System.Reflection.BindingFlags.Instance)
             ?? t.GetField(name2, System.Reflection.BindingFlags.Public
                                | System.Reflection.BindingFlags.NonPublic
                                | System.Reflection.BindingFlags.Instance);

        // A field found under either name but not typed float is passed over, and properties are
        // tried next.
        if (f != null && f.FieldType == typeof(float)) return (float)f.GetValue(r);

        // properties
        var p = t.GetProperty(name1, System.Reflection.BindingFlags.Public
                                   | System.Reflection.BindingFlags.NonPublic
                                   | System.Reflection.BindingFlags.Instance)
             ?? t.GetProperty(name2, System.Reflection.BindingFlags.Public
                                   | System.Reflection.BindingFlags.NonPublic
                                   | System.Reflection.BindingFlags.Instance);

        if (p != null && p.CanRead && p.PropertyType == typeof(float)) return (float)p.GetValue(r);

        // A bound that can't be resolved counts as zero.
        return 0f;
    }

    static string SizeBucket(float s)
    {
        // From BirdDefinition.GetSizeCategory()
        if (s <= 0.25f) return "Extra Small";
        // Each upper bound is inclusive: 0.25 is Extra Small, 0.5 is Small, 0.75 is Medium, and
        // anything above 0.75 is Large.
        if (s <= 0.5f)  return "Small";
        if (s <= 0.75f) return "Medium";
        return "Large";
    }

    private Sprite TryGetIconSprite(BirdDefinition def)
    {
        if (def == null) return null;

        // 1) Named member first (can be "Icon" from toolbox or whatever you typed)
        object raw =
            TryGetMemberValue(def, iconMemberName) ??

            // 2) Common fallbacks (covers Birdseed's UnlockableItem naming too)
            TryGetMemberValue(def, "icon") ??
            TryGetMemberValue(def, "Icon") ??
            TryGetMemberValue(def, "iconSprite") ??
            TryGetMemberValue(def, "IconSprite") ??
            TryGetMemberValue(def, "itemIcon") ??
            TryGetMemberValue(def, "ItemIcon") ??
            TryGetMemberValue(def, "sprite") ??
            TryGetMemberValue(def, "Sprite") ??

            // with m_ prefix (some serialized classes do this)
            TryGetMemberValue(def, "m_Icon") ??
            TryGetMemberValue(def, "m_icon") ??
            TryGetMemberValue(def, "m_IconSprite") ??
            TryGetMemberValue(def, "m_iconSprite") ??
            TryGetMemberValue(def, "m_ItemIcon") ??
            TryGetMemberValue(def, "m_itemIcon") ??
            TryGetMemberValue(def, "m_Sprite") ??
            TryGetMemberValue(def, "m_sprite");

        // Raw can already be a Sprite (field/property path)
        if (raw is Sprite directSprite && directSprite != null)
        {
            if (logIconResolution)
                Debug.Log($"[BirdGymSpawner] Icon resolved for '{def.name}' via named member -> '{directSprite.name}'", this);
            return directSprite;
        }

        // 3) Final fallback: scan the object for ANY Sprite-typed member and prefer ones that look like icons
        {
            // Reached when every name gave null, or when the chain stopped on a value that isn't a
            // live Sprite. The ?? operator ends at the first non-null value of any type, and Unity
            // equality treats a destroyed Sprite as null.
            var s = FindFirstSpriteMember(def, out var memberName);
            if (s != null)
            {
                if (logIconResolution)
                    Debug.Log($"[BirdGymSpawner] Icon resolved for '{def.name}' via fallback member '{memberName}' -> '{s.name}'", this);
                return s;
            }
        }

        if (logIconResolution)
            Debug.LogWarning($"[BirdGymSpawner] No icon sprite found for '{def.name}'.", this);

        return null;
    }

    /// <summary>
    /// Reflection helper: supports field or property named "memberName".
    /// Also tries the same name with "m_" prefix if needed.
    /// </summary>
    private object TryGetMemberValue(object obj, string memberName)
    {
        if (obj == null || string.IsNullOrWhiteSpace(memberName)) return null;

        var t = obj.GetType();
        const System.Reflection.BindingFlags flags =
            System.Reflection.BindingFlags.Instance |
            System.Reflection.BindingFlags.Public |
            System.Reflection.BindingFlags.NonPublic;

        var f = t.GetField(memberName, flags);
        // An existing field returns its value even when that value is null. That lets the caller's
        // ?? chain move on, and the m_ form is then not tried.
        if (f != null) return f.GetValue(obj);

        var p = t.GetProperty(memberName, flags);
        if (p != null && p.CanRead) return p.GetValue(obj);

        var mPrefixed = "m_" + memberName;
        // Only a field is tried with the m_ prefix, never a property.
        f = t.GetField(mPrefixed, flags);
        if (f != null) return f.GetValue(obj);

        if (logMemberResolutionFailures)
            Debug.LogWarning($"[BirdGymSpawner] Could not resolve member '{memberName}' on '{t.Name}'.", this);

        return null;
    }

    /// <summary>
    /// Scans ALL fields/properties on the object and returns the first one that is assignable to Sprite.
    /// Prefers members whose names contain "icon".
    /// </summary>
    private Sprite FindFirstSpriteMember(object obj, out string memberName)
    {
        memberName = null;
        if (obj == null) return null;

        // Only members typed exactly Sprite are taken. OrderByDescending on the bool key puts
        // names containing icon, in any case, first, and its stable order leaves the other members
        // in reflection order.
        var t = obj.GetType();
        const System.Reflection.BindingFlags flags =
            System.Reflection.BindingFlags.Instance |
            System.Reflection.BindingFlags.Public |
            System.Reflection.BindingFlags.NonPublic;

        // fields first
        foreach (var f in t.GetFields(flags).Where(f => f.FieldType == typeof(Sprite)).OrderByDescending(fi => fi.Name.IndexOf("icon", StringComparison.OrdinalIgnoreCase) >= 0))
        {
            var v = f.GetValue(obj) as Sprite;
            // A member holding null is skipped rather than ending the search.
            if (v != null) { memberName = f.Name; return v; }
        }

        // then properties
        foreach (var p in t.GetProperties(flags).Where(p => p.CanRead && p.PropertyType == typeof(Sprite)).OrderByDescending(pi => pi.Name.IndexOf("icon", StringComparison.OrdinalIgnoreCase) >= 0))
        {
            // Properties are read only after every Sprite field turned out null.
            var v = p.GetValue(obj) as Sprite;
            if (v != null) { memberName = p.Name; return v; }
        }

        return null;
    }

    void CreateGroundText(Transform parent, string text,
        float fontSize, Vector3 localPos)
    {
        // Each call adds a new child to the cell, which is removed along with the cell when the
        // grid is cleared.
        var go = new GameObject("Label_TextMesh");
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPos;
        go.transform.localRotation = Quaternion.Euler(90f, 0f, 0f); // flat on ground

        var tm = go.AddComponent<TextMesh>();
        tm.text = text;

        // Slightly larger and centered
        tm.fontSize = Mathf.RoundToInt(fontSize * 12f);
        tm.characterSize = 0.1f;
        tm.anchor = TextAnchor.UpperCenter;
        tm.alignment = TextAlignment.Center;
    }
}
