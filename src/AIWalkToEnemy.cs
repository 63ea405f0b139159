/*
 * Base walker for enemies: on seeing its target it computes a NavMesh path, and each physics step
 * it follows the path's corners until it is within stopAtDistance of customTarget. Subclasses hook
 * in through OnReachedStopDistance, MoveRoutine and OnNoPath, while the interrupted flag and the
 * stun timer pause movement. Movement either sets the rigidbody's horizontal velocity or, with
 * root motion, only turns the body and leaves the motion to the animation.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class AIWalkToEnemy : AI
{
    [Header("Configuration")]
    public float moveSpeed = 2.0f;
    public float animatorSpeedRandomize = 0.05f;
    public float minDistanceToWaypointForNext = 0.25f;
    public float stopAtDistance = 0;
    public float animationSpeed = 1;
    public float smoothLookStrength = 4.0f;
    public bool usesRootMotion;

    private int currentCornerIndex = 1;
    private NavMeshPath navPath;

    public UnityEvent EventReachedStopDistance;

    protected bool interrupted; //if an event is interrupting the walking then this gets set to true

    [Header("Animation")]
    public bool updateIsGrounded; //very useful for animation blending

    //positions for later calculations
    private Vector3 startPos;

    [Header("Helper Stuff")]
    public bool freezeRotX;
    public bool freezeRotZ;



    public override void Start()
    {
        base.Start();

        navPath = new NavMeshPath();
        startPos = transform.position;

        //animationspeed overwrite?
        if (animationSpeed != 1)
        {
            animo.SetFloat("speedMultiplier", animationSpeed);
        }
        else
        {
            // Example: a randomize of 0.05 gives each enemy a speed multiplier between 0.95 and
            // 1.05.
            animo.SetFloat("speedMultiplier", Random.Range(1 - animatorSpeedRandomize, 1 + animatorSpeedRandomize));
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnHit(HitEventInfos infos, int dmg)
    {
        base.OnHit(infos, dmg);

        if (dmg == 0)
        {
            return; //dont fully activate if damage was zero (no damageable hit)
        }

        // Damaging hits stop movement for stunTime seconds and, if enabled, widen
        // recognitionDistance to looseDistance.
        stunTimer = stunTime;

        if (ignoreRecognitionDistanceWhenAttacked)
        {
            recognitionDistance = looseDistance;
        }
    }

    protected virtual void OnReachedStopDistance()
    {
        EventReachedStopDistance?.Invoke();
    }

    private float stunTimer;
    /// <summary>
    /// Calculates where to walk depending on the navmesh path and distance to waypoints
    /// </summary>
    private void FixedUpdate()
    {

        if(rigidb == null)
        {
            return;
        }

        //Fix rot bc bad leagcy reasons
        if (freezeRotX)
        {
            transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
        }

        if (freezeRotZ)
        {
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
        }

        //isGrounded
        if (updateIsGrounded)
        {
            animo.SetBool("isGrounded", enemyBase.IsGrounded(false, 0.05f, false, 0.5f));
        }

        // The stun countdown runs every physics step, and the stun, interrupted and invalid-path
        // checks each end the step before any movement.
        stunTimer -= Time.fixedDeltaTime;
        if (stunTimer > 0)
        {
            return;
        }

        if (interrupted)
        {
            return;
        }

        if (navPath.status == NavMeshPathStatus.PathInvalid && !hasSeenTarget)
        {
            return;
        }

        //reached destination?
        if (Vector3.Distance(transform.position, customTarget.position) < stopAtDistance)
        {
            // OnReachedStopDistance runs on every physics step spent within stop distance, not
            // once on arrival.
            OnReachedStopDistance();
            return;
        }

        //do we have a path?
        if (currentCornerIndex < navPath.corners.Length)
        {
            // Corner 0 is the path's start point, which is why OnSeePlayer resets the index to 1.
            Vector3 goalPoint = navPath.corners[currentCornerIndex];
            // Heights are flattened to the enemy's own so that slopes do not stop a corner from
            // counting as reached, and the move toward it stays level.
            goalPoint.y = transform.position.y;
            Vector3 currentPosition = transform.position;
            //next corner path?
            if (Vector3.Distance(goalPoint, currentPosition) < minDistanceToWaypointForNext)
            {
                // When a corner is close enough the index advances, but this step still moves
                // toward the corner just reached.
                currentCornerIndex++;
            }

            MoveRoutine(goalPoint);
        }
        else
        {
            // Running past the last corner, or having no corners, hands control to OnNoPath.
            OnNoPath(true);
        }
    }

    public virtual void OnNoPath(bool seesPlayer)
    {
    }

    public bool InReachDistance()
    {
        return Vector3.Distance(transform.position, customTarget.position) < stopAtDistance;
    }

    public virtual void MoveRoutine(Vector3 goalPoint)
    {
        var move = (goalPoint - transform.position).normalized * moveSpeed;

        if (usesRootMotion)
        {
            // With root motion only the facing is set here, and not while stunned.
            if (!IsStunned())
            {
                transform.rotation = SmoothLookY((goalPoint - transform.position).normalized, smoothLookStrength);
            }
        }
        else
        {
            // The vertical speed is kept, so gravity and jumps still act.
            rigidb.velocity = new Vector3(move.x, rigidb.velocity.y, move.z);
            rigidb.rotation = SmoothLookY(goalPoint - transform.position, smoothLookStrength);
        }
    }

    //seeing target and able to have a path
    public override void OnSeePlayer()
    {
        // A target tagged MainCamera is replaced by the player's living transform for pathfinding.
        Transform target = customTarget.tag == "MainCamera" ? GameHandler.instance.playerLiving.transform : customTarget;
        // The path ends at the target's x and z but at this enemy's height plus 0.5, and it starts
        // 0.1 above this enemy.
        var pos = new Vector3(target.position.x, transform.position.y + 0.5f, target.position.z);

        if (NavMesh.CalculatePath(transform.position + new Vector3(0, 0.1f, 0), pos, NavMesh.AllAreas, navPath))
        {
            // The corner index and the seesTarget flag change only when a path is found.
            currentCornerIndex = 1;
            animo.SetBool("seesTarget", true);
        }
    }

    public void OnDrawGizmos()
    {
        if (navPath == null)
        {
            return;
        }

        Gizmos.color = Color.magenta;
        foreach (var corner in navPath.corners)
        {
            Gizmos.DrawWireSphere(corner, 0.2f);
        }
    }

    public override void OnLoosePlayer()
    {
        animo.SetBool("seesTarget", false);
    }
}
