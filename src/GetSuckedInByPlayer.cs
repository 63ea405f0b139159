/*
 * Base for pickups that fly to the player once the player's trigger touches them. The flight
 * pushes the rigidbody toward a point below the headset with a growing force. A subclass's
 * OnSuckIn runs when the pickup is within 0.5 units, and then the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RotateWhenIdle))]
[RequireComponent(typeof(Rigidbody))]
public abstract class GetSuckedInByPlayer : MonoBehaviour
{
    private RotateWhenIdle rotateWhenIdle;
    private Rigidbody rigidb;

    /// <summary>
    /// Stays set once the pull starts, so further trigger contacts don't start a second coroutine.
    /// </summary>
    private bool coroutineRunning = false;

    public virtual void Start()
    {
        rotateWhenIdle = GetComponent<RotateWhenIdle>();
        rigidb = GetComponent<Rigidbody>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.tag.IsPlayerTag() || coroutineRunning)
        {
            return;
        }

        coroutineRunning = true;
        StartCoroutine(MoveTowardsPlayer());
    }

    IEnumerator MoveTowardsPlayer()
    {
        // Gravity and the idle bobbing are switched off so that the pull force alone moves the
        // item toward the player.
        rigidb.useGravity = false;
        rotateWhenIdle.enabled = false;
        // The target sits 0.7 below the headset and is re-read every frame.
        Vector3 desiredPos = GameHandler.instance.playerHeadset.position + new Vector3(0, -0.7f, 0);
        float speedMulti = 1.5f;

        while (Vector3.Distance(transform.position, desiredPos) > 0.5f)
        {
            // The multiplier rises by 0.25 each frame from 1.5 and stops at 10 after 34 frames.
            if (speedMulti < 10)
            {
                speedMulti += 0.25f;
            }
            desiredPos = GameHandler.instance.playerHeadset.position + new Vector3(0, -0.7f, 0);
            // The force grows with the distance, so far pickups are pulled harder.
            rigidb.AddForce((desiredPos - transform.position) * speedMulti);
            yield return null;
        }
        // The reward is granted before the object is destroyed, so OnSuckIn can still read this
        // pickup's fields.
        OnSuckIn();
        Destroy(gameObject);
    }

    public abstract void OnSuckIn();
}
