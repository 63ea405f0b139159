/// <summary>
/// Item rarity. Counts from 0 without gaps: the value indexes ItemHightlightInfo.rarityBackgrounds.
/// </summary>
public enum Rarity
{
    COMMON,
    UNCOMMON,
    RARE,
    EPIC,
    LEGENDARY
}
