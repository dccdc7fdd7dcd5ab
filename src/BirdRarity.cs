/// <summary>
/// Five rarity tiers, from common at 0 up to ultrarare at 4.
/// </summary>
public enum BirdRarity
{
    common,
    uncommon,
    rare,
    superrare,
    ultrarare
}
