// Stored as its number in DB_ItemInventory.Item_Status.
public enum ItemStatus
{
    Visible = 1,
    Purchased = 3
}
