// A skin entry of the inventory: shown and clicked as any inventory entry.
public class View_Unlockable : Button_Inventory
{
}
