/*
 * Fills one progress item card. Colours reset to white on each call. LOCKED then masks the card:
 * red name and price, "LOCKED", an empty description and "?" as the price, while the icon is still
 * set. AVAILABLE and BOUGHT only swap the background.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgressItemUI : MonoBehaviour
{
    [Header("Configuration")]
    public TextMeshProUGUI txtName;
    public TextMeshProUGUI txtDesc;
    public Image iconImg;
    public TextMeshProUGUI txtPrice;
    public Image bgImg;

    [Header("Sprites")]
    public Sprite bgBought;
    public Sprite bgLocked, bgAvailable;

    public enum STATUS
    {
        LOCKED,
        AVAILABLE,
        BOUGHT
    }

    [ContextMenu("SET INFOS")]
    public void UpdateInfos(string name, string desc, Sprite icon, int price, ProgressItemUI.STATUS status)
    {
        txtName.text = name;
        txtDesc.text = desc;
        iconImg.sprite = icon;
        txtPrice.text = "" + price;

        txtName.color = Color.white;
        txtPrice.color = Color.white;

        switch (status)
        {
            // An unlisted status keeps the previous background sprite.
            default:
                break;
            case STATUS.LOCKED:
                txtName.color = Color.red;
                txtPrice.color = Color.red;

                bgImg.sprite = bgLocked;
                txtName.text = "LOCKED";
                txtDesc.text = "";
                txtPrice.text = "?";
                break;
            case STATUS.AVAILABLE:
                bgImg.sprite = bgAvailable;
                break;
            case STATUS.BOUGHT:
                bgImg.sprite = bgBought;
                break;
        }
    }
}
