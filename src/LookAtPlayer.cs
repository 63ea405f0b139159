/*
 * Turns this object to face the player's head, or a custom target, once it is within
 * distanceToBeginLooking. A coroutine waits 0.35 s, then loops. It turns every frame while the
 * target is in range and checks once a second while it is out of range. When clamping is on, the
 * rotation is clamped to a limited pitch and yaw range. If a watched LivingBase dies, its
 * DeathEvent removes this component, which also stops the coroutine it started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LookAtPlayer : MonoBehaviour
{
    public bool clampRotation = true;
    public float distanceToBeginLooking;
    public bool turnBodyWhenLookingToFar;
    public Transform customTarget;

    public LivingBase livingToWatch;

    void Start()
    {
        if (livingToWatch)
        {
            livingToWatch.DeathEvent += LivingToWatch_DeathEvent;
        }
        StartCoroutine(LookTest());
    }

    private void LivingToWatch_DeathEvent()
    {
        // Removes only this component; the object itself stays.
        Destroy(this);
    }

    IEnumerator LookTest()
    {
		yield return new WaitForSeconds(0.35f);

        // Without a headset, the coroutine ends and never tries again.
        if (GameHandler.instance.playerHeadset == null)
        {
            yield break;
        }

        while (true)
        {
            Vector3 target;
            if (customTarget == null)
            {
                // Aims 0.1 below the headset.
                target = GameHandler.instance.playerHeadset.position - new Vector3(0, 0.1f, 0);
            }
            else 
            {
                target = customTarget.position;
            }


            if (Vector3.Distance(transform.position, target) < distanceToBeginLooking)
            {
                Vector3 direction = target - transform.position;
                transform.rotation = SmoothLook(direction);

                // Euler angles run from 0 to 360, so they are mapped to -180 to 180 before
                // clamping; 350 becomes -10.
                float xAngle = transform.localEulerAngles.x;
                if (xAngle > 180) xAngle -= 360;
                float yAngle = transform.localEulerAngles.y;
                if (yAngle > 180) yAngle -= 360;
                if (clampRotation)
                {
                    // Pitch is held to ±20 and yaw to ±70, and roll is zeroed. The next frame
                    // blends from this clamped rotation.
                    transform.localEulerAngles = new Vector3(Mathf.Clamp(xAngle, -20, 20), Mathf.Clamp(yAngle, -70, 70), 0);
                }
                yield return null;
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
        }
    }

    public Quaternion SmoothLook(Vector3 newDirection)
    {
        // Moves 4 * deltaTime of the way each frame, about 7% at 60 fps.
        return Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(newDirection), 4f * Time.deltaTime);
    }
}
