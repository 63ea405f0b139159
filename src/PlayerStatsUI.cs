/*
 * Each frame copies the player's cash, keys and ancient coins into three text fields, using the
 * player taken from GameHandler at Start. The status effect and HP fields are not read here.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatsUI : MonoBehaviour
{
    [Header("Status Effect Config")]
    public UIStatusEffect statusPoison;
    public UIStatusEffect statusBurning;
    public UIStatusEffect statusLevitation;
    public UIStatusEffect statusRage;
    public UIStatusEffect statusImmuneToPoison;
    public UIStatusEffect statusImmuneToFire;
    public UIStatusEffect statusBlockIncreased;
    public UIStatusEffect statusFocus;

    [Header("Other Config")]
    public UI_HP playerHP;

    public Text textCash;
    public Text textKeys;
    public Text textAncientCoins;

    private PlayerLiving playerInfo;

    // Start is called before the first frame update
    void Start()
    {
        playerInfo = GameHandler.instance.playerLiving;
    }

    // Update is called once per frame
    void Update()
    {
        // The player is fetched only once, so one missing at Start is never picked up later and
        // these texts stay unchanged.
        if(playerInfo != null)
        {
            textCash.text = "" + playerInfo.currentCash;
            textKeys.text = "" + playerInfo.currentKeys;
            textAncientCoins.text = "" + playerInfo.GlobalAncientCoins;
        }
    }
}
