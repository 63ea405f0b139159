/// <summary>
/// The floors in play order. The numbers matter: GameHandler picks the post-processing profile
/// by value (up to 15 overgrown, up to 35 withered, up to 55 infernal) and DungeonMap picks the
/// world generator by comparing against SLIME_LAIR and NECROMANCERS_TOMB.
/// </summary>
public enum CURRENT_FLOOR
{
    BASE_FLOOR = 0,
    OVERGROWN_DUNGEON_I = 10,
    OVERGROWN_DUNGEON_II = 11,
    SLIME_LAIR = 12,
    WITHERED_DUNGEON_I = 30,
    WITHERED_DUNGEON_II = 31,
    NECROMANCERS_TOMB = 32,
    INFERNAL_DUNGEON_I = 50,
    INFERNAL_DUNGEON_II = 51,
    MAGMA_CHAMBERS = 52,
    THE_CORRUPTION = 70
}
