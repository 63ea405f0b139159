/*
 * Lock that opens when used while the player holds a key. Opening spends one key, spawns
 * particles, counts the lock as opened, kills the lock through its LivingBase and plays the unlock
 * sound.
 */
using UnityEngine;

public class Lock : ItemBase
{
    [Header("Lock Specific")]
    public GameObject destroyParticles;
    public AudioClip cantUnlockSound;
    public AudioClip unlockSound;

    public override void OnUse()
    {
        base.OnUse();
        // With no keys, only the base OnUse runs.
        if (GameHandler.instance.playerLiving.currentKeys > 0)
        {
            GameHandler.instance.playerLiving.currentKeys--;
            // These particles are not removed here.
            Instantiate(destroyParticles, transform.position, Quaternion.identity);
            GameHandler.instance.unlockHandler.LocksOpened += 1;
            // Calling OnDeath directly skips the hit path; OnDeath sets _killed itself.
            GetComponent<LivingBase>().OnDeath(null);
            AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.9f, 1.1f, unlockSound, priorityMode: 2);
        }
    }
}
