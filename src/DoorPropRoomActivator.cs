/*
 * A door that stays shut while any watched LivingBase is alive. Otherwise it swings open to the
 * side away from the player when they enter its trigger, and closes when they leave. Each watched
 * object adds one to the counter and its death subtracts one; the death that brings the counter to
 * zero clears a forced close and, if the player is inside, opens the door. ForceClose shuts the
 * door and keeps it shut until that happens or ForceOpen is called. The first child is the leaf,
 * turned on local Y by coroutines, and each move stops the one already running.
 */
using UnityEngine;
using System.Collections;

public class DoorPropRoomActivator : MonoBehaviour 
{
    public int amountTillEnable = 0;
    bool openLeft;
    bool playerInside;
    bool forceClosed;

    public AudioClip openSound;
    public void AddObjectsToWatch(LivingBase living)
    {
        if (living == null)
        {
            return;
        }
        amountTillEnable++;
        living.DeathEvent += X_DeathEvent;
    }

    public void ForceClose()
    {
        if(forceClosed)
        {
            return;
        }
        forceClosed = true;
        StopAllCoroutines();
        StartCoroutine(CloseDoor());
    }

    public void ForceOpen()
    {
        forceClosed = false;
    }

    void X_DeathEvent()
    {
        amountTillEnable--;
		if(amountTillEnable <= 0)
		{
			ForceOpen();
		}
        if (amountTillEnable <= 0 && playerInside)
        {
			// The player's position in door space picks the swing direction: a positive local x
			// opens to the left.
			openLeft = Vector3.Dot(Vector3.right, transform.InverseTransformPoint(GameHandler.instance.playerLiving.transform.position)) > 0;
            StopAllCoroutines();
            StartCoroutine(OpenDoor());
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag != "PlayerCollisionObject")
        {
            return;
        }
        if (playerInside)
        {
            return;
        }
        // Counted inside even while force-closed, so the last death can open the door for them.
        playerInside = true;
        if(forceClosed)
        {
            return;
        }
        if(amountTillEnable > 0)
        {
            return;
        }
        openLeft = Vector3.Dot(Vector3.right, transform.InverseTransformPoint(other.transform.position)) > 0;
        StopAllCoroutines();
        StartCoroutine(OpenDoor());
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag != "PlayerCollisionObject")
        {
            return;
        }
        if (!playerInside)
        {
            return;
        }
        playerInside = false;
        if (amountTillEnable > 0)
        {
            return;
        }
        StopAllCoroutines();
        StartCoroutine(CloseDoor());
    }

    IEnumerator CloseDoor()
    {
        AudioManager.instance.PlayOneShotAt(transform.position, 0.7f, 0.9f, 1.1f, openSound, 3, 12);
        // Using 359.9 instead of 0 makes a left-opened door, near 255, lerp upward toward 360
        // rather than back through 105.
        float goalRot = openLeft ? 359.9f : 0f;
        float currentY = transform.GetChild(0).localEulerAngles.y;
        while (Mathf.Abs(currentY - goalRot) > 5f)
        {
            currentY = Mathf.Lerp(currentY, goalRot, Time.deltaTime * 4f);
            transform.GetChild(0).localRotation = Quaternion.Euler(0, currentY, 0);
            yield return null;
        }
    }

    IEnumerator OpenDoor()
    {
        AudioManager.instance.PlayOneShotAt(transform.position, 0.7f, 0.9f, 1.1f, openSound, 3, 12);
		// A left swing starts at 359, so the lerp goes down to 255 without passing through the
		// right-side angles it would cross if it started from 0.
		transform.GetChild(0).localRotation = Quaternion.identity;
        float goalRot = openLeft ? 255f : 105f;
		if(openLeft)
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
