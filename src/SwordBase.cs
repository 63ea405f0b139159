/*
 * Runs a hand-held melee sword: it follows the handle and tip speeds each frame for the swing
 * sound and the trail, and it turns collisions into clashes, bullet reflections, blocks or
 * damaging hits. A damaging hit looks up the struck LivingBase and works out the damage from
 * player stats, upgrades and hit-zone components. It then calls DoHit, counts uses and raises
 * EntityHitEvent, which other components such as SwordEffectHandler subscribe to. OnEnable and
 * OnDisable pair the VRTK grab subscriptions, and OnEnable creates the shared hit-particle
 * instance that OnHitEntity reuses.
 */
using UnityEngine;
using System.Linq;
using VRTK;
using System;

public class SwordBase : WeaponBase
{
    /// <summary>
    /// Enemy hits allowed before the sword destroys itself; any value of zero or below, such as the
    /// default -1, disables the limit.
    /// </summary>
    public int maxUses = -1;
    /// <summary>
    /// A contact with the handle slower than this, or the tip slower than minTipVelocity, counts as
    /// a block and does no damage.
    /// </summary>
    public float minHandleVelocity = 1f;
    public float minTipVelocity = 1f;

    [Header("General Info")]
    [Range(0, 1.0f)]
    public float critChance;

    [Header("Sound Settings")]
    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;
    [Range(0, 1f)]
    public float volume = 1f;

    [Header("Melee Velocity Information")]
    public Velocity handleVelocity;
    public Velocity tipVelocity;
    /// <summary>
    /// Handle speed that triggers the swing sound; the sound can play again only after the speed
    /// falls below half of this.
    /// </summary>
    public float minVelocityForSwingSound;
    public AudioClip swingSound;

    [Header("Trail/Effect Information")]
    public ParticleSystem trail;
    public ParticleSystem enemyHitParticles;
    /// <summary>
    /// The trail emits only while both the tip and the handle are faster than their thresholds.
    /// </summary>
    public float trailMinTipVelocity = 4f;
    public float trailMinHandleVelocity = 2f;

    /// <summary>
    /// Cached in OnEnable so Update can switch emission without querying the trail each frame.
    /// </summary>
    ParticleSystem.EmissionModule emissionModule;
    PlayerLiving pl;
    /// <summary>
    /// One unparented particle system that is created once, moved to each hit point and kept across
    /// disable and enable.
    /// </summary>
    ParticleSystem _enemyHitParticlesInstance;

    [Header("Upgrade Information")]
    public BladeCreator bladeCreator;
    public GameObject effectBurning;
    public GameObject effectExplosion;

    public delegate void OnEntityHit(Collision other, float dmg, LivingBase _l);
    public event OnEntityHit EntityHitEvent;

    public delegate void OnSwordClash();
    public event OnSwordClash SwordClashEvent;

    bool overMinSoundVelocity = false;

    private bool _isUsing;
    /// <summary>
    /// Counts hits on EnemyBase targets only and is compared with maxUses.
    /// </summary>
    int _timesUsed;
    int _hitsForSpecialCounter;

    public override void OnEnable()
    {
        base.OnEnable();

        // Cached player reference used for damage, crit chance and knockback on every hit.
        pl = GameHandler.instance.playerLiving;

        // These subscriptions are removed in OnDisable, so re-enabling does not register the
        // handlers twice.
        if (vrtkObj)
        {
            vrtkObj.InteractableObjectGrabbed += VrtkObj_InteractableObjectGrabbed;
            vrtkObj.InteractableObjectUngrabbed += VrtkObj_InteractableObjectUngrabbed;
        }

        // The instance check keeps repeated OnEnable calls from spawning more particle systems.
        if (enemyHitParticles && !_enemyHitParticlesInstance)
        {
            _enemyHitParticlesInstance = Instantiate(enemyHitParticles.gameObject, transform.position, Quaternion.identity).GetComponent<ParticleSystem>();
        }

        if (trail != null)
        {
            emissionModule = trail.emission;
        }
    }

    public void OnUpgradeApply(ITEM_UPGRADES upgrade)
    {
        // The blade model is updated before the per-upgrade effects, for every upgrade.
        bladeCreator.ApplyModification(upgrade);
        switch (upgrade)
        {
            case ITEM_UPGRADES.SWORD_ENHANCER:
                // Compounds on each application: two enhancers give a scale of 1.1 × 1.1 = 1.21.
                transform.localScale *= 1.1f;
                break;
            case ITEM_UPGRADES.BURNING_BLADE:
                effectBurning.SetActive(true);
                break;
            case ITEM_UPGRADES.ELEMENTAL_AIR_BLADE: break;
        }
    }

    public override void OnGrab()
    {
        base.OnGrab();

        // The layer changes while the sword is held, and the player's throwing knife is told to
        // ignore every collider on the sword, children included.
        gameObject.layer = LayerMask.NameToLayer("Item");

        Collider[] weaponCs = GetComponentsInChildren<Collider>();
        GameHandler.instance.playerLiving.throwingKnife.IgnoreCollisions(weaponCs);
    }

    public override void OnUngrab()
    {
        base.OnUngrab();
    }

    public override void OnDisable()
    {
        base.OnDisable();
        if (vrtkObj)
        {
            vrtkObj.InteractableObjectGrabbed -= VrtkObj_InteractableObjectGrabbed;
            vrtkObj.InteractableObjectUngrabbed -= VrtkObj_InteractableObjectUngrabbed;
        }
    }

    private void VrtkObj_InteractableObjectUngrabbed(object sender, InteractableObjectEventArgs e)
    {
        // Restores the capsule collider that the grab handler turned off.
        GetComponent<CapsuleCollider>().enabled = true;
    }

    private void VrtkObj_InteractableObjectGrabbed(object sender, InteractableObjectEventArgs e)
    {
        // A grabbed sword is detached from any parent, and its capsule collider is off while it is
        // held.
        transform.SetParent(null);
        GetComponent<CapsuleCollider>().enabled = false;
    }

    public override void OnUse()
    {
        base.OnUse();

        _isUsing = true;
    }

    public override void OnUnUse()
    {
        base.OnUnUse();

        _isUsing = false;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Impact feedback needs a handle speed above 0.5. The pitch is speed / 5 capped at 1, so
        // 2.5 gives 0.5 and anything from 5 upward gives 1.
        if (handleVelocity.velocity.magnitude > 0.5f)
        {
            float pitch = Mathf.Min(1f, handleVelocity.velocity.magnitude / 5f);
            GameHandler.instance.impactHandler.CreateImpactAt(collision.collider.sharedMaterial, collision.GetContact(0).point, 8, false, pitch);
            DoHapticPulse();
        }

        var collidedWith = collision.transform;

        // Hitting another player weapon only raises the clash event and a pulse; it never deals
        // damage.
        if (collidedWith.tag == "PlayerWeapon")
        {
            if (SwordClashEvent != null)
            {
                SwordClashEvent();
            }
            DoHapticPulse();
        }
        else if (collidedWith.tag == "Enemy" || collidedWith.tag == "DestroyProp" || collidedWith.tag == "Bullet")
        {
            // The LivingBase is taken from the struck rigidbody, or else from the enemy that an
            // EnemyBaseReference on that rigidbody points to.
            var living = collision.rigidbody.GetComponent<LivingBase>();

            if (living == null)
            {
                if (collision.rigidbody.GetComponent<EnemyBaseReference>() != null)
                {
                    living = collision.rigidbody.GetComponent<EnemyBaseReference>().enemy;
                }
            }

            if (!living) return;

            if (living.invincible) return;

            if (living.RealHealth <= 0) return;

            // A slow handle or a slow tip makes the contact a block: it can still destroy a
            // bullet, but it skips everything from damage onward.
            bool wasCritBlock = handleVelocity.velocity.magnitude < minHandleVelocity || tipVelocity.velocity.magnitude < minTipVelocity;

            if (collidedWith.tag == "Bullet")
            {
                var b = collision.rigidbody.GetComponent<BulletBase>();
                // A fast swing reflects a bullet that supports inversion. Every sword collider
                // then ignores that bullet so it cannot hit the blade again straight away, and
                // nothing further happens.
                if (b.invertVelocityOnHit && !wasCritBlock)
                {
                    var myCs = GetComponentsInChildren<Collider>();
                    var bulletC = b.GetComponent<Collider>();

                    b.InvertVelocity();
                    foreach (var c in myCs)
                    {
                        Physics.IgnoreCollision(c, bulletC);
                    }
                      
                    return;
                }
                
                // A bullet that is not reflected is destroyed with this sword as the source, and
                // the hit then goes on like any other.
                b.OnDeath(gameObject);
            }

            if (wasCritBlock)
            {
                return;
            }

            var hrr = living.GetComponent<HitReactionReference>();
            if (hrr != null)
            {
                // The reaction strength is tip speed / 20 capped at 1, so a tip moving at 10 gives
                // a vector of length 0.5 along the swing direction.
                float pitch = Mathf.Min(1f, tipVelocity.velocity.magnitude / 20f);
                hrr.DoHitReaction(collision.collider, tipVelocity.velocity.normalized * pitch, collision.GetContact(0).point);
            }

            var ap = collision.collider.GetComponent<ArmorPiece>();
            if (ap != null)
            {
                // Armor takes the hit with the base SwordDamage and stops processing, so no crit,
                // upgrade, use count or event follows.
                ap.DoHit(this.gameObject, GameHandler.instance.playerLiving.SwordDamage);
                return;
            }

            var armoredPart = collision.collider.GetComponent<ArmoredPart>();
            // An armored part that refuses the hit ends processing here.
            if (armoredPart != null && !armoredPart.CanHitPart())
            {
                return;
            }

            var dm = collision.collider.GetComponent<DismemberObject>();
            if (dm)
            {
                dm.TryDismember();
            }

            // Worked example: RealSwordDamage 20 with a crit gives 46; the focus bonus makes it
            // 69; a DamageMultiplier of 2 gives 138. The value is rounded when passed to DoHit.
            float dmg = pl.RealSwordDamage;

            bool isCrit = false;

            if (Util.IsValid(pl.SwordCritChance))
            {
                dmg *= 2.3f;
                isCrit = true;
            }

            // Applies only while the player's RealHealth is 2 or less and at least one
            // AURA_OF_FOCUS upgrade is held.
            if (GameHandler.instance.playerLiving.RealHealth <= 2 && GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.AURA_OF_FOCUS) > 0)
            {
                dmg *= 1.5f;
            }

            var multi = collision.collider.GetComponent<DamageMultiplier>();
            if (multi)
            {
                dmg *= multi.multiplier;
            }

            if (living is EnemyBase)
            {
                ((EnemyBase)living).Knockback(collision.GetContact(0).point, pl.knockbackStrength);
            }

            if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.BURNING_BLADE))
            {
                // The chance argument grows by 0.2 per stack. Effect damage is SwordDamage × 0.25
                // × stacks with a floor of 1, so SwordDamage 10 with 2 stacks gives 5.
                if (Util.IsValid(.2f * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.BURNING_BLADE)))
                {
                    float effectDmg = GameHandler.instance.playerLiving.SwordDamage * 0.25f * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.BURNING_BLADE);
                    living.ApplyEffect(ATTACKTYPE.FIRE, Mathf.Max(effectDmg, 1), 4f);
                }
            }

            if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.POISONOUS_BLADE))
            {
                if (Util.IsValid(.2f * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.POISONOUS_BLADE)))
                {
                    float effectDmg = GameHandler.instance.playerLiving.SwordDamage * 0.25f * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.POISONOUS_BLADE);
                    living.ApplyEffect(ATTACKTYPE.POISON, Mathf.Max(effectDmg, 1), 4f);
                }
            }

            if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.DYNAMITE_BLADE))
            {
                // An explosion replaces the direct hit: its damage is SwordDamage × 1.5 × stacks,
                // rounded, so 10 with one stack gives 15. The return skips DoHit, the use count,
                // particles, the event and the haptic pulse.
                if (Util.IsValid(.33f * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.DYNAMITE_BLADE)))
                {
                    var expl = Instantiate(effectExplosion, collision.GetContact(0).point, Quaternion.identity).GetComponent<Explosion>();
                    expl.radius = 0.33f;
                    expl.damage = Mathf.RoundToInt(GameHandler.instance.playerLiving.SwordDamage * 1.5f * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.DYNAMITE_BLADE));
                    return;
                }
            }

            if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.BLADE_OF_GREED))
            {
                if (Util.IsValid(.07f * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.BLADE_OF_GREED)))
                {
                    // The spawned coin gets a random velocity of up to 3 in any direction.
                    Instantiate(GameHandler.instance.coinPrefab, collision.GetContact(0).point, Quaternion.identity).GetComponent<Rigidbody>().velocity = UnityEngine.Random.insideUnitSphere * 3;
                }
            }
            // The tip object is passed as the source of the hit, and the value DoHit returns is
            // what listeners receive.
            float dmgDone = living.DoHit(tipVelocity.gameObject, Mathf.RoundToInt(dmg), ATTACKTYPE.SWORD, collision.GetContact(0).point, isCrit);

            if (living is EnemyBase)
            {
                _timesUsed++;
            }

            // With maxUses 3, the fourth enemy hit destroys the sword. Unity defers Destroy to the
            // end of the frame, so the particles, event and pulse below still run.
            if (_timesUsed > maxUses && maxUses > 0)
            {
                Destroy(this.gameObject);
                if (_enemyHitParticlesInstance) Destroy(_enemyHitParticlesInstance.gameObject);
            }

            OnHitEntity(collision, dmgDone, living);

            if (EntityHitEvent != null)
            {
                EntityHitEvent(collision, dmgDone, living);
            }

            DoHapticPulse();
        }
    }

    public virtual void OnHitEntity(Collision other, float dmg, LivingBase e)
    {
        if (_enemyHitParticlesInstance)
        {
            _enemyHitParticlesInstance.transform.position = other.GetContact(0).point;
            // Emits the maximum count of the system's first burst at the contact point, so that
            // burst must be configured on the prefab.
            _enemyHitParticlesInstance.Emit((int)_enemyHitParticlesInstance.emission.GetBurst(0).maxCount);
        }
    }

    public virtual void Update()
    {
        HandleVisualAndSoundsUpdate();
    }

    void HandleVisualAndSoundsUpdate()
    {
        if (isInInventory) return;

        // Hysteresis: with a threshold of 4, the sound plays once on passing 4 and can play again
        // only after the speed drops below 2.
        if (handleVelocity.velocity.magnitude > minVelocityForSwingSound && !overMinSoundVelocity)
        {
            overMinSoundVelocity = true;
            AudioManager.instance.PlayOneShotAt(transform.position, volume, minPitch, maxPitch, swingSound, 5, 12);
        }
        else if (handleVelocity.velocity.magnitude < minVelocityForSwingSound * 0.5f)
        {
            overMinSoundVelocity = false;
        }

        if (trail)
        {
            emissionModule.enabled = (tipVelocity.velocity.magnitude > trailMinTipVelocity && handleVelocity.velocity.magnitude > trailMinHandleVelocity);
        }
    }
}
