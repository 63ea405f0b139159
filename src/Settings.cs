/*
 * Holds a list of cycling option settings, each with its chosen index kept in PlayerPrefs under
 * the setting's identifier. It also holds static flags that SettingsItem sets for other code to
 * read. Awake loads every index, GetSetting finds a setting by identifier, and SaveSettings writes
 * all of them back.
 */
using UnityEngine;
using VRTK;

public class Settings : MonoBehaviour
{
    [Header("Configuration")]
    public GameObject vrtkMovementLeft;
    public GameObject vrtkMovementRight;
    public VRTK_SnapRotateObjectControlAction vrtkSnapTurningLeft;
    public VRTK_SnapRotateObjectControlAction vrtkSnapTurningRight;
    public VRTK_RotateObjectControlAction vrtkSmoothTurningLeft;
    public VRTK_RotateObjectControlAction vrtkSmoothTurningRight;
    public VRTK_TunnelOverlay vrtkTunnelOverlay;
    public VRTK_TouchpadControl vrtkTouchpadControlLeft;
    public VRTK_TouchpadControl vrtkTouchpadControlRight;
    [Header("Settings")]
    public Setting[] settingList;

    public static float throwingKnifeAngle = 0f;

    public static bool ceilingSafety = false;

    public static bool touchpadPress = false;

    public static bool specCam = false;

    public static bool highGraphics = true;

    /// <summary>
    /// Linear search; on a miss it logs an error and returns null, so callers must handle null.
    /// </summary>
    public Setting GetSetting(string _identifier)
    {
        foreach (Setting set in settingList)
        {
            if (set.identifier == _identifier)
                return set;
        }

        Debug.LogError("Could not find setting " + _identifier + " in settingList");
        return null;
    }

    private void Awake()
    {
        LoadSettings();
    }

    public void SaveSettings()
    {
        foreach (Setting set in settingList)
        {
            set.SaveSetting();
        }
    }
    public void LoadSettings()
    {
        foreach (Setting set in settingList)
        {
            set.LoadSetting();
        }
    }


    [System.Serializable]
    public class Setting
    {
        public string identifier;
        public string[] options;
        public int _index;

        public string GetValue()
        {
            return options[_index];
        }

        public int GetIndex()
        {
            return _index;
        }

        public string NextSetting()
        {
            // Wraps around: with three options the index goes 0, 1, 2, 0.
            _index = (_index + 1) % options.Length;

            return options[_index];
        }

        public void LoadSetting()
        {
            _index = PlayerPrefs.GetInt(identifier, 0);
        }

        public void SaveSetting()
        {
            PlayerPrefs.SetInt(identifier, _index);
        }

        public bool IsOn()
        {
            return options[_index] == "ON";
        }
    }
}
