/*
 * Shopkeeper that counts its own death and makes shops pricier. At start, it may remove itself and
 * its buy areas, depending on how many shopkeepers have been killed.
 */
using UnityEngine;

public class Shopkeeper : MonoBehaviour
{
    /// <summary>
    /// Static, so the count is shared by every shopkeeper and outlives any single one.
    /// </summary>
    public static int shopkeepersKilled;

    public GameObject[] buyareas;
    public float shopDiscountIncreaseOnDeath;

    void Start()
    {
        GetComponent<LivingBase>().DeathEvent += Shopkeeper_DeathEvent;

        // The value passed grows by 0.33 per kill, so 2 kills pass 0.66. With no kills, the check
        // is skipped.
        if (shopkeepersKilled > 0 && Util.IsValid(0.33f * shopkeepersKilled))
        {
            Destroy(gameObject);

            foreach (GameObject item in buyareas)
            {
                Destroy(item);
            }
        }
    }

    private void Shopkeeper_DeathEvent()
    {
        // Each death raises the price multiplier by shopDiscountIncreaseOnDeath.
        GameHandler.instance.playerLiving.shopPriceMultiplier += shopDiscountIncreaseOnDeath;
        shopkeepersKilled++;
        GameHandler.instance.unlockHandler.ShopkeepersKilled += 1;
    }
}
