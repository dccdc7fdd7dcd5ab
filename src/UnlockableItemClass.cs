// Stored as its number in DB_Item.ItemClass.
public enum UnlockableItemClass
{
    NONE,
    Camera,
    Lens,
    CameraMod,
    Consumable,
    FieldGuide,
    Bird,
    MenuKey,
    Reward,
    Cosmetic,
    All = NONE
}
