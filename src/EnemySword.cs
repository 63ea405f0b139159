using UnityEngine;

public class EnemySword : WeaponBase {
    [Range(0, 1)]
    public float volume = 1f;
    public AudioClip swingSound;
    public int damageOnPlayer = 1; //if sword hits player

    public delegate void OnSwordClash();
    public event OnSwordClash SwordClashEvent; //if we clash with player OnCollisionEnter

    public delegate void OnEntityHit(Collision other, float dmg, LivingBase _l);
    public event OnEntityHit EntityHitEvent;

    private ParticleSystem.EmissionModule emissionModule;
    private PlayerLiving pl;

    private ParticleSystem _enemyHitParticlesInstance;

    public override void Start()
    {
        base.Start();
        Collider c = GetComponent<Collider>();
        // The enemy sword never collides with the player's hand colliders; they must exist at
        // Start.
        Physics.IgnoreCollision(c, GameHandler.instance.leftHandObject.GetComponent<Collider>());
        Physics.IgnoreCollision(c, GameHandler.instance.rightHandObject.GetComponent<Collider>());
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // The player is cached on enable; sword damage and knockback read from this cache.
        pl = GameHandler.instance.playerLiving;    
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    private void OnTriggerEnter(Collider other) {
        if (Util.IsPlayerTag(other.tag))
            GameHandler.instance.playerLiving.DoHit(gameObject, damageOnPlayer);
    }

    private void OnCollisionEnter(Collision collision) {
        Transform go = collision.transform;
        // A clash with a player weapon only raises the event and haptics, never damage.
        if (go.tag == "PlayerWeapon") {
            SwordClashEvent?.Invoke();

            //Do Haptics

            DoHapticPulse();
            return;
        }
        if (go.tag != "Enemy" && go.tag != "DestroyProp" && go.tag != "Bullet")
            return; //Don't do anything when we didn't hit an enemy or a destroyprop
        // The hit collider must belong to a rigidbody, or this throws.
        LivingBase l = collision.rigidbody.GetComponent<LivingBase>();

        //In case there is no livingbase attached (pumpkins for example that are destroyable via red doors) 
        if (l == null) {
            EnemyBaseReference ebc = collision.rigidbody.GetComponent<EnemyBaseReference>();
            if (ebc != null) {
                l = ebc.enemy;
            }
        }

        if (!l) {
            return; //No livingbase found
        }
        if (l.invincible) {
            return; //Not hittable when invincible
        }
        if (l.RealHealth <= 0)
            return; //Won't hit entity if no health

        ArmorPiece ap = collision.collider.GetComponent<ArmorPiece>();
        if (ap != null) {
            // Armour pieces take the damage instead of the entity, and no knockback or events
            // follow.
            ap.DoHit(gameObject, GameHandler.instance.playerLiving.SwordDamage);
            return;
        }

        ArmoredPart a = collision.collider.GetComponent<ArmoredPart>();
        // An armoured part only lets damage through once CanHitPart allows it.
        if (a != null && !a.CanHitPart()) {
            return; //Don't handle damage of entity if the entity is protected by an armord part that isn't broken
        }

        float dmg = pl.RealSwordDamage;

        DamageMultiplier dmgMulti = collision.collider.GetComponent<DamageMultiplier>();
        if (dmgMulti) {
            dmg *= dmgMulti.multiplier;
        }

        if (l is EnemyBase eb) {
            // Knockback comes before damage so it still applies on the killing blow.
            eb.Knockback(collision.GetContact(0).point, pl.knockbackStrength);
        }
        // Damage is rounded, e.g. 3 base times a 1.5 multiplier gives 4.5, which rounds to 4 with
        // banker's rounding.
        float healthLeft = l.DoHit(gameObject, Mathf.RoundToInt(dmg), ATTACKTYPE.SWORD, collision.GetContact(0).point);

        OnHitEntity(collision, healthLeft, l);
        EntityHitEvent?.Invoke(collision, healthLeft, l);

        //Do Haptics

        DoHapticPulse();
    }

    public virtual void OnHitEntity(Collision other, float dmg, LivingBase e) {
        if (_enemyHitParticlesInstance) {
            _enemyHitParticlesInstance.transform.position = other.GetContact(0).point;
            // Emits as many particles as the first burst's max count, so the system needs at least
            // one burst.
            _enemyHitParticlesInstance.Emit((int)_enemyHitParticlesInstance.emission.GetBurst(0).maxCount);
        }
    }
}
