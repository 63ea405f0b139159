/*
 * Enemy that patrols a loop of waypoints until it sees the target. After that it stops patrolling,
 * turns to the player and fires a spread of projectiles every shootDelay seconds.
 * _shootDelayCounter drives both the fire timing and the scale of projectileVis, which grows over
 * the last 1.25 s before each shot. Losing the player puts the counter back to one second short of
 * firing.
 */
using UnityEngine;

public class AIFlyingBook : AI
{
    [Header("Flying Book Specific")]
    public GameObject bulletToShoot;
    public float shootDelay;
    public float bulletSpeed;
    public Transform shootPos;
    public Transform projectileVis;

    public float moveSpeed;
    public Transform[] pathToTravel;

    public int projectilesToShootAtOnce = 1;
    public float projectileDegrees = 20f;

    [Header("Audio")]
    public AudioClip shootingSound;

    private float _shootDelayCounter;

    int _moveTargetIndex = 0;

    float _currentMoveSpeed;

    public override void Start()
    {
        base.Start();
        // Starting one second short makes the first shot come about 1 s after the player is first
        // seen, not a full delay.
        _shootDelayCounter = shootDelay - 1f;
        transform.rotation = Quaternion.identity;
    }

    public override void OnLoosePlayer()
    {
        _shootDelayCounter = shootDelay - 1f;
    }

    public override void OnSeePlayer()
    {
    }

    public override void Update()
    {
        base.Update();
        // Scale is max(0, 1.25 − time left). For example, with shootDelay 3 and counter 2.5 the
        // scale is 0.75; right after a shot the counter is 0, giving max(0, −1.75) = 0.
        projectileVis.localScale = Vector3.one * Mathf.Max(0f, 1.25f - (shootDelay - _shootDelayCounter));
        if (hasSeenTarget)
        {
            _shootDelayCounter += Time.deltaTime;
            if(_shootDelayCounter > shootDelay)
            {
                // The counter resets to 0 rather than subtracting shootDelay, so any extra time
                // past the delay is dropped.
                _shootDelayCounter = 0;
                GameHandler.instance.FireMultiProjectile(projectilesToShootAtOnce, projectileDegrees, transform, (GameHandler.instance.playerLiving.transform.position - transform.position).normalized, bulletToShoot, shootPos.position, null, bulletSpeed, shootingSound);
            }
            var lookQauternion = SmoothLookY(GameHandler.instance.playerLiving.transform.position - transform.position, 4f);
            // Keeps the rigidbody's pitch and roll and replaces only the yaw.
            transform.eulerAngles = new Vector3(rigidb.rotation.eulerAngles.x, lookQauternion.eulerAngles.y, rigidb.rotation.eulerAngles.z);
        }
    }

    private void FixedUpdate()
    {
        // Once the target has been seen, no patrol movement happens.
        if (hasSeenTarget)
            return;

        if(pathToTravel != null && pathToTravel.Length > 0)
        {
            // A null waypoint is skipped, one per physics step.
            if(pathToTravel[_moveTargetIndex] == null)
            {
                _moveTargetIndex = (_moveTargetIndex + 1) % pathToTravel.Length;
                return;
            }
            // Within 0.33 units the index advances, wrapping from the last waypoint to 0 so the
            // path loops.
            if(Vector3.Distance(pathToTravel[_moveTargetIndex].position, transform.position) < 0.33f)
            {
                _moveTargetIndex = (_moveTargetIndex + 1) % pathToTravel.Length;
            }
            Vector3 targetDirection = (pathToTravel[_moveTargetIndex].position - transform.position).normalized;
            rigidb.MovePosition(transform.position + targetDirection * moveSpeed * Time.fixedDeltaTime);
            var lookQauternion = SmoothLookY(targetDirection, 4f);
            transform.eulerAngles = new Vector3(rigidb.rotation.eulerAngles.x, lookQauternion.eulerAngles.y, rigidb.rotation.eulerAngles.z);
        }
    }
}
