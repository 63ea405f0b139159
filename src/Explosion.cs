using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Damages every living within radius once, on its first frame; radius and damage are set right
/// after Instantiate. The explosions come from the player's dynamite upgrades, so the player is
/// spared. The object removes itself after its effect has played.
/// </summary>
public class Explosion : MonoBehaviour
{
    public float radius = 1f;
    public int damage = 1;

    private const float _lifeTime = 3f;

    void Start()
    {
        HashSet<LivingBase> _hit = new HashSet<LivingBase>();
        foreach (Collider _c in Physics.OverlapSphere(transform.position, radius))
        {
            LivingBase _living = Util.GetLiving(_c);
            if (_living == null || Util.IsPlayerTag(_living.tag) || !_hit.Add(_living))
            {
                continue;
            }
            _living.DoHit(gameObject, damage, ATTACKTYPE.UNDEFINED, _c.transform.position);
        }
        Destroy(gameObject, _lifeTime);
    }
}
