using UnityEngine;

/// <summary>
/// The start item shows only on the first floor while the start-item setting is on.
/// </summary>
public class StartRoomItemSpawn : MonoBehaviour
{
    public GameObject objToWatch;

    void Start()
    {
        objToWatch.SetActive(GameHandler.instance.currentFloor == CURRENT_FLOOR.OVERGROWN_DUNGEON_I && ProgressHandler.START_ITEM_IN_STARTROOM);
    }
}
