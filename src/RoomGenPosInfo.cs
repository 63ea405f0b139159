/*
 * Holds a single float, rotateBy, with no behaviour of its own.
 */
using UnityEngine;

public class RoomGenPosInfo : MonoBehaviour
{
    public float rotateBy;
}
