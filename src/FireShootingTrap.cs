/*
 * A fire trap. With continuousShoot off, a coroutine cycles it: it fires for shootTimeOn seconds,
 * then its sound fades out and it stays off. With continuousShoot on, it fires only when SetFiring
 * is called, and its sound loops. SetFiring switches the lights, the particle emission and the
 * damage collider together.
 */
using UnityEngine;
using System.Collections;

public class FireShootingTrap : MonoBehaviour
{

    public float shootTimeOn = 2f;
    public float shootTimeOff = 2f;
    public bool continuousShoot;
    public ParticleSystem particles;
    public BoxCollider damageCollider;
    public GameObject[] lights;
    ParticleSystem.EmissionModule emissionModule;
    DamageArea dmgArea;
    AudioSource audioSource;
    float fadeOutTime = 4f;
    public void SetFiring(bool val)
    {
        foreach (GameObject light in lights)
        {
            light.SetActive(val);
        }
        emissionModule.enabled = val;
        damageCollider.enabled = val;
        if (val)
        {
            audioSource.Play();
        }
        else if (continuousShoot)
        {
            // A cycling trap's routine fades its sound out and stops it itself.
            audioSource.Stop();
        }
    }

    void OnEnable()
    {
        emissionModule = particles.emission;
        audioSource = GetComponent<AudioSource>();
        if (continuousShoot)
        {
            audioSource.loop = true;
        }
        else
        {
            StartCoroutine(ShootingRoutine());
        }
    }
    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator ShootingRoutine()
    {
        while (true)
        {
            audioSource.volume = 1f;
            audioSource.Play();
            SetFiring(true);
            yield return new WaitForSeconds(shootTimeOn);
            SetFiring(false);
            float t = 1f;
            while (t > 0f)
            {
                audioSource.volume = t;
                yield return null;
                // With fadeOutTime at 4, the volume falls from 1 to 0 in about 0.25 seconds.
                t -= Time.deltaTime * fadeOutTime;
            }
            audioSource.Stop();
            // The fade time is subtracted, so the whole off phase, fade included, lasts about
            // shootTimeOff seconds.
            yield return new WaitForSeconds(shootTimeOff - (1f / fadeOutTime));
        }
    }
}
