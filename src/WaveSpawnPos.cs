/*
 * Chooses the spawn marker's particle material by floor: the overgrown, withered or infernal
 * material for either level of that dungeon. In the modder, the initial floor is used in place of
 * the current one. Floors outside these six keep the renderer's existing material.
 */
using UnityEngine;

public class WaveSpawnPos : MonoBehaviour
{
    public Material matOD;
    public Material matWD;
    public Material matID;

    void Start()
    {
        ParticleSystemRenderer rend = GetComponent<ParticleSystemRenderer>();
        CURRENT_FLOOR floor = GameHandler.IN_MODDER ? ModdingHandlerStart.initFloor : GameHandler.instance.currentFloor;
        switch (floor) {
            case CURRENT_FLOOR.OVERGROWN_DUNGEON_I:
            case CURRENT_FLOOR.OVERGROWN_DUNGEON_II:
                rend.material = matOD;
                break;
            case CURRENT_FLOOR.WITHERED_DUNGEON_I:
            case CURRENT_FLOOR.WITHERED_DUNGEON_II:
                rend.material = matWD;
                break;
            case CURRENT_FLOOR.INFERNAL_DUNGEON_I:
            case CURRENT_FLOOR.INFERNAL_DUNGEON_II:
                rend.material = matID;
                break;
        }
    }
}
