/*
 * Runs the map sequence shown between dungeon floors in VR. DoDungeonmapRoutine starts a coroutine
 * that picks the next floor and world generator and closes the fog. It then teleports the player
 * to this map, fades in the area images and moves a marker to the floor's area. After a controller
 * trigger press it closes the fog again and has GameHandler generate the floor. Each DungeonArea
 * keeps an all-time encountered flag in PlayerPrefs and a per-run flag in memory, and
 * SetupDungeonMap turns the two into each image's sprite and tint. The player is made invincible
 * while the sequence runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DungeonMap : MonoBehaviour
{
    /// <summary>
    /// Static, so it can be read without a reference; it is set when DungeonmapRoutine starts and
    /// cleared as its last step but one.
    /// </summary>
    public static bool playerInDungeonMap;

    [Header("Area Settings")]
    public DungeonArea[] dungeonAreas;

    [Header("Other Settings")]
    public Sprite spriteNotEncountered;
    /// <summary>
    /// Tint for areas that were encountered in some earlier run but not in this one.
    /// </summary>
    public Color colorNotEncounteredThisRun;
    public RectTransform playerIndungeon;
    public AudioClip generateSound;

    public GameObject pressTriggerToContinue;
    /// <summary>
    /// Set by either controller's trigger handler; it is reset at the start of each routine so that
    /// an earlier press cannot skip the wait.
    /// </summary>
    private bool _pressedTriggerToContinue = false;

    /// <summary>
    /// Caches each area's inspector sprite once, so that it can be restored after being swapped for
    /// spriteNotEncountered on an earlier visit.
    /// </summary>
    public void SetupDungeonMap()
    {
        foreach(DungeonArea da in dungeonAreas)
        {
            if (da.originalSprite == null)
                da.originalSprite = da.imageOnMap.sprite;

            if(!da.Encountered)
                da.imageOnMap.sprite = spriteNotEncountered;
            else
                da.imageOnMap.sprite = da.originalSprite;

            // Encountered this run gives white, encountered only before gives
            // colorNotEncounteredThisRun, and never encountered gives white over the
            // spriteNotEncountered image.
            da.imageOnMap.color = da.encounteredThisRun ? Color.white : da.Encountered ? colorNotEncounteredThisRun : Color.white;
        }
            
    }

    /// <summary>
    /// Each frame covers 3·deltaTime of the remaining distance, about 5% per frame at 60 fps, so
    /// the marker slows as it nears the target and the loop stops within 0.15 units of it.
    /// </summary>
    IEnumerator MovePlayerToDungeon(CURRENT_FLOOR dungeon)
    {
        RectTransform _goalPos = GetDungeon(dungeon).imageOnMap.rectTransform;
        while(Vector2.Distance(playerIndungeon.anchoredPosition, _goalPos.anchoredPosition) > 0.15f)
        {
            playerIndungeon.anchoredPosition = Vector2.Lerp(playerIndungeon.anchoredPosition, _goalPos.anchoredPosition, 3f * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// The Encountered setter writes to PlayerPrefs at once, so the all-time flag persists beyond
    /// this run.
    /// </summary>
    public void EncounterDungeon(CURRENT_FLOOR dungeon)
    {
        DungeonArea dunArea = GetDungeon(dungeon);

        dunArea.encounteredThisRun = true;

        dunArea.Encountered = true;
    }

    /// <summary>
    /// Linear search that returns the first area with a matching identifier, or null if there is
    /// none.
    /// </summary>
    DungeonArea GetDungeon(CURRENT_FLOOR dungeon)
    {
        foreach (DungeonArea da in dungeonAreas)
            if (da.identifier == dungeon) return da;

        return null;
    }

    public void DoDungeonmapRoutine(bool inHomeBase)
    {
        StartCoroutine(DungeonmapRoutine(inHomeBase));
    }

    IEnumerator DungeonmapRoutine(bool inHomeBase)
    {
        playerInDungeonMap = true;
        // The previous invincibility is saved so it can be restored at the end instead of being
        // forced back to false.
        bool _playerInvincibilityBefore = GameHandler.instance.playerLiving.invincible;
        GameHandler.instance.playerLiving.invincible = true;
        // Passes 0 for the duration of the map; the player's MoveSpeed is passed back after the
        // trigger press.
        GameHandler.instance.ChangeSlideControlActionsTo(0f);
        _pressedTriggerToContinue = false;
        pressTriggerToContinue.SetActive(false);

        // From the home base the current floor is kept. Otherwise NextTier advances it and may
        // raise the NEW GAME+ level.
        if(!inHomeBase)
            GameHandler.instance.currentFloor = NextTier(GameHandler.instance.currentFloor);
            


        AudioManager.instance.PlayOneShotAt(transform.position, 1f, 1f, 1f, generateSound, 10, 1000, true);
        // Computed after NextTier. Wrapping from WITHERED_DUNGEON_II back to OVERGROWN_DUNGEON_I
        // raises the level to at least 1 first, so _reset is false there.
        bool _reset = GameHandler.instance.currentFloor == CURRENT_FLOOR.OVERGROWN_DUNGEON_I && GameHandler.instance.playerLiving.newGamePlusLevel == 0;

        // Compares enum values, so it depends on their order: floors up to SLIME_LAIR use the
        // overgrown generator, up to NECROMANCERS_TOMB the vacant one, and later floors the
        // infernal one.
        if(GameHandler.instance.currentFloor <= CURRENT_FLOOR.SLIME_LAIR)
            GameHandler.instance.currentWorldGenerator = GameHandler.instance.worldGenOvergrown;
        else if (GameHandler.instance.currentFloor <= CURRENT_FLOOR.NECROMANCERS_TOMB)
            GameHandler.instance.currentWorldGenerator = GameHandler.instance.worldGenVacant;
        else GameHandler.instance.currentWorldGenerator = GameHandler.instance.worldGenInfernal;

        float _fogStart = GameHandler.fogStart;
        float _fogEnd = GameHandler.fogEnd;
        // Pulls the fog in at 25 units per second until the end distance is at most 1; from an end
        // of 30 this takes about 1.16 s. Both distances are clamped to at least 0.01.
        while(_fogEnd > 1f)
        {
            _fogEnd -= Time.deltaTime * 25f;
            _fogStart -= Time.deltaTime * 25f;
            RenderSettings.fogStartDistance = Mathf.Max(0.01f, _fogStart);
            RenderSettings.fogEndDistance = Mathf.Max(0.01f, _fogEnd);
            yield return null;
        }

        // Faces the map opposite to the player's forward, then keeps only the yaw so the map stays
        // upright.
        transform.forward = -GameHandler.instance.playerLiving.transform.forward;
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
        GameHandler.instance.TeleportTo(GameHandler.instance.dungeonMap.transform.position, true);
        SetupDungeonMap();

        // Colours are saved after SetupDungeonMap, so the tints it chose are the targets of the
        // fade from black.
        Image[] _imgs = GetComponentsInChildren<Image>();
        Color[] _startColors = new Color[_imgs.Length];
        for(int i =0; i< _imgs.Length; i++)
        {
            _startColors[i] = _imgs[i].color;
            _imgs[i].color = Color.black;
        }

        // The fog start restarts at 0.01 and the end continues from about 1, widening at 5 per
        // second to 6, which takes roughly a second. The final loop snaps the images to their
        // exact colours, since Lerp only approaches them.
        _fogStart = 0.01f;
        while(_fogEnd < 6f)
        {
            _fogStart += Time.deltaTime * 5f;
            _fogEnd += Time.deltaTime * 5f;

            for (int i = 0; i < _imgs.Length; i++)
                _imgs[i].color = Color.Lerp(_imgs[i].color, _startColors[i], Time.deltaTime * 5f);

            RenderSettings.fogStartDistance = Mathf.Max(0.01f, _fogStart);
            RenderSettings.fogEndDistance = Mathf.Max(0.01f, _fogEnd);
            yield return null;
        }

        for (int i = 0; i < _imgs.Length; i++)
            _imgs[i].color = _startColors[i];

        yield return new WaitForSeconds(0.5f);
        // Trigger handlers are attached only after the reveal and a 0.5 s pause, and they are
        // removed once a press is seen.
        GameHandler.instance.leftControllerEvents.TriggerPressed += TriggerPressed;
        GameHandler.instance.rightControllerEvents.TriggerPressed += TriggerPressed;

        StartCoroutine(MovePlayerToDungeon(GameHandler.instance.currentFloor));

        pressTriggerToContinue.SetActive(true);
        while (!_pressedTriggerToContinue)
            yield return null;

        // The area is flagged after the press, so the map shown on this visit used the flags from
        // before arrival.
        EncounterDungeon(GameHandler.instance.currentFloor);

        GameHandler.instance.leftControllerEvents.TriggerPressed -= TriggerPressed;
        GameHandler.instance.rightControllerEvents.TriggerPressed -= TriggerPressed;
        GameHandler.instance.ChangeSlideControlActionsTo(GameHandler.instance.playerLiving.MoveSpeed);

        // Closes the fog from 6 at 10 per second, about half a second, before the new floor is
        // generated.
        while (_fogEnd > 1f)
        {
            _fogEnd -= Time.deltaTime * 10f;
            _fogStart -= Time.deltaTime * 10f;
            RenderSettings.fogStartDistance = Mathf.Max(0.01f, _fogStart);
            RenderSettings.fogEndDistance = Mathf.Max(0.01f, _fogEnd);
            yield return null;
        }

        GameHandler.instance.GenerateNewDungeon(_reset);

        // Subtitle such as "NEW GAME+ 2" when the level is above 0, and empty otherwise.
        string _newGP = GameHandler.instance.playerLiving.newGamePlusLevel > 0 ? "NEW GAME+ " + GameHandler.instance.playerLiving.newGamePlusLevel : "";
        GameHandler.instance.onScreenInfos.ShowOnScreenInfo(GetTitle(GameHandler.instance.currentFloor), _newGP, 3f);

        yield return new WaitForSeconds(0.5f);
        playerInDungeonMap = false;
        GameHandler.instance.playerLiving.invincible = _playerInvincibilityBefore;
    }

    void TriggerPressed(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        _pressedTriggerToContinue = true;
    }

    /// <summary>
    /// Any floor not listed here gives an empty title.
    /// </summary>
    string GetTitle(CURRENT_FLOOR _floor)
    {
        switch(_floor)
        {
            case CURRENT_FLOOR.OVERGROWN_DUNGEON_I:
                return "OVERGROWN DUNGEON I";

            case CURRENT_FLOOR.OVERGROWN_DUNGEON_II:
                return "OVERGROWN DUNGEON II";

            case CURRENT_FLOOR.SLIME_LAIR:
                return "SLIME LAIR";

            case CURRENT_FLOOR.WITHERED_DUNGEON_I:
                return "WITHERED DUNGEON I";

            case CURRENT_FLOOR.WITHERED_DUNGEON_II:
                return "WITHERED DUNGEON II";

            case CURRENT_FLOOR.NECROMANCERS_TOMB:
                return "NECROMANCERS TOMB";

            case CURRENT_FLOOR.INFERNAL_DUNGEON_I:
                return "INFERNAL DUNGEON I";

            case CURRENT_FLOOR.INFERNAL_DUNGEON_II:
                return "INFERNAL DUNGEON II";

            case CURRENT_FLOOR.MAGMA_CHAMBERS:
                return "MAGMA CHAMBERS";
        }

        return "";
    }

    CURRENT_FLOOR NextTier(CURRENT_FLOOR floor)
    {
        switch(floor)
        {
            case CURRENT_FLOOR.OVERGROWN_DUNGEON_I:
                return CURRENT_FLOOR.OVERGROWN_DUNGEON_II;

            case CURRENT_FLOOR.OVERGROWN_DUNGEON_II:
                return CURRENT_FLOOR.WITHERED_DUNGEON_I;

            case CURRENT_FLOOR.WITHERED_DUNGEON_I:
                return CURRENT_FLOOR.WITHERED_DUNGEON_II;

            case CURRENT_FLOOR.WITHERED_DUNGEON_II:
                GameHandler.instance.playerLiving.newGamePlusLevel++;
                return CURRENT_FLOOR.OVERGROWN_DUNGEON_I;

        }


        return CURRENT_FLOOR.OVERGROWN_DUNGEON_I;
    }

    #region Classes
    [System.Serializable]
    public class DungeonArea
    {
        public string name;
        public CURRENT_FLOOR identifier;
        public bool encounteredThisRun;
        /// <summary>
        /// Read from PlayerPrefs on each access under "encountered_" plus name, so areas with the
        /// same name share one flag.
        /// </summary>
        public bool Encountered
        {
            get
            {
                if (PlayerPrefs.GetInt("encountered_" + name, 0) != 0)
                    return true;

                return false;
            }

            set
            {
                PlayerPrefs.SetInt("encountered_" + name, value ? 1 : 0);
            }

        }

        public Image imageOnMap;

        /// <summary>
        /// Filled by SetupDungeonMap on first use rather than in the inspector.
        /// </summary>
        [HideInInspector]
        public Sprite originalSprite;
    }

    #endregion

}
