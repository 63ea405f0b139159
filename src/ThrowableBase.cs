using UnityEngine;

/// <summary>
/// A living that breaks (dies) when it hits something hard enough, e.g. a thrown potion. Held
/// items and items in the inventory do not break.
/// </summary>
public class ThrowableBase : LivingBase
{
    [Header("Throwable Settings")]
    public float minVelocityToBreak = 4f;

    private void OnCollisionEnter(Collision collision)
    {
        if (_killed || collision.relativeVelocity.magnitude < minVelocityToBreak)
        {
            return;
        }
        ItemBase _item = GetComponent<ItemBase>();
        if (_item != null && (_item.grabbed || _item.isInInventory))
        {
            return;
        }
        _killed = true;
        OnDeath(collision.gameObject);
    }
}
