using UnityEngine;

/// <summary>
/// The start item shows only on the base floor while the start-item setting is on.
/// </summary>
public class StartRoomItemSpawn : MonoBehaviour
{
    public GameObject objToWatch;

    void Start()
    {
        objToWatch.SetActive(GameHandler.instance.currentFloor == CURRENT_FLOOR.BASE_FLOOR && ProgressHandler.START_ITEM_IN_STARTROOM);
    }
}
