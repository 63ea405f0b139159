/*
 * Shows one entry in a chain of purchasable upgrades as locked, unlocked or bought. Start caches
 * the child sprite renderers and original texts, registers this orb as its predecessor's
 * successor, then draws its state. An orb is unlocked when it has no predecessor or its
 * predecessor is bought. BuyUpgrade marks it bought and redraws both it and its successor.
 */
using UnityEngine;


public class UpgradeOrb : MonoBehaviour
{
    [Header("Upgrade Orb Settings")]
    public UpgradeOrb predecessor;
    [HideInInspector]
    public UpgradeOrb successor;

    public Color textColorLocked;
    public Color textColorUnlocked;
    public Color textColorBought;

    public int price;
    public TextMesh textTitle;
    public TextMesh textDesc;

    public Sprite lockedBGSprite;
    public Sprite unlockedBGSprite;
    public Sprite boughtBGSprite;

    [HideInInspector]
    public bool bought = false;

    bool _using = false;
    float _buyTimer = 0;

    SpriteRenderer _bgSpriteRend;
    SpriteRenderer _itemSpriteRend;
    Sprite _unlockedSprite;
    string _textTitle;
    string _textDesc;

    void Start()
    {
        // Expects the background sprite on the first child and the item sprite on that child's
        // first child.
        _bgSpriteRend = transform.GetChild(0).GetComponent<SpriteRenderer>();
        _itemSpriteRend = transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
        // The original texts are kept so they can be restored after the locked state overwrites
        // them.
        _textTitle = textTitle.text;
        _textDesc = textDesc.text;
        _unlockedSprite = _bgSpriteRend.sprite;

        if (predecessor)
        {
            // The link is made from the successor's own Start, so a predecessor's successor stays
            // null until the later orb has started.
            predecessor.successor = this;
        }

        UpdateLockStatus();
    }

    public bool Unlocked
    {
        get
        {
            // if we dont have a predecessor OR our predecessor is already bought
            if (predecessor == null || predecessor.bought)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Bought takes precedence over unlocked, and unlocked over locked. The locked look blacks out
    /// the item sprite and replaces the texts with "Locked" and an empty description.
    /// </summary>
    public void UpdateLockStatus()
    {
        if (bought)
        {
            _itemSpriteRend.color = Color.white;
            _bgSpriteRend.sprite = boughtBGSprite;
            // Reading Renderer.material gives this renderer its own material copy, so the colour
            // change affects only this orb's text.
            textTitle.GetComponent<MeshRenderer>().material.SetColor("_Color", textColorBought);
            textDesc.GetComponent<MeshRenderer>().material.SetColor("_Color", textColorBought);
            textDesc.text = _textDesc;
            textTitle.text = _textTitle;
        }
        else if(Unlocked)
        {
            _itemSpriteRend.color = Color.white;
            _bgSpriteRend.sprite = unlockedBGSprite;
            textTitle.GetComponent<MeshRenderer>().material.SetColor("_Color", textColorUnlocked);
            textDesc.GetComponent<MeshRenderer>().material.SetColor("_Color", textColorUnlocked);
            textDesc.text = _textDesc;
            textTitle.text = _textTitle;
        } else {
            _itemSpriteRend.color = Color.black;
            _bgSpriteRend.sprite = lockedBGSprite;
            textTitle.GetComponent<MeshRenderer>().material.SetColor("_Color", textColorLocked);
            textDesc.GetComponent<MeshRenderer>().material.SetColor("_Color", textColorLocked);
            textTitle.text = "Locked";
            textDesc.text = "";
        }
    }

    void BuyUpgrade()
    {
        bought = true;
        UpdateLockStatus();
        // Only the direct successor is redrawn. Orbs further down the chain still depend on a
        // predecessor that is not yet bought, so their state does not change.
        if (successor)
        {
            successor.UpdateLockStatus();
        }
    }

}
