/*
 * Runs the upgrade compendium book. Start fills its layout group with one
 * UnlockCompendiumPickupImage per upgrade and hands each one this component, so their hover panel
 * can be reached. A player collider entering the trigger opens the book, turns on the pointer
 * components and plays a sound. Leaving it closes the book and turns the pointer components off.
 */
using UnityEngine;
using VRTK;

public class UnlockCompendium : MonoBehaviour
{
    public Animator animo;

    public UnlockCompendiumHoverInfos pickupHoverInfos;
    public Transform layoutItemGroup;
    public GameObject prefabPickupImage;

    public AudioClip soundBookOpen;

    public VRTK_StraightPointerRenderer straightPointerRenderer;
    public VRTK_UIPointer uIPointer;
    public VRTK_Pointer pointer;

    private void Start()
    {
        foreach (var upgrade in GameHandler.instance.progressHandler.GetAllUpgrades())
        {
            // Tiles are laid out under layoutItemGroup in the order GetAllUpgrades returns.
            var pickupImage = Instantiate(prefabPickupImage, layoutItemGroup, false).GetComponent<UnlockCompendiumPickupImage>();
            pickupImage.unlockCompendiumReference = this;
            pickupImage.CreateMesh(upgrade);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only colliders that Util.IsPlayerTag accepts open or close the book.
        if (!Util.IsPlayerTag(other.tag)) return;
        animo.SetBool("open", true);
        // The pointer renderer, UI pointer and pointer are all switched together, so they are
        // active only while the book is open.
        straightPointerRenderer.enabled = uIPointer.enabled = pointer.enabled = true;
        AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.9f, 1.1f, soundBookOpen, 0, 12);
    }

    private void OnTriggerExit(Collider other)
    {
        if (!Util.IsPlayerTag(other.tag)) return;
        animo.SetBool("open", false);
        straightPointerRenderer.enabled = uIPointer.enabled = pointer.enabled = false;
    }
}
