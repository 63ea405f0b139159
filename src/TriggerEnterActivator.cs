using UnityEngine;

/// <summary>
/// When an object with a player tag enters the collider a "Activated" event is fired, used e.g. as a trigger on a boss
/// </summary>
public class TriggerEnterActivator : MonoBehaviour
{
    public delegate void OnActivated();
    public event OnActivated Activated;
    public AudioClip bossSpawnedSound;
    public string bossName;

    private bool _activated;

    void OnTriggerEnter(Collider other)
    {
        // Fires only once; after that, entries by the player are ignored.
        if (Util.IsPlayerTag(other.tag) && !_activated)
        {
            _activated = true;
            Activated?.Invoke();
            // An empty bossName makes a plain trigger: no boss banner and no sound. A null
            // bossName throws.
            if(bossName.Length > 0)
            {
                GameHandler.instance.onScreenInfos.ShowOnScreenInfo(bossName, "BOSS FIGHT", 2);
                if(bossSpawnedSound != null)
                {
                    AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.95f, 1.05f, bossSpawnedSound,10,15);
                }
            }
        }
    }
}
