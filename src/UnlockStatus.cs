// unlocked and visible are the Item_Status numbers the queries filter on (3 owned, 1 listed in the shop).
public enum UnlockStatus
{
    undiscovered = 0,
    visible = 1,
    unlocked = 3,
    LOCKED = undiscovered,
    UNLOCKED_BUT_NEW = visible,
    OWNED = unlocked
}
