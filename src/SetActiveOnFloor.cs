/*
 * At Start, stays active only if the current floor is listed in floorsToSetActiveOn.
 */
using System.Linq;
using UnityEngine;

public class SetActiveOnFloor : MonoBehaviour
{
    public CURRENT_FLOOR[] floorsToSetActiveOn;

    private void Start()
    {
        gameObject.SetActive(floorsToSetActiveOn.Contains(GameHandler.instance.currentFloor));
    }
}
