/*
 * Flashes the post-processing vignette when the player is hit, tinted by attack type, along with
 * controller haptics and a hit sound. SetRed holds a steady red vignette and blocks flashes while
 * set. Every change fills vignetteSettings and then assigns it back to the profile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using VRTK;
using VRTK.GrabAttachMechanics;
using VRTK.Controllables.ArtificialBased;

public class PlayerHitEffect : MonoBehaviour
{
    public PostProcessingProfile postProcessing;
    VignetteModel.Settings vignetteSettings;
    public AudioClip playerHitSound;

    private bool _red = false;

    void OnEnable()
    {
        // The vignette starts off each time this component is enabled.
        vignetteSettings = postProcessing.vignette.settings;
        postProcessing.vignette.enabled = false;
    }

    public void DoHitEffect(ATTACKTYPE type)
    {
        // While red is held, hits produce no flash, sound or haptics.
        if(!_red) StartCoroutine(Hit(type));
    }

    public void SetRed(bool _val)
    {
        _red = _val;
        if (_val)
        {
            // A running flash would fade the steady red and switch it off.
            StopAllCoroutines();
            vignetteSettings.color = Color.red;
            postProcessing.vignette.enabled = true;
            vignetteSettings.opacity = 1;
            postProcessing.vignette.settings = vignetteSettings;
        }
        else
        {
            // Clearing red only zeroes and disables; the stored colour stays red until the next
            // flash.
            vignetteSettings.opacity = 0;
            postProcessing.vignette.enabled = false;
            postProcessing.vignette.settings = vignetteSettings;
        }
    }

    private IEnumerator Hit(ATTACKTYPE type)
    {
        GameHandler.instance.DoHapticPulse(VRTK_ControllerReference.GetControllerReference(GameHandler.instance.leftControllerEvents.gameObject), 1, 0.3f, 0.01f);
        GameHandler.instance.DoHapticPulse(VRTK_ControllerReference.GetControllerReference(GameHandler.instance.rightControllerEvents.gameObject), 1, 0.3f, 0.01f);
        AudioManager.instance.PlayOneShotAt(transform.position, 0.8f, 0.95f, 1.05f, playerHitSound, 20, 5, false);
        GameHandler.instance.DoHapticPulse(true, 1f, 0.3f, 0f);
        GameHandler.instance.DoHapticPulse(false, 1f, 0.3f, 0f);

        // Red by default; poison gives green, fire an orange, lightning cyan.
        vignetteSettings.color = Color.red;
        switch (type) {
            case ATTACKTYPE.POISON:
                vignetteSettings.color = Color.green;
                break;
            case ATTACKTYPE.FIRE:
                vignetteSettings.color = new Color(1,0.647f,0);
                break;
            case ATTACKTYPE.LIGHTING:
                vignetteSettings.color = Color.cyan;
                break;
            default:
                break;
        }

        postProcessing.vignette.enabled = true;
        vignetteSettings.opacity = 1;
        postProcessing.vignette.settings = vignetteSettings;

        // Full opacity for 0.4 s, then a fade at 3 per second lasting about a third of a second.
        yield return new WaitForSeconds(0.4f);

        float opacity = 1;
        while (opacity > 0)
        {
            opacity -= Time.deltaTime * 3f;
            vignetteSettings.opacity = opacity;
            postProcessing.vignette.settings = vignetteSettings;
            yield return null;
        }

        // Forces exactly zero, since the loop can end slightly below it.
        vignetteSettings.opacity = 0;
        postProcessing.vignette.enabled = false;
        postProcessing.vignette.settings = vignetteSettings;
    }
}
