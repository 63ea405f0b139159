/*
 * When the black-market shopkeeper's LivingBase dies, the handler destroys the buy areas and
 * starts every wither particle system.
 */
using UnityEngine;

public class ShopkeeperBlackmarket : MonoBehaviour
{
    public GameObject[] buyareas;
    public ParticleSystem[] witherParticles;

    void Start()
    {
        GetComponent<LivingBase>().DeathEvent += Shopkeeper_DeathEvent;
    }

    private void Shopkeeper_DeathEvent()
    {
        foreach (GameObject item in buyareas)
        {
            Destroy(item);
        }

        foreach (ParticleSystem item in witherParticles)
        {
            item.Play();
        }
    }
}
