using UnityEngine;

public class ArmorPiece : LivingBase
{
    [Header("Armor Piece Specific")]
    public LivingBase livingToWatch; //protected living

    public GameObject objToAttachToOnDeath; //this object attaches to the parent object of the wtached object after dying

    public override void Start()
    {
        base.Start();

        if (livingToWatch)
        {
            livingToWatch.DeathEvent += LivingToWatch_DeathEvent;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if (livingToWatch)
        {
            livingToWatch.DeathEvent -= LivingToWatch_DeathEvent;
        }
    }

    public override void OnHitEvent(GameObject source, int dmg)
    {
        base.OnHitEvent(source, dmg);

        if (livingToWatch is HumanBase)
        {
            (livingToWatch as HumanBase).SetInvincibleFor(0.15f);
        }
    }

    private void LivingToWatch_DeathEvent()
    {
        GetComponent<Collider>().enabled = false; //this can get hit no more

        if (objToAttachToOnDeath)
        {
            // World position is kept, so the piece falls away from its dead wearer where it was.
            transform.SetParent(objToAttachToOnDeath.transform, true);
        }
    }
}
