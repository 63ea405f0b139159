using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A "wall" (or any other gameobject) moved at the given direction, can be used to constrict the player in some situations
/// </summary>
public class MovingWall : MonoBehaviour
{
    [Header("Configuration")]
    [Range(0, 2)]
    public float moveOutAmount = 2;
    public float moveSpeed = 1;
    public AudioClip moveSound;
    public float switchDelay = 0.5f;

    private float moveOutCounter;

    private bool _isMovingOut;

    private Vector3 startPos;

    void OnEnable()
    {
        // Restarted on every enable, after OnDisable stopped the previous run.
        StartCoroutine(MoveWall());
    }

    IEnumerator MoveWall()
    {
        //wait two frames
        yield return null;
        // The start position is read two frames late so anything that places the wall during its
        // first frames counts as its resting spot.
        yield return null;

        // startPos is re-read on an enable only while the wall rests; a wall disabled mid-stroke
        // keeps its rest and its counter, and resumes the stroke from there.
        if (moveOutCounter <= 0)
        {
            startPos = transform.position;
        }

        while (true)
        {
            yield return new WaitForSeconds(switchDelay);
            //skip rest of while loop while player is to far away
            while(Vector3.Distance(GameHandler.instance.playerLiving.transform.position,transform.position) > 12)
            {
                // The cycle sleeps while the player is over 12 units away, rechecking every 2
                // seconds.
                yield return new WaitForSeconds(2);
            }

            AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.95f, 1.05f, moveSound, 1, 8);
            _isMovingOut = true;
            // moveOutCounter is never reset; it ends slightly past 0 or moveOutAmount after each
            // loop, and the clamps below snap the position.
            while (moveOutCounter < moveOutAmount)
            {
                transform.position = startPos + transform.forward * moveOutCounter;
                moveOutCounter += Time.deltaTime * moveSpeed;
                yield return null;
            }
            // Snap to the exact end, since the last step can overshoot by up to deltaTime *
            // moveSpeed.
            transform.position = startPos + transform.forward * moveOutAmount;
            _isMovingOut = false;
            yield return new WaitForSeconds(switchDelay);
            AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.95f, 1.05f, moveSound, 1, 8);
            while (moveOutCounter > 0)
            {
                transform.position = startPos + transform.forward * moveOutCounter;
                moveOutCounter -= Time.deltaTime * moveSpeed;
                yield return null;
            }
            transform.position = startPos;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (Util.IsPlayerTag(other.tag))
        {
            if (_isMovingOut)
            {
                // The player is pushed only during the outward stroke and at the wall's own speed,
                // so it is shoved rather than dragged back on return.
                GameHandler.instance.bodyPhysics.ApplyBodyVelocity(transform.forward * moveSpeed, false, false);
            }
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
