/*
 * Base behaviour for enemies that checks at a fixed interval whether a target transform is in
 * range and in line of sight, then raises UnityEvents, C# events and abstract hooks when the
 * target is seen or lost. OnEnable fills in missing component references, defaults the target to
 * the player headset, subscribes to player and enemy hit and death events, and sets the check
 * interval from the recognition quality; OnDisable removes those subscriptions. Update counts the
 * stun timer down and runs CheckForTarget on the interval, so subclasses that override Update must
 * call the base. Being hit stuns the AI, and no checks happen while it is stunned.
 */
using UnityEngine;
using UnityEngine.Events;
public abstract class AI : MonoBehaviour
{
    public UnityEvent EventSeePlayer;
    public UnityEvent EventLoosePlayer;
    public bool disableOnDeath;
    public Collider collToDisableOnDeath;

    [Header("Recognition")]
    public Transform eyesPos;
    public float recognitionDistance;
    /// <summary>
    /// Distance at or beyond which a seen target is lost. CheckForTarget tests this with &gt;=,
    /// while recognitionDistance is tested with &lt;.
    /// </summary>
    public float looseDistance;
    public float stunTime;
    public bool ignoreRecognitionDistanceWhenAttacked;
    public LayerMask occlusionMask;
    public RECOGNITION_QUALITY recognitionQuality = RECOGNITION_QUALITY.LOW;
    public Transform customTarget;
    public Vector3 exclamationOffset;

    [HideInInspector] public bool hasSeenTarget = false;

    [Header("Override only if not in same Transform")]
    public EnemyBase enemyBase;
    public Rigidbody rigidb;
    public Animator animo;

    /// <summary>
    /// Set to stunTime on each hit and reduced every Update. It keeps going below zero after it
    /// runs out, which IsStunned treats the same as zero.
    /// </summary>
    float _stunTimer = 0f;

    float _lastRecognitionCheck = 0f;
    /// <summary>
    /// Seconds between recognition checks, set by InitRecognition. An enum value not listed there
    /// leaves it at 0, so a check runs every frame in which time advanced.
    /// </summary>
    float _recognitionCheckTime = 0f;

    public enum RECOGNITION_QUALITY
    {
        EXTREME,
        HIGH,
        MEDIUM,
        LOW
    }

    [Header("Exclamation Mark")]
    public bool showExclamationMark = true;

    // delegates
    public delegate void OnExclamationMark();
    public event OnExclamationMark OnExclamation;
    public delegate void OnSeeTarget_();
    public event OnSeeTarget_ OnSeesTarget;

    public abstract void OnSeePlayer();
    public abstract void OnLoosePlayer();

    // Start is called before the first frame update
    public virtual void Start()
    {

    }

    //onEnable is called after awake
    public virtual void OnEnable()
    {
        if (animo == null)
            animo = GetComponent<Animator>();
        if (enemyBase == null)
        {
            enemyBase = GetComponent<EnemyBase>();
        }
        if (rigidb == null)
            rigidb = GetComponent<Rigidbody>();

        // The player's hit event is only subscribed when playerLiving exists. In that case
        // customTarget falls back to the headset only if no target was assigned.
        if (GameHandler.instance.playerLiving != null)
        {
            GameHandler.instance.playerLiving.HitEvent += PlayerLiving_HitEvent;
            if (customTarget == null)
            {
                // Cache Player Headset
                customTarget = GameHandler.instance.playerHeadset.transform;
            }
        }

        InitRecognition();
        // enemyBase must be found on this object or assigned beforehand, because it is
        // dereferenced here.
        enemyBase.HitEvent += OnHit;
        enemyBase.DeathEvent += EnemyBase_DeathEvent;
    }

    public bool IsStunned()
    {
        return _stunTimer > 0f;
    }

    private void EnemyBase_DeathEvent()
    {
        if (disableOnDeath)
            this.enabled = false;
        if (collToDisableOnDeath)
            collToDisableOnDeath.enabled = false;
    }

    private void PlayerLiving_HitEvent(HitEventInfos infos, int dmg)
    {
        // Only player hits whose source GameObject is this AI's own count as this AI hitting the
        // player.
        if (infos.gameObject == this.gameObject)
            OnHitPlayer();
    }

    public virtual void OnHitPlayer()
    {

    }

    private void InitRecognition()
    {
        // Higher quality means a shorter interval: EXTREME checks every 0.1 s and LOW every 1.2 s.
        switch (recognitionQuality)
        {
            case RECOGNITION_QUALITY.EXTREME:
                _recognitionCheckTime = 0.1f;
                break;
            case RECOGNITION_QUALITY.HIGH:
                _recognitionCheckTime = 0.2f;
                break;
            case RECOGNITION_QUALITY.MEDIUM:
                _recognitionCheckTime = 0.5f;
                break;
            case RECOGNITION_QUALITY.LOW:
                _recognitionCheckTime = 1.2f;
                break;
            default: break;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, recognitionDistance);
    }

    public virtual void OnDisable()
    {
        enemyBase.HitEvent -= OnHit;
        enemyBase.DeathEvent -= EnemyBase_DeathEvent;
        if (GameHandler.instance.playerLiving)
            GameHandler.instance.playerLiving.HitEvent -= PlayerLiving_HitEvent;
        CancelInvoke();
    }

    public virtual void OnHit(HitEventInfos infos, int dmg)
    {
        // Each hit restarts the stun at the full stunTime instead of adding to what remains.
        _stunTimer = stunTime;
        if (ignoreRecognitionDistanceWhenAttacked)
        {
            // Raising recognitionDistance to looseDistance lasts for the rest of this instance's
            // life, and later hits simply repeat it.
            recognitionDistance = looseDistance;
        }
    }

    public void SetTrigger(string s)
    {
        animo.SetTrigger(s);
    }

    /// <summary>
    /// Send a linecast to target and check if target was seen.
    /// </summary>
    public virtual void CheckForTarget()
    {
        if (customTarget == null)
            return;

        var dist = Vector3.Distance(transform.position, customTarget.position);
        // The stun check comes before any state change, so a stunned AI neither loses nor spots
        // the target.
        if (_stunTimer > 0)
            return;

        // Loss by distance is tested before the sight test. If recognitionDistance is larger than
        // looseDistance, a target between the two is lost and then seen again in the same check.
        if (dist >= looseDistance && hasSeenTarget)
        {
            hasSeenTarget = false;
            EventLoosePlayer?.Invoke();
            OnLoosePlayer();
        }

        if (dist < recognitionDistance)
        {
            // Casts from eyesPos, or from the pivot when eyesPos is unset, to the target. Any
            // collider in occlusionMask blocks sight; triggers are ignored.
            bool isOccluded = Physics.Linecast(eyesPos != null ? eyesPos.position : transform.position, customTarget.position, occlusionMask, QueryTriggerInteraction.Ignore);
            if (isOccluded)
            {
                if (hasSeenTarget)
                {
                    hasSeenTarget = false;
                    EventLoosePlayer?.Invoke();
                    OnLoosePlayer();
                }
            }
            else
            {
                // The exclamation mark and OnExclamation only fire on the change from unseen to
                // seen.
                if (!hasSeenTarget && showExclamationMark)
                {
                    OnExclamation?.Invoke();
                    var obj = Instantiate(GameHandler.instance.exclamationMark, transform.position + exclamationOffset, Quaternion.identity);
                    obj.GetComponent<HitSplash>().SetHitSplash("!", ATTACKTYPE.UNDEFINED);
                }
                // While the target stays visible, the seen events and OnSeePlayer fire on every
                // check and not just the first. Subclasses rely on this as a repeating tick at the
                // recognition interval.
                hasSeenTarget = true;
                EventSeePlayer?.Invoke();
                OnSeePlayer();
                OnSeesTarget?.Invoke();
            }
        }
    }

    public void SetAlwaysAttackTarget()
    {
        // 999 makes both ranges effectively unlimited, but occlusion still decides visibility.
        looseDistance = 999;
        recognitionDistance = 999;
    }

    /// <summary>
    /// Smoothly looks at a direction horizontally (upwards) only
    /// </summary>
    /// <param name="newDirection"></param>
    /// <param name="strength"></param>
    /// <returns></returns>
    public Quaternion SmoothLookY(Vector3 newDirection, float strength = 4f)
    {
        // The lerp factor is strength times deltaTime. For example, 4 × 0.016 ≈ 0.064 of the
        // remaining turn per frame at 60 fps. Pitch and roll are then zeroed so only yaw remains.
        var val = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(newDirection), strength * Time.deltaTime);
        val.eulerAngles = new Vector3(0, val.eulerAngles.y, 0);
        return val;
    }

    /// <summary>
    /// Smoothly look at a direction in xyz coordinates.
    /// </summary>
    public Quaternion SmoothLookXYZ(Vector3 newDirection, Vector3 up, float strength = 4f)
    {
        var val = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(newDirection, up), strength * Time.deltaTime);
        val.eulerAngles = new Vector3(val.eulerAngles.x, val.eulerAngles.y, val.eulerAngles.z);
        return val;
    }

    public virtual void Update()
    {
        _stunTimer -= Time.deltaTime;
        // _lastRecognitionCheck starts at 0. With LOW quality (1.2 s), the first check happens on
        // the first frame after Time.time passes 1.2, and later checks roughly every 1.2 s after
        // that.
        if ((Time.time - _lastRecognitionCheck) > _recognitionCheckTime)
        {
            _lastRecognitionCheck = Time.time;
            CheckForTarget();
        }
    }
}
