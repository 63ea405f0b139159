using UnityEngine;

/// <summary>
/// Trigger volume of a trap: hurts every living inside it while this and its collider are
/// enabled. The living's own hit cooldown sets how often.
/// </summary>
public class DamageArea : MonoBehaviour
{
    public int damage = 1;
    public ATTACKTYPE attacktype = ATTACKTYPE.UNDEFINED;

    private void OnTriggerStay(Collider other)
    {
        if (!enabled)
        {
            return;
        }
        LivingBase _living = Util.GetLiving(other);
        if (_living != null && _living.RealHealth > 0)
        {
            _living.DoHit(gameObject, damage, attacktype, other.transform.position);
        }
    }
}
