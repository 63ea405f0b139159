/*
 * A walker that moves only by jumping: whenever it is grounded and the cooldown has run out, it
 * sets a velocity toward the next path corner, or toward its target when there is no path, and
 * raises JumpEvent. The cooldown runs down each frame in Update and is reset to timeBetweenJumps
 * on every jump.
 */
using UnityEngine;

public class AIJumpToEnemy : AIWalkToEnemy
{
    public delegate void OnJump();

    [Header("Jump Specific")]
    public float jumpStrength = 3.0f;

    public string triggerJump = "";

    [Range(0, 1)]
    public float jumpVolume = 1.0f;
    public float timeBetweenJumps = 0.25f;

    public AudioClip jumpSound;
    public float boxCastExtends = 0.25f;
    public event OnJump JumpEvent; //invoked when the enemy jumps

    private float _jumpDelayCounter;

    public override void Update()
    {
        base.Update();

        _jumpDelayCounter -= Time.deltaTime;

        if (Settings.ceilingSafety)
        {
            // With ceiling safety on, above a height of 1.5 the enemy loses 50 units per second of
            // upward speed while rising.
            if (transform.position.y > 1.5f && rigidb.velocity.y > 0)
            {
                rigidb.velocity = new Vector3(rigidb.velocity.x, rigidb.velocity.y - Time.deltaTime * 50, rigidb.velocity.z);
            }
        }
    }

    public override void MoveRoutine(Vector3 goalPoint)
    {
        rigidb.rotation = SmoothLookY(goalPoint - transform.position, 4.0f);

        if (enemyBase.IsGrounded(false, 0.075f, true, boxCastExtends))
        {
            if (_jumpDelayCounter < 0)
            {
                _jumpDelayCounter = timeBetweenJumps;

                // Example: moveSpeed 2 and jumpStrength 3 toward a corner straight ahead along z
                // give a velocity of (0, 3, 2).
                var jumpDir = (goalPoint - transform.position).normalized * moveSpeed;
                rigidb.velocity = new Vector3(jumpDir.x, jumpStrength, jumpDir.z);

                // An empty trigger name skips the animator.
                if (triggerJump.Length > 0)
                {
                    animo.SetTrigger(triggerJump);
                }

                if (jumpSound != null)
                {
                    AudioManager.instance.PlayOneShotAt(transform.position, jumpVolume, 0.9f, 1.1f, jumpSound, 1, 8, false);
                }

                JumpEvent?.Invoke();
            }
        }
    }

    public override void OnNoPath(bool seesPlayer)
    {
        base.OnNoPath(seesPlayer);

        // Here the direction uses the target's full position, so a higher or lower target shortens
        // the horizontal part of the jump.
        var target = customTarget != null ? customTarget : GameHandler.instance.playerLiving.transform;

        if (enemyBase.IsGrounded(false, 0.075f, true, boxCastExtends))
        {
            if (_jumpDelayCounter < 0)
            {
                _jumpDelayCounter = timeBetweenJumps;

                var jumpDir = (target.position - transform.position).normalized * moveSpeed;
                rigidb.velocity = new Vector3(jumpDir.x, jumpStrength, jumpDir.z);

                if (triggerJump.Length > 0)
                {
                    animo.SetTrigger(triggerJump);
                }

                if (jumpSound != null)
                {
                    AudioManager.instance.PlayOneShotAt(transform.position, jumpVolume, 0.9f, 1.1f, jumpSound, 1, 8, false);
                }

                JumpEvent?.Invoke();
            }
        }
    }
}
