/*
 * On press, calls OnDeath on every listed LivingBase, passing this object and timeToKill; release
 * does nothing.
 */
using UnityEngine;

public class ButtonReceiverKill : ButtonReceiver {

    [Header("Configuration")]
    public float timeToKill;
    public LivingBase[] livingBases;
    public override void OnReceivePressed()
    {
        foreach (LivingBase living in livingBases)
        {
            living.OnDeath(gameObject, timeToKill);
        }
    }

    public override void OnReceiveReleased()
    {

    }
}
