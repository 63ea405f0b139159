/*
 * Offers small single-argument helpers that set global progress, show on-screen text, or play a
 * sound at this object's position.
 */
using UnityEngine;

public class IngameUtil : MonoBehaviour
{
    public void SetGlobalProgressTo(int i)
    {
        GameHandler.instance.playerLiving.GlobalProgress = i;
    }

    public void ShowOverlayText(string s)
    {
        // Text containing '#' is split in two, so "Title#Body" passes Title and Body separately;
        // anything after a second '#' is dropped.
        if (s.Contains("#"))
        {
            string[] parts = s.Split('#');
            GameHandler.instance.onScreenInfos.ShowOnScreenInfo(parts[0], parts[1]);
        } else
        {
            GameHandler.instance.onScreenInfos.ShowOnScreenInfo(s);
        }
    }

    public void PlaySoundMono(AudioClip clip)
    {
        AudioManager.instance.PlayOneShotAt(this.transform.position, 1, 1, 1, clip, 10, 12, true);
    }
}
