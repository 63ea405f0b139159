/// <summary>
/// Kind of damage a hit deals; picks the hit splash colour and the status effect.
/// </summary>
public enum ATTACKTYPE
{
    UNDEFINED,
    SWORD,
    SHIELD,
    THROWING_KNIFE,
    FIRE,
    POISON,
    LIGHTING
}
