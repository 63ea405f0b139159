using UnityEngine;

/// <summary>
/// A projectile (tagged "Bullet") that hurts the player it touches and dies on impact or once it
/// has flown distanceTillDestroy. A sword can send it back with InvertVelocity; from then on it
/// hurts the livings it hits instead of the player.
/// </summary>
public class BulletBase : LivingBase
{
    [Header("Bullet Settings")]
    public int damage = 1;
    public float distanceTillDestroy = 20f;
    public bool invertVelocityOnHit = true;

    private Vector3 _startPos;
    private bool _inverted;

    /// <summary>
    /// The flight is measured from where the bullet is when enabled: spawned, or released by its
    /// owner.
    /// </summary>
    void OnEnable()
    {
        _startPos = transform.position;
    }

    public override void Update()
    {
        base.Update();
        if (Vector3.Distance(_startPos, transform.position) > distanceTillDestroy)
        {
            Die();
        }
    }

    /// <summary>
    /// Sends the bullet back the way it came.
    /// </summary>
    public void InvertVelocity()
    {
        Rigidbody _rb = GetComponent<Rigidbody>();
        if (_rb != null)
        {
            _rb.velocity = -_rb.velocity;
        }
        _inverted = true;
        _startPos = transform.position;
    }

    private void OnCollisionEnter(Collision collision)
    {
        HitObject(collision.collider);
    }

    /// <summary>
    /// Other triggers (room volumes, controllers) are passed through unless they are the player.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.isTrigger && !Util.IsPlayerTag(other.tag))
        {
            return;
        }
        HitObject(other);
    }

    private void HitObject(Collider other)
    {
        // A disabled bullet is still held by its owner and deals no damage.
        if (!enabled || _killed)
        {
            return;
        }
        // Player weapons decide themselves: a sword reflects the bullet or kills it.
        if (other.tag == "PlayerWeapon" || (other.attachedRigidbody != null && other.attachedRigidbody.tag == "PlayerWeapon"))
        {
            return;
        }

        if (Util.IsPlayerTag(other.tag))
        {
            // A reflected bullet passes the player by.
            if (_inverted)
            {
                return;
            }
            PlayerLiving _player = other.GetComponent<PlayerLiving>();
            if (_player == null && GameHandler.instance != null)
            {
                _player = GameHandler.instance.playerLiving;
            }
            if (_player != null)
            {
                _player.DoHit(gameObject, damage, ATTACKTYPE.UNDEFINED, transform.position);
            }
        }
        else if (_inverted)
        {
            LivingBase _living = Util.GetLiving(other);
            if (_living != null && _living != this)
            {
                _living.DoHit(gameObject, damage, ATTACKTYPE.UNDEFINED, transform.position);
            }
        }
        Die();
    }

    private void Die()
    {
        if (_killed)
        {
            return;
        }
        _killed = true;
        OnDeath(gameObject);
    }
}
