/*
 * Drives the player's inventory panel and weapon cycling from button-two presses on the two
 * controllers. On the hand stored in currentWeaponController, a press stows the current
 * weaponEquipment entry and grabs the next through the OnSwitchWeapon coroutine. On the other
 * hand, it toggles the panel through OpenInventory. Opening places the panel at the headset, stops
 * sliding movement and knife spawning, and turns the pointers on; closing undoes these steps, and
 * both refresh the stat readouts. weaponEquipIndex, _opened and hasUnequippedOnOpen link these
 * paths, and one pickup icon is kept per upgrade.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VRTK;

public class Inventory : MonoBehaviour
{
    [Header("Configuration")]
    public Animator animo;

    public Slot[] slots;

    public GameObject[] weaponEquipment;

    public Transform currentWeaponController;

    public AudioClip swordEquipSound;

    public List<UIPickupImage> pickupsInInventory;

    public AudioClip cantSwitchSound;

    public Settings settingsObject;

    public VRTK_StraightPointerRenderer vrtkStraightPointerRenderer;

    public VRTK_UIPointer vrtkUIPointer;

    public VRTK_Pointer vrtkPointer;

    [Header("Text Infos")]
    public TextMeshProUGUI seedInfos;
    public OverlayStat statSwordCrit;

    public OverlayStat statSwordDmg;

    public OverlayStat statSpecialDmg;

    public OverlayStat statEvasion;

    public OverlayStat statShopDiscount;

    public OverlayStat statKnifeCrit;

    public OverlayStat statKnifeDmg;

    [Header("Pickup Infos")]
    public GameObject pickupInfosObj;

    public Transform uiParentOfPickup;

    private Transform _leftController;

    private Transform _rightController;

    /// <summary>
    /// Index of the weaponEquipment entry currently handed out; a switch stows this entry and
    /// equips the next.
    /// </summary>
    private int weaponEquipIndex;

    private bool _opened = false;

    /// <summary>
    /// Records that opening the panel switched weapons, so that closing switches once more.
    /// </summary>
    private bool hasUnequippedOnOpen;

    private void Start()
    {
        _leftController = GameHandler.instance.leftControllerEvents.transform;
        _rightController = GameHandler.instance.rightControllerEvents.transform;
        if (!GameHandler.IN_MODDER)
        {
            GameHandler.instance.leftControllerEvents.ButtonTwoPressed += LeftControllerEvents_StartMenuPressed;
            GameHandler.instance.rightControllerEvents.ButtonTwoPressed += RightControllerEvents_StartMenuPressed;
            // One second after start, a simulated press on the weapon hand performs the first
            // switch.
            Invoke("Equip", 1);
        }
        pickupsInInventory = new List<UIPickupImage>();
    }

    /// <summary>
    /// Calls the weapon hand's press handler directly; when currentWeaponController is either hand,
    /// that handler takes its weapon-switch branch.
    /// </summary>
    private void Equip()
    {
        if (currentWeaponController == _rightController)
        {
            // Press right controller BUTTON TWO
            RightControllerEvents_StartMenuPressed(null, default(ControllerInteractionEventArgs));
            return;
        }
        // It's left:
        LeftControllerEvents_StartMenuPressed(null, default(ControllerInteractionEventArgs));
    }

	private void RightControllerEvents_StartMenuPressed(object sender, ControllerInteractionEventArgs e)
	{
		if (currentWeaponController == _rightController)
        {
            // Switching is refused when the right hand holds something that is not one of the
            // weapons.
            bool flag = true;
            if (GameHandler.instance.itemInRightController != null)
            {
                flag = weaponEquipment.Contains(GameHandler.instance.itemInRightController.gameObject);
            }
            if (flag)
            {
                // The coroutine gets the index before it is advanced. With 3 weapons and index 2,
                // it stows entry 2 and equips entry 0, and the index becomes 0. weaponEquipment
                // must not be empty.
                StartCoroutine(OnSwitchWeapon(GameHandler.instance.rightControllerEvents, weaponEquipment, weaponEquipIndex));
                weaponEquipIndex = (weaponEquipIndex + 1) % weaponEquipment.Length;
            }
            else
            {
                AudioManager.instance.PlayOneShotAt(GameHandler.instance.playerHeadset.position, 1f, 0.9f, 1.1f, cantSwitchSound, 0);
            }
        }
        else
        {
            OpenInventory();
        }
    }

    public void EnablePointers()
    {
        // The chained assignment sets all three pointer components to the same value.
        vrtkUIPointer.enabled = (vrtkPointer.enabled = (vrtkStraightPointerRenderer.enabled = true));
    }

    public void DisablePointers()
    {
        vrtkUIPointer.enabled = (vrtkPointer.enabled = (vrtkStraightPointerRenderer.enabled = false));
    }

    private void LeftControllerEvents_StartMenuPressed(object sender, ControllerInteractionEventArgs e)
    {
        if (currentWeaponController == _leftController)
        {
            // Mirrors the right-hand handler, using the left controller and itemInLeftController.
            bool flag = true;
            if (GameHandler.instance.itemInLeftController != null)
            {
                flag = weaponEquipment.Contains(GameHandler.instance.itemInLeftController.gameObject);
            }
            if (flag)
            {
                StartCoroutine(OnSwitchWeapon(GameHandler.instance.leftControllerEvents, weaponEquipment, weaponEquipIndex));
                weaponEquipIndex = (weaponEquipIndex + 1) % weaponEquipment.Length;
            }
            else
            {
                AudioManager.instance.PlayOneShotAt(GameHandler.instance.playerHeadset.position, 1f, 0.9f, 1.1f, cantSwitchSound, 0);
            }
        }
        else
        {
            OpenInventory();
        }
    }

    public bool IsInventoryOpen()
    {
        return _opened;
    }

    private IEnumerator OnSwitchWeapon(VRTK_ControllerEvents controllerEvents, GameObject[] hand, int index)
    {
        // A null entry skips the stow step, and a null next entry leaves the hand empty.
        GameObject curWeapon = hand[index];
        if (curWeapon != null)
        {
            // Releasing first and waiting a frame lets the grab end before the weapon is frozen
            // and parked at (1000, 1000, 1000).
            curWeapon.GetComponent<VRTK_InteractableObject>().ForceStopInteracting();
            yield return null;
            curWeapon.GetComponent<Rigidbody>().constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition);
            curWeapon.transform.position = Vector3.one * 1000f;
            yield return null;
        }
        // index is this coroutine's own copy, so advancing it does not change weaponEquipIndex.
        index = (index + 1) % hand.Length;
        curWeapon = hand[index];
        if (curWeapon != null)
        {
            // The weapon is moved to the controller while still frozen; constraints are lifted a
            // frame later, and the grab is attempted a frame after the sound.
            curWeapon.transform.position = controllerEvents.transform.position;
            VRTK_InteractGrab interactGrab = controllerEvents.GetComponent<VRTK_InteractGrab>();
            Velocity[] componentsInChildren = curWeapon.GetComponentsInChildren<Velocity>();
            foreach (Velocity velocity in componentsInChildren)
            {
                velocity.IgnoreVelocity(0.1f);
            }
            yield return null;
            curWeapon.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            AudioManager.instance.PlayOneShotAt(curWeapon.transform.position, 0.8f, 0.9f, 1.1f, swordEquipSound, 5);
            yield return null;
            interactGrab.AttemptGrab();
            yield return null;
        }
    }

    public void AddPickupImgToInv(Sprite s, ITEM_UPGRADES upgrade)
    {
        // Only one icon exists per upgrade: a repeat calls UpdateNumbers on the existing icon and
        // ignores the new sprite.
        foreach (UIPickupImage v in pickupsInInventory)
        {
            if (v.correspondingUpgrade == upgrade)
            {
                v.UpdateNumbers();
                return;
            }
        }
        // Instantiated with its world position kept, then its local scale, rotation and position
        // are reset so it sits at the parent's origin at unit scale.
        UIPickupImage component = UnityEngine.Object.Instantiate(pickupInfosObj, uiParentOfPickup, true).GetComponent<UIPickupImage>();
        pickupsInInventory.Add(component);
        component.correspondingUpgrade = upgrade;
        component.GetComponent<Image>().sprite = s;
        RectTransform component2 = component.GetComponent<RectTransform>();
        component2.localScale = Vector3.one;
        component2.localRotation = Quaternion.identity;
        component2.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Picks which hand's button two cycles weapons; the other hand's button toggles the panel.
    /// </summary>
    public void SetWeaponControllerSide(bool left)
    {
        if (left)
        {
            currentWeaponController = _leftController;
        }
        else
        {
            currentWeaponController = _rightController;
        }
    }

    private void EnableBaseInteract()
    {
        foreach (Slot obj in slots)
        {
        }
    }

    /// <summary>
    /// Returns the first slot holding g, or null when no slot does; passing null returns the first
    /// empty slot.
    /// </summary>
    public Slot GetSlotWithItem(GameObject g)
    {
        foreach (Slot slot in slots)
        {
            if (slot.objInSlot == g)
            {
                return slot;
            }
        }
        return null;
    }

    /// <summary>
    /// Destroys every slot's object and every pickup icon, then empties the list so
    /// AddPickupImgToInv starts fresh.
    /// </summary>
    public void ClearInventory()
    {
        Slot[] array = slots;
        foreach (Slot slot in array)
        {
            slot.ClearSlot();
        }
        foreach (UIPickupImage pickup in pickupsInInventory)
        {
            Destroy(pickup.gameObject);
        }
        pickupsInInventory.Clear();
    }

    private void DisableBaseInteract()
    {
        foreach (Slot obj in slots)
        {
        }
    }

    public void RefreshDetailInfos()
    {
        PlayerLiving playerLiving = GameHandler.instance.playerLiving;
        // Chances are shown as rounded percentages: RealBlockChance 0.254 shows 25%, and a
        // shopPriceMultiplier of 0.8 shows a 20% discount.
        statEvasion.ActivateStat(true, Mathf.RoundToInt(playerLiving.RealBlockChance * 100f) + "%");
        statShopDiscount.ActivateStat(true, Mathf.RoundToInt((1f - playerLiving.shopPriceMultiplier) * 100f) + "%");
        statSwordCrit.ActivateStat(true, Mathf.RoundToInt(playerLiving.SwordCritChance * 100f) + "%");
        statKnifeDmg.ActivateStat(true, playerLiving.RealKnifeDamage, "");
        statSwordDmg.ActivateStat(true, playerLiving.RealSwordDamage, "");
        statKnifeCrit.ActivateStat(true, Mathf.RoundToInt(playerLiving.KnifeCritChance * 100f) + "%");
        // The seed line is blank when no world generator is set.
        seedInfos.text = ((GameHandler.instance.currentWorldGenerator != null) ? ("Seed: " + GameHandler.instance.currentWorldGenerator.seed) : "");
    }

    public void Close()
    {
        // Setting _opened to true first makes the toggle in OpenInventory always end closed, even
        // when the panel was already closed.
        _opened = true;
        OpenInventory();
    }

    private void OnCloseFinish()
    {
        // Moves the panel 1000 units up along world Y.
        transform.position = Vector3.up * 1000f;
    }

	public void OpenInventory()
    {
        // Each call flips the state, and Close relies on this by presetting it.
        _opened = !_opened;
        if (_opened)
        {
            hasUnequippedOnOpen = false;
            // Opening with any index but 0 switches weapons and sets the flag. With two entries
            // and index 1, opening equips entry 0, and closing switches back to entry 1.
            if (weaponEquipIndex != 0)
            {
                Equip();
                hasUnequippedOnOpen = true;
            }
            transform.position = GameHandler.instance.playerHeadset.position;
            Vector3 eulerAngles = GameHandler.instance.playerHeadset.rotation.eulerAngles;
            // Only the headset's yaw is used, turned by 180 degrees, so the panel stays upright
            // whatever the head's pitch or roll.
            transform.eulerAngles = new Vector3(0f, eulerAngles.y + 180f, 0f);
            // 0 is passed on open, and the player's MoveSpeed on close.
            GameHandler.instance.ChangeSlideControlActionsTo(0f);
            GameHandler.instance.playerLiving.preventKnifeFromSpawning = true;
            EnablePointers();
        }
        else
        {
            if (hasUnequippedOnOpen)
            {
                Equip();
            }
            DisablePointers();
            GameHandler.instance.ChangeSlideControlActionsTo(GameHandler.instance.playerLiving.MoveSpeed);
            GameHandler.instance.playerLiving.preventKnifeFromSpawning = false;
        }
        RefreshDetailInfos();
        animo.SetBool("opened", _opened);
    }

	public void EndRun()
    {
        // Loads the scene at build index 0.
        SceneManager.LoadScene(0);
	}

	public void ToggleSettings()
    {
        animo.SetTrigger("settings");
	}
}
