/*
 * Interactable upgrade button holding two colours and a text mesh; touching and untouching run
 * BaseInteract's handling.
 */
using UnityEngine;
using TMPro;

public class ButtonUpgrade : BaseInteract
{
    public Color highlightColor;
    public Color notEnoughCashColor;
    public TextMesh text;

    public override void OnTouch()
    {
        base.OnTouch();
    }
    public override void OnUnTouch()
    {
        base.OnUnTouch();
    }
}
