using UnityEngine;

/// <summary>
/// Living Base with the only difference that it can be destroyed by touching it once
/// This allows the player to catch projectiles and release them back in a different direction and it feels right
/// </summary>
public class WoodBarricade : LivingBase
{
    private bool _broken;
    public override void OnHitEvent(GameObject source, int dmg)
    {
        // Base handling always runs, even after the barricade is broken.
        base.OnHitEvent(source, dmg);

        if(_broken)
        {
            return;
        }

        // Any positive damage breaks it at once; a zero-damage hit does not.
        if(dmg > 0)
        {
            _broken = true;
            health = 0;
        }
    }
}
