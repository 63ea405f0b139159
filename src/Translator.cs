/// <summary>
/// Display texts for the game's values.
/// </summary>
public static class Translator
{
    /// <summary>
    /// Maps each named rarity to a capitalised English label, so renaming an enum member does not
    /// change the text shown.
    /// </summary>
    public static string GetRarityString(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.COMMON:
                return "Common";
            case Rarity.UNCOMMON:
                return "Uncommon";
            case Rarity.RARE:
                return "Rare";
            case Rarity.EPIC:
                return "Epic";
            case Rarity.LEGENDARY:
                return "Legendary";
            // A value outside the five named ones, e.g. (Rarity)7, falls back to ToString, which
            // gives its number, here "7".
            default:
                return rarity.ToString();
        }
    }
}
