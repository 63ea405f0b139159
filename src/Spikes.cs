/*
 * Raises and lowers spikes in a loop while the player is near or absent, turning the damage
 * collider on with each rise and off with each fall. One coroutine started in Start drives the
 * phases, and each move runs in its own DoMovement coroutine. DeactivatePermanently ends the loop
 * once its current pass is done, after which the spikes sink and stay harmless.
 */
using UnityEngine;

/// <summary>
/// Moving Spikes you can stand on without taking damage
/// </summary>
public class Spikes : MonoBehaviour
{
    public bool upOnStart = true;
    public Collider dmgCollider;
    public float stayUpTime = 2;
    public float stayDownTime = 2;
    public float moveDownAmount = -0.4f;
    public AudioClip soundSpikesUp, soundSpikesDown;

    private bool up;
    private float stayCounter;
    private bool deactivated = false;

    /// <summary>
    /// Repeated calls return early; the flag is only read by the loop condition in UpdateSpikes, so
    /// a pass already underway runs to its end.
    /// </summary>
    public void DeactivatePermanently()
    {
        if (deactivated)
            return;

        up = true;
        stayCounter = stayUpTime;
        deactivated = true;
    }

    void Start()
    {
        up = upOnStart;
        // Local y of 0 is the raised rest and moveDownAmount the lowered one; DoMovement snaps to
        // these same two heights.
        transform.localPosition = new Vector3(transform.localPosition.x, up ? 0 : moveDownAmount, transform.localPosition.z);
        StartCoroutine(UpdateSpikes());
    }

    System.Collections.IEnumerator UpdateSpikes()
    {
        while (!deactivated)
        {
            // When farther than 15 units, the check repeats every second.
            if (GameHandler.instance.playerLiving == null || Vector3.Distance(GameHandler.instance.playerLiving.transform.position, transform.position) < 15)
            {
                // Spikes that start lowered begin with the down phase.
                if (up)
                    yield return new WaitForSeconds(stayUpTime);
                //down
                StartCoroutine(DoMovement(true));
                if (AudioManager.instance != null)
                    AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.9f, 1.1f, soundSpikesDown, 0, 8);

                // The collider switches as the movement starts, not when it ends, so the spikes
                // stop hurting as soon as they begin to sink.
                if (dmgCollider)
                    dmgCollider.enabled = false;

                yield return new WaitForSeconds(stayDownTime);
                //up
                StartCoroutine(DoMovement(false));
                up = true;
                if (AudioManager.instance != null)
                    AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.9f, 1.1f, soundSpikesUp, 0, 8);

                if (dmgCollider)
                    dmgCollider.enabled = true;
            }
            else
            {
                yield return new WaitForSeconds(1);
            }
        }
        //final deactivation
        yield return new WaitForSeconds(0.25f);
        // After deactivation the spikes sink one final time and stay down, harmless like any
        // lowered spikes; the 0.25 s wait lets any movement still running finish first.
        StartCoroutine(DoMovement(true));
        if (dmgCollider)
            dmgCollider.enabled = false;
    }

    /// <summary>
    /// True means moving down: 3 units per second downward until local y reaches moveDownAmount,
    /// otherwise upward until 0. Example: from 0 down to -0.4 takes about 0.13 s.
    /// </summary>
    System.Collections.IEnumerator DoMovement(bool up)
    {
        while (true)
        {
            transform.Translate(0, (up ? -3 : 3) * Time.deltaTime, 0);

            // Any overshoot from the last frame's step is snapped back to the exact rest height.
            if (up && transform.localPosition.y <= moveDownAmount)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, moveDownAmount, transform.localPosition.z);
                break;
            }
            else if (!up && transform.localPosition.y >= 0)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
                break;
            }
            yield return null;
        }
    }
}
