/*
 * Shows or hides a stat object and writes its value text; value 12 with suffix "%" reads "12%".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OverlayStat : MonoBehaviour
{
    public TextMeshProUGUI txtValue;

    public void ActivateStat(bool _activate, int _val, string _suffix = "")
    {
        ActivateStat(_activate, _val.ToString() + _suffix);
    }

    public void ActivateStat(bool _activate, string _val = "")
    {
        gameObject.SetActive(_activate);
        if (txtValue != null)
        {
            txtValue.text = _val;
        }
    }


    public void SetStatColor(Color c)
    {
        txtValue.color = c;
    }
}
