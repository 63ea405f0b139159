/*
 * An obsolete door that swings its first child open when a player-tagged collider enters and shut
 * when one leaves. It picks the side from the player's position along local forward. With a lock
 * assigned, entering only records the side, and opening waits for an external call to Open.
 */
using UnityEngine;
using System.Collections;

[System.Obsolete]
public class DoorProximityOpen : MonoBehaviour 
{
    public Lock correspondingLock;

    bool openLeft;
    void OnTriggerEnter(Collider other)
    {
        if (!Util.IsPlayerTag(other.tag))
        {
            return;
        }
        // A positive local z for the player opens left, to 255 degrees; otherwise the door opens
        // to 105.
        openLeft = Vector3.Dot(Vector3.forward, transform.InverseTransformPoint(other.transform.position)) > 0;
        if(correspondingLock != null)
        {
            return;
        }
        Open();
    }

    public void Open()
    {
        StopAllCoroutines();
        StartCoroutine(OpenDoor());
    }

    void OnTriggerExit(Collider other)
    {
        if (!Util.IsPlayerTag(other.tag))
        {
            return;
        }
        StopAllCoroutines();
        StartCoroutine(CloseDoor());
    }

    IEnumerator CloseDoor()
    {
        // 359.9 while the door stands past 180 (a left opening) so the lerp goes up from 255
        // toward 360, not back through 105; a door that never opened stays where it is.
        float goalRot = transform.GetChild(0).localEulerAngles.y > 180f ? 359.9f : 0f;
        float currentY = transform.GetChild(0).localEulerAngles.y;
        // The loop ends within 2 degrees of the goal without snapping, so the door rests slightly
        // short of exactly closed.
        while (Mathf.Abs(currentY - goalRot) > 2f)
        {
            currentY = Mathf.Lerp(currentY, goalRot, Time.deltaTime*2f);
            transform.GetChild(0).localRotation = Quaternion.Euler(0, currentY, 0);
            yield return null;
        }
    }

    IEnumerator OpenDoor()
    {
		transform.GetChild(0).localRotation = Quaternion.identity;
        // A left swing starts at 359, so the lerp moves down to 255 on that side.
        float goalRot = openLeft ? 255f : 105f;
        if (openLeft)
        {
            transform.GetChild(0).localRotation = Quaternion.Euler(0, 359f, 0);
        }
        float currentY = transform.GetChild(0).localEulerAngles.y;
        while (Mathf.Abs(currentY - goalRot) > 3f)
        {
            currentY = Mathf.Lerp(currentY, goalRot, Time.deltaTime * 2f);
            transform.GetChild(0).localRotation = Quaternion.Euler(0, currentY, 0);
            yield return null;
        }
    }
}
