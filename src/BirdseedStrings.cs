/// <summary>
/// Constant store message texts; the purchase text holds one {0} format slot.
/// </summary>
public static class BirdseedStrings
{
    public class Store
    {
        public const string NotEnoughBottleCaps = "Not enough bottlecaps!";
        public const string PurchaseItem = "Purchased: {0}";
    }
}
