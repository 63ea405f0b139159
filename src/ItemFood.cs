/*
 * A food item that is eaten while grabbed once it comes within distanceFromHeadsetToEat of the
 * headset. Eating heals the player by healAmount, unregisters the item from VRTK, and runs OnDeath
 * on its own LivingBase.
 */
using UnityEngine;
using VRTK;

public class ItemFood : ItemBase
{
    [Header("Food Specific")]
    public int healAmount;
    public float distanceFromHeadsetToEat = 0.3f;
    public Sprite highlightInfoSprite;

    private VRTK_InteractableObject obj;
    private LivingBase livingBase;

    public override void OnEnable()
    {
        base.OnEnable();

        // In modder mode only RotateWhenIdle is removed, and the lookups and the new game plus
        // check are skipped.
        if (GameHandler.IN_MODDER)
        {
            Destroy(GetComponent<RotateWhenIdle>());
            return;
        }
        
        livingBase = GetComponent<LivingBase>();
        obj = GetComponent<VRTK_InteractableObject>();

        // Food is removed once the player is at new game plus level 2 or higher.
        if (GameHandler.instance.playerLiving.newGamePlusLevel >= 2)
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        if (grabbed && Vector3.Distance(transform.position, GameHandler.instance.playerHeadset.position) < distanceFromHeadsetToEat)
        {
            Eat();
        }
    }

    private void Eat()
    {
        // grabbed is cleared first so Update cannot eat the item again before it is gone.
        grabbed = false;
        GameHandler.instance.playerLiving.Heal(healAmount, false);
        UnregisterFromVRTK();
        livingBase.OnDeath(null);
    }
}
