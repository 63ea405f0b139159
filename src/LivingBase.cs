/*
 * HitEventInfos carries a hit's source, attack type, contact point and source velocity to hit
 * listeners. LivingBase is a health component. It registers with GameHandler at start. DoHit
 * checks invincibility, the cooldown, inventory state, IsHitValid and tag filters. It then plays
 * feedback, raises HitEvent, calls OnHitEvent, removes health (ethereal health first) and runs
 * OnDeath once when the total drops to zero or below. Update ticks the hit cooldown, idle-sound
 * and grounded-check timers that these methods read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HitEventInfos
{
    public GameObject gameObject;
    public ATTACKTYPE attacktype;

    public Vector3 contactPos;
    public Vector3 hitVelocity;

    /// <summary>
    /// Leaves contactPos and hitVelocity at Vector3.zero.
    /// </summary>
    public HitEventInfos(GameObject _source, ATTACKTYPE _attackType)
    {
        this.gameObject = _source;
        this.attacktype = _attackType;
    }

    public HitEventInfos(GameObject _source, ATTACKTYPE _attackType, Vector3 _contactPos, Vector3 _hitVelocity)
    {
        this.gameObject = _source;
        this.attacktype = _attackType;
        this.contactPos = _contactPos;
        this.hitVelocity = _hitVelocity;
    }
}

public class LivingBase : MonoBehaviour
{
    public delegate void OnHit(HitEventInfos infos, int dmg);

    /// <summary>
    /// Raised from DoHit before the damage is removed, so listeners still see the health from
    /// before the hit.
    /// </summary>
    public event OnHit HitEvent;

    public delegate void OnDie();

    public event OnDie DeathEvent;

    [Header("Living Infos")]
    public int maxHealth;

    public float hitCooldown;
    public bool showHitSplashs;
    public Vector3 hitSplashOffset;
    public int health;
    public int etherealHealth;
    /// <summary>
    /// The sum of both pools is what decides death.
    /// </summary>
    public int RealHealth { get { return health + etherealHealth; } }

    [Header("Extras")]
    public bool destroyOnDeath = true;
    public bool invincible;

    /// <summary>
    /// Null or empty lets every source through; otherwise the source's tag must match an entry
    /// exactly.
    /// </summary>
    public string[] damageOnlyFromTag;

    public float isGroundedMinCheckDelay = 0.2f;

    [Header("Dismemberment and Ragdoll")]
    public DismemberObject[] objToDismemberOnDeath;

    [Header("Combat Settings")]
    public GameObject deathParticles;

    public Vector3 deathParticlesOffset;

    public PhysicMaterial hitImpactType;
    public GameObject extraHitParticles;

    [Header("Sound Settings")]
    public AudioClip[] hitSounds;

    public AudioClip[] deathSounds;
    public AudioClip[] idleSounds;
    public float idleSoundInterval;
    public float idleIntervalRandomize = 0.25f;
    public float minPitch = 0.8f;
    public float maxPitch = 1.2f;
    [Range(0f, 1f)]
    public float volume = 1f;

    protected Rigidbody rigidb;
    /// <summary>
    /// Set after a hit and counted down in Update. Any value above zero blocks DoHit, and the value
    /// may go below zero.
    /// </summary>
    protected float hitCooldownTimer;

    protected MeshRenderer meshRend;

    private float _idleSoundCounter = 0;
    private EffectHandler _effectHandler;
    private bool _isGrounded = false;
    /// <summary>
    /// Seconds since the last real ground test; IsGrounded compares it with
    /// isGroundedMinCheckDelay.
    /// </summary>
    private float _lastGroundedCheck = 0;

    //bool to track if killedcounter increase
    public bool _killed = false;

    public virtual void Start()
    {
        rigidb = GetComponent<Rigidbody>();
        meshRend = GetComponent<MeshRenderer>();
        health = maxHealth;
        GameHandler.instance.RegisterLiving(this);
        // Starting at the interval makes the first idle sound play on the first Update.
        _idleSoundCounter = idleSoundInterval;
        _effectHandler = GetComponent<EffectHandler>();
    }

    public virtual void OnDestroy()
    {
        GameHandler.instance.UnregisterLiving(this);
    }

    public void SmoothLook(Vector3 newDirection, float strength = 3f)
    {
        // The blend fraction is strength * deltaTime; with strength 3 at 60 fps, about 5% of the
        // way each frame.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(newDirection), strength * Time.deltaTime);
    }

    /// <summary>
    /// Returns the cached result unless isGroundedMinCheckDelay has passed or forceRefresh is set.
    /// With the default 0.2, calls less than 0.2 s apart share one physics test.
    /// </summary>
    public bool IsGrounded(bool forceRefresh = false, float checkDistance = 0.05f, bool boxMode = false, float boxExtends = 0.5f)
    {
        if (_lastGroundedCheck < isGroundedMinCheckDelay && !forceRefresh)
        {
            return _isGrounded;
        }
        else
        {
            _lastGroundedCheck = 0;

            if (boxMode)
            {
                // The cast starts 0.025 above the pivot, so ground touching the pivot is still
                // hit. The box is a thin slab, 0.025 tall, and only the Ground layer counts.
                _isGrounded = Physics.BoxCast(transform.position + new Vector3(0, 0.025f, 0), new Vector3(boxExtends, 0.0125f, boxExtends), Vector3.down, Quaternion.identity, checkDistance, LayerMask.GetMask("Ground"));
            }
            else
            {
                _isGrounded = Physics.Raycast(transform.position + new Vector3(0, 0.025f, 0), Vector3.down, checkDistance, LayerMask.GetMask("Ground"));
            }

            return _isGrounded;
        }
    }

    /// <summary>
    /// Ethereal health has no cap. Normal health is capped at maxHealth, e.g. health 8, max 10,
    /// heal 5 gives 10.
    /// </summary>
    public void Heal(int amount, bool isEthereal = false)
    {
        if (isEthereal)
        {
            etherealHealth += amount;
        }
        else
        {
            health += amount;
            health = Mathf.Min(health, maxHealth);
        }
    }

    /// <summary>
    /// Runs as a coroutine. Levitation turns gravity off and freezes Y for the duration. Afterwards
    /// gravity is switched on and only the Y freeze bit is cleared, so other constraints stay.
    /// Other potion types do nothing here.
    /// </summary>
    public virtual IEnumerator ApplyPotion(ItemPotion.POTIONTYPE potiontype, float duration)
    {
        switch (potiontype)
        {
            case ItemPotion.POTIONTYPE.LEVITATION:
                rigidb.useGravity = false;
                rigidb.constraints |= RigidbodyConstraints.FreezePositionY;
                yield return new WaitForSeconds(duration);
                rigidb.useGravity = true;
                rigidb.constraints &= ~RigidbodyConstraints.FreezePositionY;
                break;
            default:
                break;
        }
        yield return null;
    }

    /// <summary>
    /// Raises HitEvent without any of DoHit's checks or damage.
    /// </summary>
    public void InvokeHitEvent(HitEventInfos infos, int dmg)
    {
        HitEvent?.Invoke(infos, dmg);
    }

    public float DoHit(GameObject source, int dmg)
    {
        // Uses an undefined attack type and a zero hit position.
        return DoHit(source, dmg, ATTACKTYPE.UNDEFINED, Vector3.zero);
    }

    /// <summary>
    /// Override to reject hits; DoHit then starts a longer cooldown and deals nothing.
    /// </summary>
    public virtual bool IsHitValid(GameObject _source, int _damage, ATTACKTYPE _attacktype, Vector3 _hitPos)
    {
        return true;
    }

    /// <summary>
    /// Returns the requested damage when the hit lands, and 0 when any early check rejects it.
    /// Checks run before any feedback, so rejected hits make no sound or particles.
    /// </summary>
    public virtual float DoHit(GameObject _source, int _damage, ATTACKTYPE _attackType, Vector3 _hitPos = default(Vector3), bool _critical = false)
    {
        if (invincible || hitCooldownTimer > 0)
        {
            return 0f;
        }

        ItemBase item = GetComponent<ItemBase>();
        if (item != null && item.isInInventory)
        {
            return 0f; //Dont allow any attack damage on in-inventory items
        }

        if (!IsHitValid(_source, _damage, _attackType, _hitPos))
        {
            // For example, a hitCooldown of 0.4 blocks further hits for 0.5 s after a rejected
            // one.
            hitCooldownTimer = hitCooldown * 1.25f;
            return 0f;
        }

        if (damageOnlyFromTag != null && damageOnlyFromTag.Length > 0)
        {
            bool allowTag = false;
            for (int i = 0; i < damageOnlyFromTag.Length; i++)
            {
                if (damageOnlyFromTag[i] == _source.tag)
                {
                    allowTag = true;
                    break;
                }
            }

            if (!allowTag)
            {
                return 0f;
            }
        }

        //SOUND
        if (hitSounds.Length > 0)
        {
            AudioManager.instance.PlayRandomOneShotAt(transform.position, volume, minPitch, maxPitch, hitSounds);
        }

        //PARTICLES + IMPACT HANDLER
        GameHandler.instance.impactHandler.CreateImpactAt(hitImpactType, _hitPos);
        // Impact effects play for any hit, but the extra particles only appear for positive
        // damage.
        if (extraHitParticles && (_damage > 0))
        {
            Destroy(Instantiate(
                extraHitParticles,
                    _hitPos,
                    Quaternion.identity
                ).gameObject, 10f);
        }

        //EVENT
        if (HitEvent != null)
        {
            // The source's Velocity component supplies the hit velocity; without one it is zero.
            // The info is only built when someone listens.
            Vector3 velocity = Vector3.zero;
            Velocity component = _source.GetComponent<Velocity>();
            if (component != null)
            {
                velocity = component.velocity;
            }
            HitEventInfos infos = new HitEventInfos(_source, _attackType, _hitPos, velocity);
            HitEvent(infos, _damage);
        }

        OnHitEvent(_source, _damage);

        RemoveHealth(_damage);

        //No hit cooldown for bullets
        if (_source == null || _source.tag != "Bullet")
        {
            // A null source also starts the cooldown; only a source tagged Bullet skips it, so
            // several bullets can land within one cooldown window.
            hitCooldownTimer = hitCooldown;
        }

        if (showHitSplashs)
        {
            GameHandler.instance.SpawnHit(
                _damage,
                transform.position + hitSplashOffset,
                _attackType,
                _critical);
        }

        // _killed makes the death run once even if later hits push the health lower.
        if (RealHealth <= 0 && !_killed)
        {
            _killed = true;
            OnDeath(_source);
        }

        // This is the requested damage, even if part of it went to ethereal health.
        return _damage;
    }

    /// <summary>
    /// Ethereal health absorbs first. Ethereal 3 with 5 damage leaves ethereal 0 and takes 2 from
    /// health. Ethereal 5 with 3 damage leaves ethereal 2 and health unchanged. Zero or negative
    /// values remove nothing.
    /// </summary>
    public void RemoveHealth(int _val)
    {
        if (etherealHealth > 0)
        {
            _val -= etherealHealth;
            etherealHealth = Mathf.Max(_val * -1, 0);
        }

        if (_val > 0)
        {
            health -= _val;
        }
    }

    //Triggers for subclasses
    public virtual void OnHitEvent(GameObject source, int dmg)
    {
    }

    /// <summary>
    /// Sets health to -1 and raises DeathEvent first, then plays effects and dismembers. Objects
    /// with a BaseInteract go through its SafeDestroy and ignore timeTillDestroy. Other objects are
    /// destroyed after the delay, or just disabled when destroyOnDeath is off.
    /// </summary>
    public virtual void OnDeath(GameObject source, float timeTillDestroy)
    {
        health = -1;
        _killed = true; //also when called directly, so a later hit does not run the death again
        if (DeathEvent != null) DeathEvent();

        //Disable Animations
        if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().enabled = false;
        }

        if (deathParticles)
        {
            Destroy(
                Instantiate(deathParticles,
                    transform.position + deathParticlesOffset,
                    transform.rotation
                ), 8f);
        }
        if (deathSounds.Length > 0)
        {
            AudioManager.instance.PlayRandomOneShotAt(transform.position, volume, minPitch, maxPitch, deathSounds);
        }

        foreach (DismemberObject _part in objToDismemberOnDeath)
        {
            if (_part == null)
            {
                continue;
            }
            _part.Dismember();
        }

        BaseInteract bi = GetComponent<BaseInteract>();
        if (destroyOnDeath)
        {
            if (bi != null)
            {
                bi.SafeDestroy();
            }
            else
            {
                Destroy(gameObject, timeTillDestroy);
            }
        }
        else
        {
            // Disabling stops Update, so the timers and idle sounds stop; the object stays in the
            // scene.
            enabled = false; //Disable living
        }
    }

    public virtual void OnDeath(GameObject source)
    {
        // Destroys immediately when destroyOnDeath applies.
        OnDeath(source, 0f);
    }

    public void ApplyEffect(ATTACKTYPE type, float dmg, float time)
    {
        if (_effectHandler != null)
        {
            // Mathf.RoundToInt rounds halves to even, so 2.5 gives 2 and 3.5 gives 4. Without an
            // EffectHandler, nothing happens.
            _effectHandler.ApplyEffect(type, Mathf.RoundToInt(dmg), time);
        }
    }

    public void DoEffectHit(float dmg, ATTACKTYPE type = ATTACKTYPE.UNDEFINED)
    {
        if (_effectHandler != null)
        {
            _effectHandler.DoEffectHit(dmg, type);
        }
    }

    public virtual void Update()
    {
        hitCooldownTimer = hitCooldownTimer - Time.deltaTime;
        _idleSoundCounter = _idleSoundCounter + Time.deltaTime;
        _lastGroundedCheck = _lastGroundedCheck + Time.deltaTime;

        //Play Idle Sound
        if (idleSounds.Length > 0 && _idleSoundCounter > idleSoundInterval)
        {
            // The counter restarts at a random point between 0 and interval * randomize. With an
            // interval of 4 and 0.25, the next idle sound comes 3 to 4 s later.
            _idleSoundCounter = UnityEngine.Random.Range(0, idleSoundInterval * idleIntervalRandomize);
            AudioManager.instance.PlayRandomOneShotAt(transform.position, volume, minPitch, maxPitch, idleSounds, 1);
        }
    }

    #region DEBUG

    [ContextMenu("DEBUG KILL")]
    private void Debug_Kill()
    {
        // Goes through the normal DoHit checks, so invincibility, the cooldown or a tag filter can
        // block it.
        DoHit(GameHandler.instance.playerLiving.gameObject, 10000);
    }

    [ContextMenu("DEBUG HIT")]
    private void Debug_Hit()
    {
        DoHit(GameHandler.instance.playerLiving.transform.gameObject, 1);
    }

    [ContextMenu("DEBUG POISON")]
    private void Debug_Poison()
    {
        this._effectHandler.ApplyEffect(ATTACKTYPE.POISON, 1, 4f);
    }

    [ContextMenu("DEBUG SET ON FIRE")]
    private void Debug_SetOnFire()
    {
        this._effectHandler.ApplyEffect(ATTACKTYPE.FIRE, 1, 4f);
    }

    #endregion DEBUG

    public Vector3 GetLightningEffectPos()
    {
        // 0.2 above the pivot.
        return transform.position + new Vector3(0f, 0.2f, 0f);
    }

    /// <summary>
    /// Reuses the hit cooldown; for example, SetInvincibleFor(2) makes DoHit reject hits for the
    /// next 2 s.
    /// </summary>
    public void SetInvincibleFor(float time)
    {
        // A longer hit cooldown already running is kept.
        if (hitCooldownTimer < time)
        {
            hitCooldownTimer = time;
        }
    }
}
