/*
 * A sword that, after the base hit handling, spawns three coin prefabs at the first contact point
 * when the target is an EnemyBase, flinging each at a random velocity of up to 5 units per second.
 */
using UnityEngine;

public class GoldenHammer : SwordBase
{
    public override void OnHitEntity(Collision other, float dmg, LivingBase e)
    {
        base.OnHitEntity(other, dmg, e);
        if (e is EnemyBase)
        {
            for (int i = 0; i < 3; i++)
            {
                GameObject go = Instantiate(GameHandler.instance.coinPrefab, other.GetContact(0).point, Quaternion.identity);
                go.GetComponent<Rigidbody>().velocity = Random.insideUnitSphere * 5;
            }
        }
    }
}
