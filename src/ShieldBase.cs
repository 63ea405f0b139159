/*
 * Handles a grabbable shield on top of BaseInteract. OnEnable caches the first child's collider,
 * the AudioSource and the player, and subscribes to grab events on the inherited vrtkObj.
 * OnDisable unsubscribes those same handlers, so enabling the shield again does not attach them
 * twice. A grab detaches the shield from its parent, and a release makes its collider solid.
 */
using UnityEngine;
using VRTK;

public class ShieldBase : BaseInteract
{
    [Header("General Info")]
    public int damage;
    public float knockbackStrength;
    public MeshRenderer meshRenderer;

    [Header("Hit Detection Information")]
    public float minHandleVelocity = 1;
    public float minTipVelocity = 1;

    [Header("Velocity Information")]
    public Velocity handleVelocity;
    public Velocity tipVelocity;

    private Collider shieldCol;
    private AudioSource audioSource;
    private PlayerLiving pl;

    public override void OnEnable()
    {
        base.OnEnable();
        // Requires at least one child holding the shield's collider. Grab handlers call
        // base.OnEnable first, so any setup in BaseInteract runs before this.
        shieldCol = transform.GetChild(0).GetComponent<Collider>();
        audioSource = GetComponent<AudioSource>();
        pl = GameHandler.instance.playerLiving;

        vrtkObj.InteractableObjectGrabbed += VrtkObj_InteractableObjectGrabbed;
        vrtkObj.InteractableObjectUngrabbed += VrtkObj_InteractableObjectUngrabbed;
    }
    public override void OnDisable()
    {
        base.OnDisable();
        vrtkObj.InteractableObjectGrabbed -= VrtkObj_InteractableObjectGrabbed;
        vrtkObj.InteractableObjectUngrabbed -= VrtkObj_InteractableObjectUngrabbed;
    }

    private void VrtkObj_InteractableObjectUngrabbed(object sender, InteractableObjectEventArgs e)
    {
        shieldCol.isTrigger = false;
    }

    private void VrtkObj_InteractableObjectGrabbed(object sender, InteractableObjectEventArgs e)
    {
        transform.SetParent(null);
    }
}
