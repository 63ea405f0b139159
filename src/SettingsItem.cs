/*
 * Binds one settings button to the Setting named by settingIdentifier and pushes that setting's
 * value into the VR movement, combat, camera and graphics components. Start applies it once with
 * init set; ButtonClicked advances the option, saves every setting and applies again with init
 * cleared. ApplySettings first shows the raw option value on the button. A switch on the
 * identifier then configures the matching components and may replace the button text. Items in
 * refreshOnSelfUpdate are applied again afterwards, so items that depend on this setting read its
 * new value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using VRTK;
using VRTK.UnityEventHelper;

public class SettingsItem : MonoBehaviour
{
    [Header("Identifier")]
    public string settingIdentifier;
    [Header("Configuration")]
    public Settings settings;
    public AudioClip settingsClickSound;
    public TextMeshProUGUI infoText;
    public Button optionsButton;
    public TextMeshProUGUI optionsButtonText;
    public GameObject extraInfosWhenOn;
    /// <summary>
    /// Items applied again after this one, recursively and with the same init flag; a chain that
    /// leads back to this item would recurse without end.
    /// </summary>
    public SettingsItem[] refreshOnSelfUpdate;

    // Start is called before the first frame update
    void Start()
    {
        ApplySettings(true);
    }

    /// <summary>
    /// init is true only when called from Start, which keeps the sword-angle case from starting a
    /// regrab on load.
    /// </summary>
    private void ApplySettings(bool init)
    {
        Settings.Setting thisSetting = settings.GetSetting(settingIdentifier);
        // Turn mode and controller side are read for every identifier because several cases depend
        // on them, not only their own.
        Settings.Setting turnMode = settings.GetSetting("movement_turnmode");
        bool controllerRightSide = settings.GetSetting("movement_controller").GetValue() == "RIGHT";

        optionsButtonText.text = thisSetting.GetValue();

        switch (thisSetting.identifier)
        {
            case "movement_controller":

                // Turning goes on the controller opposite the movement controller: with movement
                // on the right, only the left snap or smooth object may be active, chosen by the
                // turn mode text.
                if (thisSetting.GetValue() == "RIGHT")
                {
                    settings.vrtkMovementLeft.SetActive(false);
                    settings.vrtkMovementRight.SetActive(true);

                    settings.vrtkSnapTurningLeft.gameObject.SetActive(turnMode.GetValue() == "SNAP TURNING");
                    settings.vrtkSmoothTurningLeft.gameObject.SetActive(turnMode.GetValue() == "SMOOTH TURNING");
                    settings.vrtkSnapTurningRight.gameObject.SetActive(false);
                    settings.vrtkSmoothTurningRight.gameObject.SetActive(false);

                    optionsButtonText.text = "RIGHT TOUCHPAD";
                }
                else
                {
                    settings.vrtkMovementLeft.SetActive(true);
                    settings.vrtkMovementRight.SetActive(false);


                    settings.vrtkSnapTurningLeft.gameObject.SetActive(false);
                    settings.vrtkSmoothTurningLeft.gameObject.SetActive(false);
                    settings.vrtkSnapTurningRight.gameObject.SetActive(turnMode.GetValue() == "SNAP TURNING");
                    settings.vrtkSmoothTurningRight.gameObject.SetActive(turnMode.GetValue() == "SMOOTH TURNING");

                    optionsButtonText.text = "LEFT TOUCHPAD";
                }


                break;
            case "movement_type":
                // Headset direction steers both touchpads by where the head points; otherwise each
                // touchpad follows its own controller.
                if (thisSetting.GetValue() == "HEADSET DIRECTION")
                {
                    settings.vrtkTouchpadControlLeft.deviceForDirection = VRTK_ObjectControl.DirectionDevices.Headset;
                    settings.vrtkTouchpadControlRight.deviceForDirection = VRTK_ObjectControl.DirectionDevices.Headset;
                }
                else
                {
                    settings.vrtkTouchpadControlLeft.deviceForDirection = VRTK_ObjectControl.DirectionDevices.LeftController;
                    settings.vrtkTouchpadControlRight.deviceForDirection = VRTK_ObjectControl.DirectionDevices.RightController;
                }

                break;
            case "visual_ambientocclusion":

                // IsOn compares the value with "ON", so any other option text turns ambient
                // occlusion off in all three post-processing profiles.
                GameHandler.instance.postProcInfernal.ambientOcclusion.enabled = thisSetting.IsOn();
                GameHandler.instance.postProcVacant.ambientOcclusion.enabled = thisSetting.IsOn();
                GameHandler.instance.postProcOvergrown.ambientOcclusion.enabled = thisSetting.IsOn();
                break;
            case "movement_turnmode":

                // Same placement rule as movement_controller, driven by the stored controller side
                // instead of this setting's value.
                if (controllerRightSide)
                {
                    settings.vrtkSnapTurningLeft.gameObject.SetActive(turnMode.GetValue() == "SNAP TURNING");
                    settings.vrtkSmoothTurningLeft.gameObject.SetActive(turnMode.GetValue() == "SMOOTH TURNING");
                    settings.vrtkSnapTurningRight.gameObject.SetActive(false);
                    settings.vrtkSmoothTurningRight.gameObject.SetActive(false);
                }
                else
                {
                    settings.vrtkSnapTurningRight.gameObject.SetActive(turnMode.GetValue() == "SNAP TURNING");
                    settings.vrtkSmoothTurningRight.gameObject.SetActive(turnMode.GetValue() == "SMOOTH TURNING");
                    settings.vrtkSnapTurningLeft.gameObject.SetActive(false);
                    settings.vrtkSmoothTurningLeft.gameObject.SetActive(false);

                }

                break;
            case "movement_snapturnangle":

                if (turnMode.GetValue() == "SNAP TURNING")
                {
                    infoText.text = "SNAP TURN ANGLE";
                }
                else
                {
                    infoText.text = "SMOOTH TURN SPEED";
                }

                // The value must be integer text or int.Parse throws. Snap angle uses the value,
                // while smooth speed uses only the index: index 3 gives 10 + 3 * 4 = 22.
                int _newAngle = int.Parse(thisSetting.GetValue());
                settings.vrtkSnapTurningLeft.anglePerSnap = _newAngle;
                settings.vrtkSnapTurningRight.anglePerSnap = _newAngle;

                settings.vrtkSmoothTurningLeft.maximumRotationSpeed = 10f + (thisSetting.GetIndex() * 4f);
                settings.vrtkSmoothTurningRight.maximumRotationSpeed = 10f + (thisSetting.GetIndex() * 4f);
                break;
            case "movement_comfortvignette":

                // Index 0 disables the overlay; indices 1 to 3 set its maximum size and label. Any
                // higher index keeps the previous size and the raw option text.
                settings.vrtkTunnelOverlay.enabled = thisSetting.GetIndex() != 0;

                switch (thisSetting.GetIndex())
                {
                    case 0:
                        optionsButtonText.text = "NONE";
                        break;
                    case 1:
                        settings.vrtkTunnelOverlay.maximumEffectSize = 0.863f;
                        optionsButtonText.text = "SMALL";
                        break;
                    case 2:
                        settings.vrtkTunnelOverlay.maximumEffectSize = 0.8663f;
                        optionsButtonText.text = "MEDIUM";
                        break;
                    case 3:
                        settings.vrtkTunnelOverlay.maximumEffectSize = 0.867f;
                        optionsButtonText.text = "LARGE";
                        break;
                }

                break;
            case "combat_weaponhand":

                GameHandler.instance.inventory.SetWeaponControllerSide((thisSetting.GetIndex() == 1));

                break;

            case "combat_knife_angle":

                // Index times 5, wrapped so the range runs positive and then negative: indices 0
                // to 6 give 0 to 30, index 7 gives 35 - 65 = -30, and index 12 gives -5.
                int _newKnifeAngle = thisSetting.GetIndex() * 5;
                if (_newKnifeAngle > 30)
                {
                    _newKnifeAngle -= 65;
                }

                Settings.throwingKnifeAngle = _newKnifeAngle;

                break;
            case "combat_sword_angle":

                // Same wrap with a limit of 25: index 5 gives 25 and index 6 gives 30 - 55 = -25.
                // The result offsets the handle pitch from -90 degrees.
                int _newSwordAngle = thisSetting.GetIndex() * 5;
                if (_newSwordAngle > 25)
                {
                    _newSwordAngle -= 55;
                }


                UnityEngine.GameObject[] _swords = GameHandler.instance.inventory.weaponEquipment;
                for (int i = 0; i < _swords.Length; i++)
                {
                    UnityEngine.GameObject _sword = _swords[i];
                    // Empty equipment slots are skipped; each equipped weapon gets the new handle
                    // rotation and is released from any hand holding it.
                    if (_sword != null)
                    {
                        _sword.GetComponent<SwordBase>().handleVelocity.transform.localRotation = Quaternion.Euler(-90 + _newSwordAngle, 0f, 0f);
                        _sword.GetComponent<VRTK_InteractableObject>().ForceStopInteracting();

                        // Only after a button click is the weapon grabbed again, by the
                        // weapon-hand controller: index 1 of combat_weaponhand means left,
                        // otherwise right.
                        if (!init)
                        {
                            VRTK_InteractGrab _interactGrab = null;
                            if (settings.GetSetting("combat_weaponhand").GetIndex() == 1)
                            {
                                _interactGrab = GameHandler.instance.leftControllerEvents.GetComponent<VRTK_InteractGrab>();
                            }
                            else
                            {
                                _interactGrab = GameHandler.instance.rightControllerEvents.GetComponent<VRTK_InteractGrab>();
                            }

                            StartCoroutine(RegrabWeaponAfterAngleChange(_interactGrab));
                        }
                    }
                }

                break;
            case "movement_trigger":
                Settings.touchpadPress = (thisSetting.GetIndex() == 1);
                break;
            case "ceiling_safety":
                // Any index other than 0 turns ceiling safety on.
                if (thisSetting.GetIndex() == 0)
                {
                    Settings.ceilingSafety = false;
                }
                else
                {
                    Settings.ceilingSafety = true;
                }
                if (extraInfosWhenOn)
                {
                    extraInfosWhenOn.SetActive(Settings.ceilingSafety);
                }
                break;

            case "delay_snapturn":

                // Every "s" is removed and the rest is parsed with the invariant culture, so an
                // option such as "0.5s" becomes 0.5 on any locale. The same delay goes to both
                // snap controllers.
                settings.vrtkSnapTurningRight.snapDelay = settings.vrtkSnapTurningLeft.snapDelay = float.Parse(thisSetting.GetValue().Replace("s", ""), CultureInfo.InvariantCulture);

                // This item hides itself when the turn mode is not snap turning.
                this.gameObject.SetActive(turnMode.GetValue() == "SNAP TURNING");

                break;

            case "movement_button":
                // Index 0 uses the first touchpad axis and its touch as the activation button; any
                // other index switches both controllers to the second touchpad.
                if (thisSetting.GetIndex() == 0)
                {
                    GameHandler.instance.leftTouchpadControl.coordinateAxis = VRTK_ControllerEvents.Vector2AxisAlias.Touchpad;
                    GameHandler.instance.rightTouchpadControl.coordinateAxis = VRTK_ControllerEvents.Vector2AxisAlias.Touchpad;

                    GameHandler.instance.leftTouchpadControl.primaryActivationButton = VRTK_ControllerEvents.ButtonAlias.TouchpadTouch;
                    GameHandler.instance.rightTouchpadControl.primaryActivationButton = VRTK_ControllerEvents.ButtonAlias.TouchpadTouch;
                }
                else
                {
                    GameHandler.instance.leftTouchpadControl.coordinateAxis = VRTK_ControllerEvents.Vector2AxisAlias.TouchpadTwo;
                    GameHandler.instance.rightTouchpadControl.coordinateAxis = VRTK_ControllerEvents.Vector2AxisAlias.TouchpadTwo;

                    GameHandler.instance.leftTouchpadControl.primaryActivationButton = VRTK_ControllerEvents.ButtonAlias.TouchpadTwoTouch;
                    GameHandler.instance.rightTouchpadControl.primaryActivationButton = VRTK_ControllerEvents.ButtonAlias.TouchpadTwoTouch;

                }


                break;

            case "spectator_cam":
                // Invoke finds the method by its name string, so renaming ToggleSpecCam without
                // changing this string stops the camera from toggling. The info object changes at
                // once, while the camera follows half a second later.
                Invoke("ToggleSpecCam", 0.5f);

                if (extraInfosWhenOn)
                {
                    extraInfosWhenOn.SetActive(thisSetting.GetIndex() == 1);
                }
                break;

            case "visual_graphics":

                // Index 0 means high graphics.
                Settings.highGraphics = (thisSetting.GetIndex() == 0);

                break;
        }

        if (refreshOnSelfUpdate != null)
        {
            foreach (SettingsItem item in refreshOnSelfUpdate)
            {
                item.ApplySettings(init);
            }
        }
    }

    /// <summary>
    /// Reads the setting again when the invoke fires, so the latest index wins if the button was
    /// clicked during the delay.
    /// </summary>
    private void ToggleSpecCam()
    {
        GameHandler.instance.spectatorCam.SetActive(settings.GetSetting(settingIdentifier).GetIndex() == 1);
        Settings.specCam = settings.GetSetting(settingIdentifier).GetIndex() == 1;
    }

    /// <summary>
    /// Waits one frame after the forced release before asking the controller to grab again.
    /// </summary>
    private IEnumerator RegrabWeaponAfterAngleChange(VRTK_InteractGrab interactGrab)
    {
        yield return null;

        interactGrab.AttemptGrab();
    }

    public void ButtonClicked()
    {
        settings.GetSetting(settingIdentifier).NextSetting();
        AudioManager.instance.PlayOneShotAt(this.transform.position, 1f, 1f, 1f, settingsClickSound, 10, 12, false);

        // All settings are saved, not just this one, before the new value is applied.
        settings.SaveSettings();

        ApplySettings(false);
    }
}
