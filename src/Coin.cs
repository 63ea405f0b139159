/*
 * Pickup that pays out cash and keys when the player pulls it in. OnSuckIn is called by the
 * pull-in base class once the pickup reaches the player.
 */
using UnityEngine;

public class Coin : GetSuckedInByPlayer
{
    /// <summary>
    /// Static, so every coin shares one timer, and a burst of coins collected together plays only a
    /// few sounds.
    /// </summary>
    public static float timeOnLastPickup;

    [Header("Configuration")]
    public int coinAmount;
    public int keyAmount;
    public AudioClip pickupSoundCoin;
    public AudioClip pickupSoundKey;
    public float timeBetweenPickupSounds;

    public override void OnSuckIn()
    {
        if (coinAmount > 0)
        {
            GameHandler.instance.unlockHandler.CashCollected += coinAmount;
            GameHandler.instance.playerLiving.currentCash += coinAmount;

            // With timeBetweenPickupSounds 0.1, a second coin collected 0.05 s later adds its cash
            // silently.
            if (Time.time - timeOnLastPickup > timeBetweenPickupSounds)
            {
                AudioManager.instance.PlayOneShotAt(transform.position, 0.8f, 0.9f, 1.1f, pickupSoundCoin);
                timeOnLastPickup = Time.time;
            }
        }
        if (keyAmount > 0)
        {
            GameHandler.instance.playerLiving.currentKeys += keyAmount;
            // The key sound uses the same shared timer, so if a coin sound has just played, a coin
            // that carries both cash and keys plays no key sound.
            if (Time.time - timeOnLastPickup > timeBetweenPickupSounds)
            {
                AudioManager.instance.PlayOneShotAt(transform.position, 0.8f, 0.9f, 1.1f, pickupSoundKey);
                timeOnLastPickup = Time.time;
            }
        }
    }
}
