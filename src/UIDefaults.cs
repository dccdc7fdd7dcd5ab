/*
 * Holds shared UI defaults that other code reads through the static Instance, which the last
 * instance to wake sets. These are placeholder photo assets, notification and transition timings,
 * tab colours, sprite states and the unknown-tab sprite, and rarity frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDefaults : MonoBehaviour
{
    public static UIDefaults Instance { get; private set; }

    [Header("Photos")]
    public PhotoData DefaultPhoto;
    public Texture DefaultPhotoTexture;
    public Texture2D photoLoadingTexture;

    [Header("Timing")]
    public float DefaultNotificationDuration = 3f;
    public float DefaultAnimationTransitionTime = 0.3f;

    [Header("Tabs")]
    public Color SelectedColor = Color.white;
    public Color UnselectedColor = Color.gray;
    public Color LockedColor = Color.black;
    public SpriteState spriteSelectedState;
    public SpriteState spriteSelectableState;
    public SpriteState spriteSelectedStateRight;
    public SpriteState spriteSelectableStateRight;
    public Sprite unknownTab;

    [SerializeField] private BirdRarityFrames rarityFrames;

    private void Awake()
    {
        Instance = this;
    }

    public Sprite GetRarityFrameFor(BirdRarity rarity)
    {
        // Looks up the rarity's frame sprite in the rarityFrames set in the Inspector.
        return rarityFrames.GetAssetFor(rarity);
    }
}
