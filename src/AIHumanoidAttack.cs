/*
 * A sword humanoid that walks to its target and, on reaching stop distance, backs off if too close
 * or starts a random attack from attackInfos. _attackTimeCounter is shared state: while it is
 * positive no new attack starts and a sword clash counts as a parry, which cancels the attack,
 * disables the sword and opens a one-second damage window. EnableSword and DisableSword switch the
 * sword collider, and LateUpdate eases the AimIK axis toward the current attack's swing direction.
 */
using RootMotion.FinalIK;
using UnityEngine;

public class AIHumanoidAttack : AIWalkToEnemy
{
    [Header("Attack Configuration")]
    public AttackInfos[] attackInfos;
    public EnemySword enemySword;
    public bool onlyDamageWhenParried;
    public AimIK ik;
    public bool parryDoesBulletTime = true;
    public Vector3 animatedSwingDirection;
    public AudioClip stepSound;
    public AudioClip attackSound;

    private int _currentAttack;
    private float _attackTimeCounter;
    private Collider _enemySwordCollider;
    private LivingBase _livingBase;
    /// <summary>
    /// Seconds left in the post-parry window; while it is at or above zero, damage gets through
    /// when onlyDamageWhenParried is set.
    /// </summary>
    private float _canDamageCounter;
    private Vector3 _currentAimDir;

    [System.Serializable]
    public class AttackInfos
    {
        public string animationId;
        public float attackTime;
        public Vector3 animSwingDir = new Vector3(0, 0, 1);
    }

    public override void Start()
    {
        base.Start();

        //Sword Clash
        enemySword.SwordClashEvent += new EnemySword.OnSwordClash(EnemySword_SwordClashEvent);
        _enemySwordCollider = enemySword.GetComponent<Collider>();

        _livingBase = GetComponent<LivingBase>();
        _livingBase.DeathEvent += _livingBase_DeathEvent;

        ik.solver.target = GameHandler.instance.playerHeadset;

        // The sword collider starts off and is switched on only by EnableSword.
        DisableSword();
    }

    private void _livingBase_DeathEvent()
    {
        enemySword.enabled = false;
        _enemySwordCollider.enabled = true;
        Destroy(enemySword.GetComponent<EnemySword>());
        Destroy(GetComponentInChildren<FixedJoint>());
    }

    public void PlayStepSound()
    {
        AudioManager.instance.PlayOneShotAt(transform.position, 0.8f, 0.95f,1.05f ,stepSound, 0, 12);
    }

    public void PlayAttackSound()
    {
        AudioManager.instance.PlayOneShotAt(transform.position, 0.8f, 0.95f, 1.05f, attackSound, 0, 12);
    }
    private void EnemySword_SwordClashEvent()
    {
        //die
        if (_attackTimeCounter > 0)
        {
            _attackTimeCounter = -1;
            animo.SetTrigger("parried");
            if (parryDoesBulletTime)
            {
                GameHandler.instance.ActivateBulletTime(1.5f);
            }
            _canDamageCounter = 1.0f;

            DisableSword();
        }
    }

    public void EnableSword()
    {
        _enemySwordCollider.enabled = true;
    }

    public void DisableSword()
    {
        _enemySwordCollider.enabled = false;
    }

    /// <summary>
    /// Animationevent
    /// </summary>
    /// <param name="id"></param>
    public void SetCurrentAttack(int id)
    {
        animo.SetTrigger("attack" + id);
    }

    public override void Update()
    {
        base.Update();

        _canDamageCounter -= Time.deltaTime;
        _attackTimeCounter -= Time.deltaTime;

        if (onlyDamageWhenParried)
        {
            // Example: a parry sets the counter to 1.0, so the humanoid can be hurt for about one
            // second before invincibility returns.
            _livingBase.invincible = _canDamageCounter < 0;
        }

        animo.SetBool("inReachDistance", InReachDistance());
    }

    private void LateUpdate()
    {
        _currentAimDir = Vector3.Lerp(_currentAimDir, animatedSwingDirection, Time.deltaTime * 2.0f);
        // The eased direction is turned into world space by the IK transform's rotation, then into
        // the solver transform's local space for the aim axis.
        ik.solver.axis = ik.solver.transform.InverseTransformVector(ik.transform.rotation * _currentAimDir);

    }

    protected override void OnReachedStopDistance()
    {
        base.OnReachedStopDistance();

        //between half and end distance?
        if (Vector3.Distance(transform.position, customTarget.transform.position) < stopAtDistance * 0.7f)
        {
            // Example: with stopAtDistance 2 the humanoid backs off inside 1.4 units, and the
            // 1.6-second counter holds off any new attack meanwhile.
            animo.SetTrigger("walkBack");
            _attackTimeCounter = 1.6f;
        }


        if (_attackTimeCounter <= 0)
        {
            // Random.Range with ints excludes the upper bound, so every entry can be picked;
            // attackInfos needs at least one entry.
            var currentAttack = attackInfos[Random.Range(0, attackInfos.Length)];

            animo.SetTrigger(currentAttack.animationId);
            _attackTimeCounter = currentAttack.attackTime;
            animatedSwingDirection = currentAttack.animSwingDir;
        }
    }
}
