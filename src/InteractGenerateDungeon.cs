/*
 * Player trigger that, unless activateIfInHomeBase is set, completes the current dungeon when a
 * world generator exists. It then runs the dungeon map routine with that flag.
 */
using UnityEngine;

public class InteractGenerateDungeon : MonoBehaviour
{
    [HideInInspector]
    public bool generationStarted;

    public AudioClip generateSound;
    public bool activateIfInHomeBase;

    private void OnTriggerEnter(Collider other)
    {
        if (!Util.IsPlayerTag(other.tag))
        {
            return;
        }

        if (!activateIfInHomeBase)
        {
            if (GameHandler.instance.currentWorldGenerator != null)
            {
                GameHandler.instance.currentWorldGenerator.CompleteDungeon();
            }
        }
        
        GameHandler.instance.dungeonMap.DoDungeonmapRoutine(activateIfInHomeBase);
    }
}
