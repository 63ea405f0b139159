/*
 * Trigger volume that handles anything falling into it. The player is teleported back to solid
 * ground, while other objects are destroyed after 1.5 seconds. An enemy is first told it died.
 */
using UnityEngine;

public class VoidClearer : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<IgnoreVoidClearer>() != null)
        {
            return;
        }
        if (Util.IsPlayerTag(other.tag))
        {
            GameHandler.instance.playerLiving.TeleportToNearestSolidTile();
            return;
        }
        var _enemy = other.GetComponentInChildren<EnemyBase>();
        if (_enemy != null)
        {
            // This clearer's own object is passed as the source of the death.
            _enemy.OnDeath(gameObject);
        }
        Destroy(other.gameObject, 1.5f);
    }
}
