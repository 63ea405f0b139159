/*
 * Emit sends out amount particles from the assigned system in a single burst.
 */
using UnityEngine;

public class AnimationEventEmitParticles : MonoBehaviour
{
    public ParticleSystem particles;

    public int amount;

    ParticleSystem.EmissionModule emissionModule;

    public void Start()
    {
        emissionModule = particles.emission;
    }

    public void Emit()
    {
        particles.Emit(amount);
    }
}
