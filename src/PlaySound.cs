/*
 * Plays clipToPlay at this object's position through AudioManager when PlayOneShot is called, and
 * does nothing if no AudioManager instance exists.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    public AudioClip clipToPlay;
    public int priority;
    public float volume = 1.0f;
    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;
    public void PlayOneShot()
    {
        if(AudioManager.instance != null)
        {
            AudioManager.instance.PlayOneShotAt(
                this.transform.position, volume, minPitch, maxPitch, clipToPlay,
                priority, 12, false);
        }
    }
}
