/*
 * Flying enemy that wanders between random nearby points and homes in on the player headset once
 * it sees the target. FixedUpdate turns toward the current target and drives the rigidbody forward
 * at moveSpeed. After a hit, stunCooldown pauses that drive so the knockback can play out.
 * OnEnable randomizes speeds and the target height, OnLoosePlayer picks a new wander point, and
 * Update plays a flapping sound at a fixed interval.
 */
using UnityEngine;

public class AIFlyToPlayer : AI
{
    [Header("Fly Around Specific")]
    public float moveSpeed;
    public float rotationSpeed = 1f;
    public float randomizeRotationSpeed;
    public float cooldownStun = 0.5f;
    public float randomizeMovespeed = 0.1f;

    public float nextTargetDist = 3f;

    public bool flyAroundRandomly = true;

    public float flappingSoundInterval;
    public AudioClip flappingSound;

    public bool randomizePlayerTargetHeight;

    /// <summary>
    /// Separate from the base stun timer: this one only stops the forward drive in FixedUpdate,
    /// while the base one blocks recognition.
    /// </summary>
    private float stunCooldown = 0;
    private Vector3 target = Vector3.zero;
    private Vector3 _randPlayerTargetHeight = Vector3.zero;

    private float _flappingSoundCounter;

    [Header("Debug Helper")]
    public Transform debugTargetPos;

    public override void OnEnable()
    {
        base.OnEnable();
        if (flyAroundRandomly)
            target = GetNewTargetPos();
        // The random offsets are added on every enable, so repeated enables move moveSpeed and
        // rotationSpeed further from their set values.
        moveSpeed += Random.Range(-randomizeMovespeed, randomizeMovespeed);
        rotationSpeed += Random.Range(-randomizeRotationSpeed, randomizeRotationSpeed);
        if (randomizePlayerTargetHeight)
            _randPlayerTargetHeight.y = Random.Range(-1f, 0f);
    }

    void Rot(float x, float y)
    {
        transform.Rotate(x * Time.deltaTime, y * Time.deltaTime, 0f);
    }

    public override void OnLoosePlayer()
    {
        if (flyAroundRandomly)
            target = GetNewTargetPos();
    }

    public override void OnSeePlayer()
    {

    }

    public override void OnHitPlayer()
    {
        base.OnHitPlayer();
    }

    public override void OnHit(HitEventInfos infos, int dmg)
    {
        base.OnHit(infos, dmg);
        var velocity = infos.gameObject.GetComponent<Velocity>();
        if (velocity != null)
        {
            // Knockback follows the hitting object's velocity, with speed set to its magnitude
            // divided by 10 and clamped to 2..5. For example, magnitude 30 gives 3, 10 gives 2,
            // and 80 gives 5.
            rigidb.velocity = velocity.velocity.normalized * Mathf.Min(5f, Mathf.Max(2f, (velocity.velocity.magnitude / 10)));
        }
        stunCooldown = cooldownStun;
        // A random impulse torque on x and y tumbles the body; z is left alone.
        rigidb.AddTorque(new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f), 0f), ForceMode.Impulse);
    }

    public override void Update()
    {
        base.Update();
        stunCooldown -= Time.deltaTime;
        _flappingSoundCounter += Time.deltaTime;

        if (_flappingSoundCounter > flappingSoundInterval)
        {
            _flappingSoundCounter = 0;
            AudioManager.instance.PlayOneShotAt(transform.position, 0.6f, 0.9f, 1.1f, flappingSound, 0, 6);
        }
    }

    public Vector3 GetNewTargetPos(int run = 0)
    {
        // Each horizontal offset is given the range ±nextTargetDist with an inner band of ±half of
        // it excluded. The vertical offset uses ±1 with ±0.01 excluded.
        Vector3 destination = transform.position + new Vector3(
                                Util.RandomWithExclusion(-nextTargetDist, nextTargetDist, -nextTargetDist * 0.5f, nextTargetDist * 0.5f),
                                Util.RandomWithExclusion(-1f, 1f, -0.01f, 0.01f),
                                Util.RandomWithExclusion(-nextTargetDist, nextTargetDist, -nextTargetDist * 0.5f, nextTargetDist * 0.5f)
                                );
        // Wander points are capped at 1.5 m; the chase target in FixedUpdate uses 1.6 m instead.
        if (destination.y > 1.5f && Settings.ceilingSafety)
            destination.y = 1.5f;
        var dirToDest = (destination - transform.position).normalized;
        // Each blocked linecast recurses with run+1. After 11 blocked tries (runs 0 to 10), the
        // call at run 11 returns the current position.
        if (run > 10)
        {
            Debug.Log("Too many tries at next target position!");
            return transform.position;
        }
        // Casting one unit past the destination keeps a margin, so points right against geometry
        // are rejected.
        if (Physics.Linecast(transform.position, destination + dirToDest, occlusionMask))
            return GetNewTargetPos(run + 1);
        return destination;
    }

    private void FixedUpdate()
    {
        // Logic to choose path
        SmoothLook(target - transform.position);

        // During the cooldown the body still turns, but its velocity is left to physics.
        if (stunCooldown > 0) //Let the physics affect movement
            return;
        rigidb.velocity = transform.forward * moveSpeed;
        // if close to target
        if (Vector3.Distance(transform.position, target) < 0.5f && !hasSeenTarget && flyAroundRandomly)
        {
            target = GetNewTargetPos();
        }
        if (hasSeenTarget)
        {
            // While the target is seen, the chase point is refreshed every physics step.
            target = GameHandler.instance.playerHeadset.position + _randPlayerTargetHeight;
            if (Settings.ceilingSafety && target.y > 1.6f)
                target.y = 1.6f;
        }
        if (debugTargetPos)
            debugTargetPos.position = target;
    }

    void SmoothLook(Vector3 newDirection)
    {
        // Uses fixedDeltaTime because this is called from FixedUpdate.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(newDirection), rotationSpeed * Time.fixedDeltaTime);
    }
}
