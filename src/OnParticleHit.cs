/*
 * Particle effect that emits a single burst of particleCount particles when it starts, optionally
 * with a sound. It deals damageOnHit of attacktype to any LivingBase its particles collide with.
 */
using UnityEngine;

public class OnParticleHit : MonoBehaviour
{
    public AudioClip soundOnStart;
    public int damageOnHit;
    public ATTACKTYPE attacktype;
    public int particleCount;

    public void Start()
    {
        if (soundOnStart != null)
            AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.9f, 1.1f, soundOnStart);
        ParticleSystem sys = GetComponent<ParticleSystem>();
        ParticleSystem.EmissionModule emission = sys.emission;
        // Replaces burst slot 0 with a burst of particleCount particles at time zero.
        emission.SetBurst(0, new ParticleSystem.Burst(0.0f, particleCount));
        sys.Play();
    }

    void OnParticleCollision(GameObject other)
    {
        LivingBase otherLiving = other.GetComponent<LivingBase>();
        if (otherLiving)
            otherLiving.DoHit(this.gameObject, damageOnHit, attacktype);
    }
}
