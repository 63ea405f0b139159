/*
 * Holds a description text and background image for an item panel section, which
 * ItemHightlightInfo only ever hides.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ItemHighlightInfoExtraDesc : MonoBehaviour
{
    [Header("Configuration")]
    public TextMeshProUGUI txtDesc;
    public Image bg;

    public void UpdateDesc(ItemBase _b, ItemHightlightInfo _info)
    {

    }
}
