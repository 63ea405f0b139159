/*
 * Holds a room extra-objects record and a locked flag on its GameObject.
 */
using UnityEngine;

public class ExtraObject : MonoBehaviour
{
    public RoomCreator.RoomFile.ExtraObjectsInRoom extraObjects;
    public bool locked;
}
