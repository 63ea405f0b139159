/*
 * Sells a fixed sequence of progress upgrades one at a time, and keeps the number bought so far in
 * PlayerPrefs under SAVE_ID. SetupShop looks up each identifier in progressItemList through the
 * progress handler, creates one UI row per item and applies the progress already owned. While the
 * speech bubble is open, trigger presses on either controller are handled here and knife spawning
 * is blocked; closing the bubble undoes both. A press on an affordable item starts a one-second
 * hold countdown in Update, which ends in BuyProgress. Releasing the trigger resets the countdown
 * and refreshes the info text.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using VRTK;

public class ProgressShop : MonoBehaviour
{
    [Header("Item List")]
    public SpeechBubble speechbubble;
    public string[] progressItemList;
    /// <summary>
    /// Same order as progressItemList; currentBuyProgress indexes the next item to buy.
    /// </summary>
    private ProgressHandler.ProgressItem[] progressItems;

    [Header("Configuration")]
    public string SAVE_ID;
    public GameObject progressItemUI;
    public TextMeshProUGUI txtBuyInfo;
    public AudioClip boughtUpgrade;

    private ProgressItemUI[] progressItemsUI;
    private bool _triggerPressed;
    private float _pressCounter = 1f;

    /// <summary>
    /// Count of items bought, which is also the index of the next one. Reads and writes go straight
    /// to PlayerPrefs and default to 0.
    /// </summary>
    private int currentBuyProgress
    {
        get
        {
            return PlayerPrefs.GetInt(SAVE_ID, 0);
        }
        set
        {
            PlayerPrefs.SetInt(SAVE_ID, value);
        }
    }

    void Start()
    {
        SetupShop();
        speechbubble.OpenEvent += Speechbubble_OpenEvent;
        speechbubble.CloseEvent += Speechbubble_CloseEvent;
    }

    private void Speechbubble_CloseEvent()
    {
        GameHandler.instance.rightControllerEvents.TriggerPressed -= TriggerPressed;
        GameHandler.instance.leftControllerEvents.TriggerPressed -= TriggerPressed;

        GameHandler.instance.rightControllerEvents.TriggerReleased -= TriggerReleased;
        GameHandler.instance.leftControllerEvents.TriggerReleased -= TriggerReleased;

        GameHandler.instance.playerLiving.preventKnifeFromSpawning = false;
    }

    private void Speechbubble_OpenEvent()
    {
        GameHandler.instance.rightControllerEvents.TriggerPressed += TriggerPressed;
        GameHandler.instance.leftControllerEvents.TriggerPressed += TriggerPressed;

        GameHandler.instance.rightControllerEvents.TriggerReleased += TriggerReleased;
        GameHandler.instance.leftControllerEvents.TriggerReleased += TriggerReleased;

        GameHandler.instance.playerLiving.preventKnifeFromSpawning = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Counts down only while the trigger is held and the next item is affordable. If coins
        // drop during a hold, the countdown pauses rather than resets.
        if (currentBuyProgress < progressItems.Length && _triggerPressed && GameHandler.instance.playerLiving.GlobalAncientCoins >= progressItems[currentBuyProgress].price)
        {
            _pressCounter -= Time.deltaTime;
            if (_pressCounter < 0f)
            {
                BuyProgress();
                // Clearing the flag prevents a second purchase from the same hold; only
                // TriggerReleased restores the counter.
                _triggerPressed = false;
            }
        }

    }

    private void TriggerReleased(object sender, ControllerInteractionEventArgs e)
    {
        _triggerPressed = false;
        _pressCounter = 1f;
        UpdateBuyInfos();
    }

    private void TriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        if (currentBuyProgress >= progressItems.Length)
            return;

        if (GameHandler.instance.playerLiving.GlobalAncientCoins >= progressItems[currentBuyProgress].price)
        {
            txtBuyInfo.text = "KEEP TRIGGER PRESSED TO BUY...";

            _triggerPressed = true;
        }
    }

    public void SetupShop()
    {
        progressItemsUI = new ProgressItemUI[progressItemList.Length];
        progressItems = new ProgressHandler.ProgressItem[progressItemList.Length];

        for (int i = 0; i < progressItemsUI.Length; i++)
        {
            ProgressHandler.ProgressItem progressItem = GameHandler.instance.progressHandler.GetProgressItem(progressItemList[i]);
            progressItems[i] = progressItem;

            ProgressItemUI uiObj = GameObject.Instantiate(progressItemUI, transform, false).GetComponent<ProgressItemUI>();

            // Status follows the saved count: with a count of 2 and four items, the rows read
            // BOUGHT, BOUGHT, AVAILABLE, LOCKED.
            ProgressItemUI.STATUS obtStat = ProgressItemUI.STATUS.LOCKED;
            if (i < currentBuyProgress)
            {
                obtStat = ProgressItemUI.STATUS.BOUGHT;
            }
            else if (i == currentBuyProgress)
            {
                obtStat = ProgressItemUI.STATUS.AVAILABLE;
            }

            progressItem.bought = (i < currentBuyProgress);
            uiObj.UpdateInfos(progressItem.name, progressItem.desc, progressItem.icon, progressItem.price, obtStat);
            progressItemsUI[i] = uiObj;
        }

        UpdateBuyInfos();

        GameHandler.instance.progressHandler.ApplyProgress();
    }

    /// <summary>
    /// Picks one of three messages: all bought, cannot afford in red with coins over price (for
    /// example 40/100), or the hold prompt in white.
    /// </summary>
    private void UpdateBuyInfos()
    {
        if (currentBuyProgress >= progressItems.Length)
        {
            txtBuyInfo.text = "ALL UPGRADES BOUGHT";
            return;
        }

        if (GameHandler.instance.playerLiving.GlobalAncientCoins < progressItems[currentBuyProgress].price)
        {
            txtBuyInfo.text = "CAN'T AFFORD\n" + progressItems[currentBuyProgress].name + " NEED " + GameHandler.instance.playerLiving.GlobalAncientCoins + "/" + progressItems[currentBuyProgress].price + " ANCIENT COINS";
            txtBuyInfo.color = Color.red;
            return;
        }

        txtBuyInfo.color = Color.white;
        txtBuyInfo.text = "HOLD TRIGGER TO BUY:\n" + progressItems[currentBuyProgress].name + " FOR " + progressItems[currentBuyProgress].price;
    }


    /// <summary>
    /// Expects currentBuyProgress below progressItems.Length, which Update checks first. Coins are
    /// deducted and the count advanced before the rows and text are refreshed, so both show the new
    /// state.
    /// </summary>
    public void BuyProgress()
    {
        progressItems[currentBuyProgress].bought = true;

        GameHandler.instance.playerLiving.GlobalAncientCoins -= progressItems[currentBuyProgress].price;

        currentBuyProgress++;

        AudioManager.instance.PlayOneShotAt(transform.position, 1f, 1f, 1f, boughtUpgrade, 1, 12, false);

        for (int i = 0; i < progressItems.Length; i++)
        {
            ProgressHandler.ProgressItem prItem = progressItems[i];

            // Here status comes from the bought flags: item 0 defaults to available, bought
            // overrides that, and an unbought item after a bought one is available. After the
            // first of three purchases the rows read BOUGHT, AVAILABLE, LOCKED.
            ProgressItemUI.STATUS obtStat = ProgressItemUI.STATUS.LOCKED;
            if (i == 0)
            {
                obtStat = ProgressItemUI.STATUS.AVAILABLE;
            }

            if (prItem.bought)
            {
                obtStat = ProgressItemUI.STATUS.BOUGHT;
            }
            else if (i > 0 && progressItems[i - 1].bought)
            {
                obtStat = ProgressItemUI.STATUS.AVAILABLE;
            }


            progressItemsUI[i].UpdateInfos(prItem.name, prItem.desc, prItem.icon, prItem.price, obtStat);
        }

        UpdateBuyInfos();

        GameHandler.instance.progressHandler.ApplyProgress();

    }
}
