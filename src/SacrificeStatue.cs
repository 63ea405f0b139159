/*
 * Lets the player trade health at a statue for a chance of a random item. Entering the trigger
 * shows the info text and subscribes to both controllers' trigger events; leaving unsubscribes and
 * resets the press count. Each time the second trigger goes down while another is held, one health
 * is removed and timesSacrificed rises. Then the item pool is rebuilt from every entry whose
 * threshold has been reached, and an item may be spawned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VRTK;
using random = UnityEngine.Random;

public class SacrificeStatue : MonoBehaviour
{
    [Serializable]
    public class SacrificeEntry
    {
        public int minTimesToSacrifice;
        public GameObject[] randItems;
    }

    public float chanceToSpawnOnSacrifice = 0.4f;
    public SacrificeEntry[] sacrificeEntries;
    public GameObject textInfo;
    public AudioClip sacrificeSound;
    public AudioClip spawnItemSound;
    public ParticleSystem sacrificeParticles;
    /// <summary>
    /// Never reset in the code shown, so unlocked item pools grow across sacrifices for the life of
    /// this statue.
    /// </summary>
    public int timesSacrificed;
    private int _amountTriggersPressed;

    private void OnTriggerEnter(Collider other)
    {
        if (!Util.IsPlayerTag(other.tag)) return;

        textInfo.SetActive(true);
        // Trigger events only count while the player is inside. OnTriggerExit removes these
        // handlers; removing them first keeps a second player collider from adding them twice.
        GameHandler.instance.leftControllerEvents.TriggerPressed -= TriggerPressed;
        GameHandler.instance.rightControllerEvents.TriggerPressed -= TriggerPressed;
        GameHandler.instance.leftControllerEvents.TriggerReleased -= TriggerReleased;
        GameHandler.instance.rightControllerEvents.TriggerReleased -= TriggerReleased;
        GameHandler.instance.leftControllerEvents.TriggerPressed += TriggerPressed;
        GameHandler.instance.rightControllerEvents.TriggerPressed += TriggerPressed;

        GameHandler.instance.leftControllerEvents.TriggerReleased += TriggerReleased;
        GameHandler.instance.rightControllerEvents.TriggerReleased += TriggerReleased;
    }

    private void TriggerReleased(object sender, ControllerInteractionEventArgs e)
    {
        // Clamped at 0 so a trigger already held on entry, then released, cannot push the count
        // below zero.
        _amountTriggersPressed = Mathf.Max(0, _amountTriggersPressed - 1);
    }

    private void TriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        _amountTriggersPressed++;

        // Only the press that brings the count to 2 triggers a sacrifice. Pressing left (1) and
        // right (2) sacrifices; releasing right (1) and pressing it again (2) sacrifices again.
        if (_amountTriggersPressed < 2) return;

        GameHandler.instance.playerLiving.RemoveHealth(1);

        if (GameHandler.instance.playerLiving.RealHealth <= 0)
        {
            GameHandler.instance.playerLiving.OnDeath(gameObject);
        }

        timesSacrificed++;

        sacrificeParticles.Play();
        AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.9f, 1.1f, sacrificeSound);

        List<GameObject> _items = new List<GameObject>();

        // Pools add up. With thresholds 0 and 3, the first two sacrifices draw only from the first
        // entry, and from the third sacrifice on both entries' items are included.
        foreach (SacrificeEntry s in sacrificeEntries)
        {
            if (timesSacrificed >= s.minTimesToSacrifice)
            {
                _items.AddRange(s.randItems);
            }
        }

        // The spawn chance is rolled through chanceToSpawnOnSacrifice.IsValid(). The item appears
        // half a unit in front of the statue and one unit up.
        if (chanceToSpawnOnSacrifice.IsValid())
        {
            AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.9f, 1.1f, spawnItemSound);
            Instantiate(Util.GetWeightedItemFromList(_items.Select(x => x.GetComponent<ItemBase>()).ToArray()),
                transform.position + transform.forward * 0.5f + transform.up,
                Quaternion.identity
                );
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!Util.IsPlayerTag(other.tag)) return;

        GameHandler.instance.leftControllerEvents.TriggerPressed -= TriggerPressed;
        GameHandler.instance.rightControllerEvents.TriggerPressed -= TriggerPressed;

        GameHandler.instance.leftControllerEvents.TriggerReleased -= TriggerReleased;
        GameHandler.instance.rightControllerEvents.TriggerReleased -= TriggerReleased;

        // Resetting here means presses made while away do not carry over into the next visit.
        _amountTriggersPressed = 0;

        textInfo.SetActive(false);
    }
}
