/*
 * Central singleton for a VR dungeon game. It wires the player rig, hands, inventory and world
 * generators, and holds the shared per-run state: applied upgrades, registered enemies and living
 * things, and objects to clear between floors. Floor changes flow from GenerateNewDungeon into
 * GenerationRoutine, which parks the rig, rebuilds the world, teleports the player to the spawn
 * entrance and fades the fog open. Other methods are shared services: projectiles, bullet time,
 * haptic pulses, hit splashes and item highlight info. OnStartup must find the headset and rig
 * before TeleportTo or generation can use them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using VRTK;

public class GameHandler : MonoBehaviour
{
    public static bool IN_MODDER = false;
    /// <summary>
    /// Set by the first Awake; later copies destroy their own GameObject, so every static caller
    /// reaches the same handler.
    /// </summary>
    public static GameHandler instance;
    /// <summary>
    /// Time scale restored when bullet time ends, instead of a fixed 1.
    /// </summary>
    public static float globalDebugTimescale = 1;
    /// <summary>
    /// Final fog distances that GenerationRoutine fades toward and then sets exactly.
    /// </summary>
    public static float fogStart = 9, fogEnd = 18;
    #region Inspector
    [Header("General")]
    public Transform roomActivator;
    [Header("Configuration")]
    public GameObject hitSplash;
    public GameObject exclamationMark;
    public ItemHightlightInfo itemHighlightInfo;
    public WorldGeneratorEvolved[] worldGeneratorList;
    [Header("World")]
    public WorldGeneratorEvolved worldGenOvergrown;
    public WorldGeneratorEvolved worldGenVacant;
    public WorldGeneratorEvolved worldGenInfernal;
    public ImpactHandler impactHandler;
    public GameObject enemySpawnParticles;
    public GameObject homeBaseObject;
    public DropTables dropTables;
    public GameObject coinPrefab;
    public GameObject livingFireEffect, livingPoisonEffect;
    public DungeonMap dungeonMap;
    [Header("Post Processing")]
    public PostProcessingProfile postProcOvergrown;
    public PostProcessingProfile postProcVacant;
    public PostProcessingProfile postProcInfernal;

    /// <summary>
    /// Rebuilt empty in OnEnable; Update calls UpdateHitReactionSpeed on each entry every frame.
    /// </summary>
    public List<GrassCut> grassCutUpdateList;
    [Header("Player")]
    public List<ITEM_UPGRADES> spawnedUpgradesOnFloor;
    /// <summary>
    /// Maps each upgrade to how many times ApplyUpgrade has run for it; GetUpgradeAmount reads it.
    /// </summary>
    public Dictionary<ITEM_UPGRADES, int> activeUpgrades;
    public Transform playerHeadset;
    public Transform cameraRig;
    [HideInInspector]
    public Rigidbody cameraRigRB;
    public PlayerLiving playerLiving;
    public GameObject leftHandObject, leftHandPhysicsObject;
    public Rigidbody leftHandInventoryToucher;
    public GameObject rightHandObject, rightHandPhyicsObject;
    public Rigidbody rightHandInventoryToucher;
    public OnScreenInfos onScreenInfos;
    public Inventory inventory;
    public ProgressHandler progressHandler;
    public UnlockHandler unlockHandler;
    public Minimap minimap;
    public PlayerStatsUI playerStatsUI;
    public AudioClip slowmoSound;
    [Header("VRTK Specific")]
    // Player
    public VRTK_BodyPhysics bodyPhysics;
    public VRTK_ControllerEvents leftControllerEvents;
    public VRTK_ControllerEvents rightControllerEvents;
    public VRTK_TouchpadControl leftTouchpadControl, rightTouchpadControl;
    public VRTK_SlideObjectControlAction[] leftSlideObjectControlActions, rightSlideObjectControlActions;
    [Header("Misc")]
    public GameObject spectatorCam;
    public Color itemHighlightColor;
    public CURRENT_FLOOR currentFloor;
    [Header("Startup")]
    public Transform positionToTeleportOnStartup;
    #endregion
    [Header("Runtime Variables")]
    public BaseInteract itemInLeftController;
    public BaseInteract itemInRightController;
    public WorldGeneratorEvolved currentWorldGenerator;
    /// <summary>
    /// Filled through RegisterEnemy/UnregisterEnemy; List semantics allow duplicates, and Remove
    /// drops only the first match.
    /// </summary>
    public List<EnemyBase> globalEnemyList;
    public List<LivingBase> globalLivingList;

    /// <summary>
    /// Objects destroyed on the next GenerateNewDungeon unless they are currently in the inventory.
    /// </summary>
    public List<GameObject> killAfterFloorComplete;

    #region Startup
    void Awake()
    {
        // The first instance to wake claims the static slot. Any later one removes its whole
        // GameObject, including other components on it.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    private void OnEnable()
    {
        // Player stats are reset before ApplyProgress, so saved progress is layered onto fresh
        // stats rather than onto stats from the last run.
        if (playerLiving)
        {
            playerLiving.ResetPlayerStats();
        }
        progressHandler.ApplyProgress();
        // Every enable starts all registries and upgrade counts empty, which drops anything
        // registered before a disable.
        globalEnemyList = new List<EnemyBase>();
        globalLivingList = new List<LivingBase>();
        grassCutUpdateList = new List<GrassCut>();
        killAfterFloorComplete = new List<GameObject>();
        activeUpgrades = new Dictionary<ITEM_UPGRADES, int>();
        spawnedUpgradesOnFloor = new List<ITEM_UPGRADES>();
    }

    void OnDisable()
    {

    }
    // Use this for initialization
    void Start()
    {
        // Rig lookup runs in a coroutine so that it can wait one frame before searching for tagged
        // objects.
        StartCoroutine(OnStartup());
    }

    #endregion

    #region Controller

    public void OnControllerSet(string _s)
    {

    }

    #endregion



    #region Player
    /// <summary>
    /// Returns the stack count for an upgrade, or 0 if it was never applied, without throwing on a
    /// missing key.
    /// </summary>
    public int GetUpgradeAmount(ITEM_UPGRADES upgrade)
    {
        if (activeUpgrades.ContainsKey(upgrade))
        {
            return activeUpgrades[upgrade];
        }
        else
        {
            return 0;
        }
    }



    // zugewiesene vrtk SlideControlActions anpassen an neue Spielergeschwindigkeit
    public void ChangeSlideControlActionsTo(float val)
    {
        // Null slots in either array are skipped, so partly filled inspector arrays are allowed.
        foreach (VRTK_SlideObjectControlAction _controlAction in leftSlideObjectControlActions)
        {
            if (_controlAction != null)
            {
                _controlAction.maximumSpeed = val;
            }
        }
        foreach (VRTK_SlideObjectControlAction _controlAction in rightSlideObjectControlActions)
        {
            if (_controlAction != null)
            {
                _controlAction.maximumSpeed = val;
            }
        }
    }

    // Sp ieler an gegebene Position teleportieren, wenn precision = true, dann ist die Position genau dort wo der Spieler ist (kann zu Problemen führen, wenn der Spieler gegen Wand teleportiert wird und die Wand keinen collider in diesem Bereich hat, dann kann er durch die Wand durch)
    public void TeleportTo(Vector3 position, bool precision = false)
    {
        // First puts the rig origin on the target; the headset can be offset from that origin
        // inside the play area.
        cameraRig.transform.position = position;
        if (precision)
        {
            // Offset between the rig origin and the headset, measured after the first move, with
            // height removed so only horizontal position is corrected. Example: target (10,0,10)
            // with headset at (10.5,1.7,9.8) gives movement (-0.5,0,0.2), so the rig ends at
            // (9.5,0,10.2) and the headset sits over the target.
            Vector3 _movement = cameraRig.transform.position - playerHeadset.transform.position;
            _movement.y = 0;
            cameraRig.transform.position += _movement;
            print(_movement);
        }

        // Held items are snapped back to the hands so they are not left behind at the old
        // position.
        if (itemInLeftController != null)
        {
            itemInLeftController.transform.position = leftHandObject.transform.position;
        }

        if (itemInRightController != null)
        {
            itemInRightController.transform.position = rightHandObject.transform.position;
        }
    }
    #endregion
    public void FireMultiProjectile(int amount, float degreesDiff, Transform source, Vector3 forward, GameObject projectilePrefab, Vector3 pos, Collider[] collsToIgnore, float speed, AudioClip shootingSound = null)
    {
        // Centres the fan on forward. Example: amount 3 and degreesDiff 10 give a start of -10, so
        // shots go at -10, 0 and +10 degrees around the world up axis.
        float startAngle = -((amount - 1) * degreesDiff * 0.5f);

        GameObject[] spawnedProjectiles = new GameObject[amount];
        for (int i = 0; i < amount; i++)
        {
            Vector3 newForward = Quaternion.AngleAxis(startAngle + (degreesDiff * i), Vector3.up) * forward;
            spawnedProjectiles[i] = FireProjectile(source, newForward, projectilePrefab, pos, collsToIgnore, speed, shootingSound);
        }

        // Every pair of spawned projectiles ignores each other's collider, so a spread does not
        // collide with itself at spawn. This is quadratic in amount and expects each prefab to
        // have a Collider.
        foreach (GameObject _proj in spawnedProjectiles)
        {
            Collider _c = _proj.GetComponent<Collider>();
            foreach (GameObject otherProj in spawnedProjectiles)
            {
                if (_proj != otherProj)
                {
                    Physics.IgnoreCollision(_c, otherProj.GetComponent<Collider>());
                }
            }
        }
    }

    #region Misc Methods
    public void ActivateBulletTime(float _time)
    {
        // Slow motion sets timeScale to 0.5, so further calls return here while it is active and
        // do not stack or restart the timer.
        if (Time.timeScale != 1)
        {
            return;
        }
        AudioManager.instance.PlayOneShotAt(playerHeadset.position, 1, .9f, 1.1f, slowmoSound, 10, 10, false);
        StartCoroutine(BulletTimeRoutine(_time));
    }

    /// <summary>
    /// Applies one pickup. Sword upgrades and the throwing knife get the upgrade first, then the
    /// switch changes player stats or world generation settings, and finally the stack count in
    /// activeUpgrades is raised. Generation settings changed here only affect floors generated
    /// afterwards.
    /// </summary>
    public void ApplyUpgrade(ITEM_UPGRADES upgrade)
    {
        // upgrade all swords
        foreach (GameObject _item in inventory.weaponEquipment)
        {
            if (_item != null)
            {
                // Only inventory weapons carrying a SwordBase component receive the upgrade; other
                // equipment is ignored.
                if (_item.GetComponent<SwordBase>() != null)
                {
                    _item.GetComponent<SwordBase>().OnUpgradeApply(upgrade);
                }
            }
        }
        playerLiving.throwingKnife.ApplyUpgrade(upgrade);

        PlayerLiving _pl = playerLiving;

        switch (upgrade)
        {
            case ITEM_UPGRADES.BLOODY_BLADE:
                _pl.SwordCritChance += 0.03f;
                break;
            case ITEM_UPGRADES.GOLDEN_BLADE:
                _pl.SwordDamage += 2;
                break;
            case ITEM_UPGRADES.REINFORCED_BLADE:
                _pl.SwordDamage++;
                break;
            case ITEM_UPGRADES.LEAD_BLADE:
                _pl.knockbackStrength *= 1.5f;
                break;
            case ITEM_UPGRADES.BLESSING_OF_LINEARITY:
                // These blessings write into every generator in worldGeneratorList, so the change
                // persists across floors and biomes.
                foreach (WorldGeneratorEvolved worldGen in instance.worldGeneratorList)
                {
                    worldGen.generationDetails.delauneyReaddPerc = 0;
                }
                break;
            case ITEM_UPGRADES.BLESSING_OF_CHAOS:
                foreach (WorldGeneratorEvolved worldGen in instance.worldGeneratorList)
                {
                    worldGen.generationDetails.delauneyReaddPerc = 0.5f;
                    worldGen.generationDetails.maxReaddEdgeLengthFactor = 1f;
                }
                break;
            case ITEM_UPGRADES.BLESSING_OF_THE_POTMASTER:
                foreach (WorldGeneratorEvolved worldGen in instance.worldGeneratorList)
                {
                    // Only decoration entries whose identifier is exactly "pots" are doubled; the
                    // factor compounds, so two pickups give four times the amount.
                    foreach (WallDecorator _decorator in worldGen.GetComponents<WallDecorator>())
                    {
                        foreach (var item in _decorator.decorationInfos)
                        {
                            if (item.identifier == "pots")
                            {
                                item.amountPerWall *= 2f;
                            }
                        }
                    }
                }
                break;
            case ITEM_UPGRADES.TINY_BLESSING:
                foreach (WorldGeneratorEvolved worldGen in worldGeneratorList)
                {
                    // Shrinks the width and height of each generator's world by 2 per pickup;
                    // GIANTS_BLESSING grows them by the same amount.
                    worldGen.generationDetails.worldSize.x -= 2;
                    worldGen.generationDetails.worldSize.y -= 2;
                }
                break;
            case ITEM_UPGRADES.GIANTS_BLESSING:
                foreach (WorldGeneratorEvolved worldGen in worldGeneratorList)
                {
                    worldGen.generationDetails.worldSize.x += 2;
                    worldGen.generationDetails.worldSize.y += 2;
                }
                break;
            case ITEM_UPGRADES.BLOODY_MASK:
                _pl.SwordCritChance += 0.03f;
                _pl.KnifeCritChance += 0.03f;
                break;
            case ITEM_UPGRADES.BONE_MASK:
                _pl.BlockChance += 0.1f;
                break;
            case ITEM_UPGRADES.DIVINE_MASK:
                _pl.BlockChance += 0.3f;
                break;
            case ITEM_UPGRADES.GOLDEN_KEY:
                playerLiving.currentKeys += 5;
                break;
            case ITEM_UPGRADES.CAFFEINE_PILLS:
                playerLiving.MoveSpeed *= 1.1f;
                break;
            case ITEM_UPGRADES.STORE_VOUCHER:
                playerLiving.freeStoreItems += 1;
                break;
            case ITEM_UPGRADES.REROLL:
                // Rebuilds the current floor at once, using the same path as a floor change but
                // without the reset flag.
                GenerateNewDungeon();
                break;
            case ITEM_UPGRADES.CURSED_KEY:
                playerLiving.currentKeys += 10;
                break;
            case ITEM_UPGRADES.VISION:
                minimap.RevealMap();
                break;
            case ITEM_UPGRADES.POISONOUS_AURA:
                playerLiving.poisonousAuraCharge += 1;
                break;
            case ITEM_UPGRADES.BLAZING_AURA:
                playerLiving.blazingAuraCharge += 1;
                break;
            case ITEM_UPGRADES.AURA_OF_OBLITERATION:
                playerLiving.obliterationAuraCharge += 1;
                break;
            case ITEM_UPGRADES.DUNGEON_MAP:
                minimap.RevealMap();
                break;
            case ITEM_UPGRADES.GOLD_INGOT:
                playerLiving.currentCash += 100;
                break;
            case ITEM_UPGRADES.FAIR_EXCHANGE:
                // Swaps currencies at 5 cash per key with integer division. Example: cash 23 and
                // keys 7 become cash 35 and keys 4, and the remainder of 3 cash is lost.
                int _temp = playerLiving.currentCash;
                playerLiving.currentCash = playerLiving.currentKeys * 5;
                playerLiving.currentKeys = _temp / 5;
                break;
            case ITEM_UPGRADES.GOLDEN_HEART:
                playerLiving.maxHealth += 2;
                playerLiving.health += 2;
                break;
            case ITEM_UPGRADES.CORRUPTED_HEART:
                playerLiving.maxHealth -= 2;
                // Takes the larger of +1 and a rounded 20 percent increase, so damage always rises
                // by at least one. Example: 3 gives max(4, round(3.6)=4) = 4, and 10 gives max(11,
                // 12) = 12.
                playerLiving.SwordDamage = Mathf.Max(playerLiving.SwordDamage + 1, Mathf.RoundToInt(playerLiving.SwordDamage * 1.2f));
                playerLiving.KnifeDamage = Mathf.Max(playerLiving.KnifeDamage + 1, Mathf.RoundToInt(playerLiving.KnifeDamage * 1.2f));
                break;
            case ITEM_UPGRADES.DIVINE_HEART:
                playerLiving.Heal(100);
                playerLiving.SetFlying(true);
                break;
            case ITEM_UPGRADES.ETHEREAL_HEART:
                playerLiving.Heal(2, true);
                break;
            case ITEM_UPGRADES.STEEL_RING:
                playerLiving.SwordDamage++;
                playerLiving.KnifeDamage++;
                break;
            case ITEM_UPGRADES.BLOODY_RING:
                playerLiving.KnifeCritChance += 0.02f;
                playerLiving.SwordCritChance += 0.02f;
                break;
            default:
                break;
        }

        // Counts stacks after the effect has been applied, so GetUpgradeAmount already includes
        // this pickup when the method returns.
        if (!activeUpgrades.ContainsKey(upgrade))
        {
            activeUpgrades.Add(upgrade, 1);
        }
        else
        {
            activeUpgrades[upgrade] += 1;
        }
    }
    IEnumerator BulletTimeRoutine(float _time)
    {
        // WaitForSeconds counts scaled time, so waiting _time * 0.5 at half speed lasts about
        // _time real seconds. Example: _time 4 waits 2 scaled seconds, which is 4 real seconds.
        float targetTimeScale = 0.5f;
        Time.timeScale = targetTimeScale;
        yield return new WaitForSeconds(_time * targetTimeScale);
        Time.timeScale = globalDebugTimescale;
    }

    public GameObject FireProjectile(Transform source, Vector3 forward, GameObject projectilePrefab, Vector3 pos, Collider[] collsToIgnore, float speed, AudioClip shootingSound = null, float maxDist = -1)
    {
        // Spawns unrotated; direction comes only from the velocity set below, so the prefab needs
        // both a Rigidbody and a Collider.
        GameObject _proj = Instantiate(projectilePrefab, pos, Quaternion.identity);

        BulletBase _b = _proj.GetComponent<BulletBase>();

        // A maxDist of zero or below keeps the prefab's own travel distance.
        if (_b && maxDist > 0)
        {
            _b.distanceTillDestroy = maxDist;
        }

        if (collsToIgnore != null)
        {
            // Each collider in the list stops hitting the new projectile, typically the shooter's
            // own colliders.
            foreach (Collider c in collsToIgnore)
            {
                Physics.IgnoreCollision(c, _proj.GetComponent<Collider>());
            }
        }

        _proj.GetComponent<Rigidbody>().velocity = forward * speed;

        if (shootingSound != null)
        {
            AudioManager.instance.PlayOneShotAt(pos, 1, .85f, 1.15f, shootingSound, 2, 12, false);
        }
        return _proj;
    }


    #endregion

    #region Update
    // Update is called once per frame
    void Update()
    {
        // Keeps the room activator at the headset each frame, so anything keyed to its position
        // follows the player.
        if (roomActivator)
        {
            roomActivator.position = playerHeadset.position;
        }

        // Indexed loop, so entries added during an update are also processed this frame.
        for (int _i = 0; _i < grassCutUpdateList.Count; _i++)
        {
            grassCutUpdateList[_i].UpdateHitReactionSpeed();
        }
    }
    #endregion

    IEnumerator OnStartup()
    {
        // Waits one frame after Start before looking up the camera and rig objects.
        yield return null;

        playerHeadset = GameObject.FindGameObjectWithTag("MainCamera").transform;

        // Prefers an object tagged CameraRig and falls back to one named VRSimulatorCameraRig; if
        // neither exists, cameraRig keeps its inspector value.
        GameObject foundCameraRig = GameObject.FindGameObjectWithTag("CameraRig");
        if (foundCameraRig == null)
        {
            GameObject foundVRSimulatorCamRig = GameObject.Find("VRSimulatorCameraRig");
            if (foundVRSimulatorCamRig != null)
            {
                cameraRig = foundVRSimulatorCamRig.transform;
            }
        }
        else
        {
            cameraRig = foundCameraRig.transform;
        }


        if (cameraRig != null)
        {
            cameraRigRB = cameraRig.GetComponent<Rigidbody>();
        }

        // Startup teleport uses precision mode, so the headset rather than the rig origin lands on
        // the start point.
        if(positionToTeleportOnStartup != null)
        {
            TeleportTo(positionToTeleportOnStartup.position, true);
        }
    }
    #region Instantiate Prefab
    public void SpawnHit(int dmg, Vector3 pos, ATTACKTYPE attacktype, bool critical = false)
    {
        GameObject _hitSplash = Instantiate(hitSplash, pos, Quaternion.identity);
        // The damage number is shown as text through string concatenation.
        _hitSplash.GetComponent<HitSplash>().SetHitSplash("" + dmg, attacktype, critical);
    }

    #endregion

    #region Gamepad
    public void DoHapticPulse(VRTK_ControllerReference controllerReference)
    {
        if (controllerReference != null)
        {
            VRTK_ControllerHaptics.TriggerHapticPulse(controllerReference, 1f, .07f, 0.01f);
        }
    }

    public void DoHapticPulse(bool left, float strength, float duration, float pulseInterval = .01f)
    {
        if (left)
        {
            // Both bool overloads look up the controller from its VRTK_ControllerEvents object for
            // the chosen side.
            DoHapticPulse(VRTK_ControllerReference.GetControllerReference(leftControllerEvents.gameObject), strength, duration, pulseInterval);
        }
        else
        {
            DoHapticPulse(VRTK_ControllerReference.GetControllerReference(rightControllerEvents.gameObject), strength, duration, pulseInterval);
        }
    }

    /// <summary>
    /// Single pulse without duration, using only strength, with the same null guard as
    /// DoHapticPulse.
    /// </summary>
    public void DoHapticPulseTick(VRTK_ControllerReference controllerReference, float strength)
    {
        if (controllerReference != null)
        {
            VRTK_ControllerHaptics.TriggerHapticPulse(controllerReference, strength);
        }
    }

    /// <summary>
    /// Resolves the side's controller reference and passes it straight to VRTK_ControllerHaptics.
    /// </summary>
    public void DoHapticPulseTick(bool left, float strength)
    {
        if (left)
        {
            VRTK_ControllerHaptics.TriggerHapticPulse(VRTK_ControllerReference.GetControllerReference(leftControllerEvents.gameObject), strength);
        }
        else
        {
            VRTK_ControllerHaptics.TriggerHapticPulse(VRTK_ControllerReference.GetControllerReference(rightControllerEvents.gameObject), strength);
        }
    }

    /// <summary>
    /// Vibriert den Hap/Controller für den angegebenen Zeitpunkt
    /// </summary>
    /// <param name="controllerReference">Sendet die Vibration an den Controller</param>
    /// <param name="strength">Stärke der Vibration, Wertebereich 0-1</param>
    /// <param name="duration">Dauer der Vibration</param>
    /// <param name="pulseInterval">Vibrationsintervall</param>
    public void DoHapticPulse(VRTK_ControllerReference controllerReference, float strength, float duration, float pulseInterval = .01f)
    {
        if (controllerReference != null)
        {
            VRTK_ControllerHaptics.TriggerHapticPulse(controllerReference, strength, duration, pulseInterval);
        }
    }
    #endregion

    public void ApplyPlayerPotionEffect(ItemPotion.POTIONTYPE potiontype, float duration)
    {
        // The potion coroutine runs on this handler, so its timing depends on this object staying
        // active.
        StartCoroutine(playerLiving.ApplyPotion(potiontype, duration));
    }

    public void ShowItemHightlightInfo(bool show, GameObject interactingObject, ItemBase item = null)
    {
        // A null interacting object makes the call do nothing, including a request to hide.
        if (interactingObject == null)
            return;

        if (show == false)
        {
            itemHighlightInfo.Hide();
        }
        else
        {
            // The interacting object is set before Show and before the name update, so both use
            // the current object.
            itemHighlightInfo.interactingObject = interactingObject;
            itemHighlightInfo.Show();
            itemHighlightInfo.UpdateItemName(item);
        }

    }

    /// <summary>
    /// Heals by a large flat amount, shows the home base, teleports to the startup point, hides the
    /// minimap and clears the current generator's world.
    /// </summary>
    public void ReturnBackToHomeBase()
    {
        playerLiving.Heal(1000);
        homeBaseObject.SetActive(true);
        TeleportTo(positionToTeleportOnStartup.position, true);

        if (minimap)
        {
            minimap.gameObject.SetActive(false);
        }

        currentWorldGenerator.ResetValues();
    }

    [ContextMenu("GENERATE NEW")]
    public void GenerateNewDungeon(bool reset = false)
    {
        if (killAfterFloorComplete != null)
        {
            foreach (GameObject _killObj in killAfterFloorComplete)
            {
                if (_killObj != null)
                {
                    BaseInteract _interact = _killObj.GetComponent<BaseInteract>();
                    // Items currently held in the inventory survive the floor change, but Clear
                    // still removes them from the list.
                    if (_interact != null && _interact.isInInventory)
                    {
                        continue;
                    }
                    else
                    {
                        Destroy(_killObj);
                    }
                }
            }
            killAfterFloorComplete.Clear();
        }

        spawnedUpgradesOnFloor.Clear();

        // A second cleanup path: every object tagged RemoveOnLevelComplete is destroyed, whether
        // or not it was registered in the list.
        foreach (GameObject _remove in GameObject.FindGameObjectsWithTag("RemoveOnLevelComplete"))
        {
            Destroy(_remove.gameObject);
        }
        StartCoroutine(GenerationRoutine(reset));
    }

    /// <summary>
    /// The right hand is checked first, so a sword in the right hand wins when both hands hold one.
    /// </summary>
    public SwordBase GetPlayerSwordInHand()
    {
        if (itemInRightController is SwordBase)
        {
            return (SwordBase)itemInRightController;
        }
        else if (itemInLeftController is SwordBase)
        {
            return (SwordBase)itemInLeftController;
        }
        return null;
    }

    /// <summary>
    /// Same right-hand-first order as GetPlayerSwordInHand.
    /// </summary>
    public BowBase GetPlayerBowInHand()
    {
        if (itemInRightController is BowBase)
        {
            return (BowBase)itemInRightController;
        }
        else if (itemInLeftController is BowBase)
        {
            return (BowBase)itemInLeftController;
        }
        return null;
    }

    IEnumerator GenerationRoutine(bool reset)
    {
        // "reset" player to be in middle of world, to kill enemies that are in the wrong position after regenerating the map

        cameraRig.transform.position = new Vector3(1000, 1000, 1000);
        // The home base is hidden so that it is gone before the new world is generated.
        homeBaseObject.SetActive(false);

        // Two physics steps pass so the moved rig and removed objects are settled before the
        // generators clear their pieces.
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        // destroy world pieces
        worldGenOvergrown.ResetValues();
        worldGenVacant.ResetValues();
        worldGenInfernal.ResetValues();

        // Gives Destroy calls from ResetValues time to finish before the new world is built.
        yield return new WaitForSeconds(0.5f);

        // World type 2 is used only for the three floors named with _II; every other floor uses
        // type 1.
        int _worldType = 1;
        if (currentFloor == CURRENT_FLOOR.INFERNAL_DUNGEON_II || currentFloor == CURRENT_FLOOR.OVERGROWN_DUNGEON_II || currentFloor == CURRENT_FLOOR.WITHERED_DUNGEON_II)
        {
            _worldType = 2;
        }
        currentWorldGenerator.GenerateWorld(0, _worldType);

        // Stats are reset after generation, so a reset run still starts from fresh stats with
        // progress reapplied.
        if (reset)
        {
            playerLiving.ResetPlayerStats();
            progressHandler.ApplyProgress();
        }

        // Waits two physics steps so the new level exists before the spawn entrance is searched
        // for by name.
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        GameObject _spawnEntrance = GameObject.Find("spawn_entrance_dungeon");
        if(_spawnEntrance == null)
        {
            Debug.LogError("Could not find SpawnEntranceDungeon object! It is needed to Teleport the player to the correct location!");
        }
        TeleportTo(_spawnEntrance.transform.position, precision: true);
        // Clears velocity built up while parked, then turns the rig 180 degrees around the
        // headset, so the player faces the other way without moving.
        cameraRig.GetComponent<Rigidbody>().velocity = Vector3.zero;
        cameraRig.transform.RotateAround(playerHeadset.transform.position, Vector3.up, 180);

        // Picks the post-processing profile from the floor's numeric value: up to 15 overgrown, up
        // to 35 vacant, up to 55 infernal; higher values keep the previous profile.
        if ((int)currentFloor <= 15)
        {
            Camera.main.GetComponent<PostProcessingBehaviour>().profile = postProcOvergrown;
            spectatorCam.GetComponent<PostProcessingBehaviour>().profile = postProcOvergrown;
            playerLiving.playerHitEffect.postProcessing = postProcOvergrown;
        }
        else if ((int)currentFloor <= 35)
        {
            Camera.main.GetComponent<PostProcessingBehaviour>().profile = postProcVacant;
            spectatorCam.GetComponent<PostProcessingBehaviour>().profile = postProcVacant;
            playerLiving.playerHitEffect.postProcessing = postProcVacant;
        }
        else if ((int)currentFloor <= 55)
        {
            Camera.main.GetComponent<PostProcessingBehaviour>().profile = postProcInfernal;
            spectatorCam.GetComponent<PostProcessingBehaviour>().profile = postProcInfernal;
            playerLiving.playerHitEffect.postProcessing = postProcInfernal;
        }

        // Difficulty is the floor base times the player's multiplier. Example: a multiplier of 1.5
        // on WITHERED_DUNGEON_I gives 1.35. Floors with empty cases keep the generator's current
        // value.
        switch (currentFloor)
        {
            case CURRENT_FLOOR.OVERGROWN_DUNGEON_I:
                currentWorldGenerator.globalDifficulty = 0.8f * playerLiving.globalDifficultyMultiplier;
                break;
            case CURRENT_FLOOR.OVERGROWN_DUNGEON_II:
                currentWorldGenerator.globalDifficulty = 1f * playerLiving.globalDifficultyMultiplier;
                break;
            case CURRENT_FLOOR.SLIME_LAIR:
                currentWorldGenerator.globalDifficulty = 1.2f * playerLiving.globalDifficultyMultiplier;
                break;
            case CURRENT_FLOOR.WITHERED_DUNGEON_I:
                currentWorldGenerator.globalDifficulty = 0.9f * playerLiving.globalDifficultyMultiplier;
                break;
            case CURRENT_FLOOR.WITHERED_DUNGEON_II:
                currentWorldGenerator.globalDifficulty = 1f * playerLiving.globalDifficultyMultiplier;
                break;
            case CURRENT_FLOOR.NECROMANCERS_TOMB:
                break;
            case CURRENT_FLOOR.INFERNAL_DUNGEON_I:
                break;
            case CURRENT_FLOOR.INFERNAL_DUNGEON_II:
                break;
            case CURRENT_FLOOR.MAGMA_CHAMBERS:
                break;
            case CURRENT_FLOOR.THE_CORRUPTION:
                break;
            default:
                break;
        }

        if (itemInLeftController != null)
        {
            itemInLeftController.transform.position = leftHandObject.transform.position;
        }

        if (itemInRightController != null)
        {
            itemInRightController.transform.position = rightHandObject.transform.position;
        }

        // The minimap is built only after the world exists and the player has been placed.
        if (minimap)
        {
            minimap.CreateMinimap();
        }

        yield return new WaitForSeconds(0.05f);

        // slowly open fog
        float _fogStart = 0.01f, _fogEnd = 1f;
        while (_fogEnd < GameHandler.fogEnd)
        {
            _fogEnd += Time.deltaTime * 15f;
            if(_fogStart < GameHandler.fogStart)
            {
                _fogStart += Time.deltaTime * 15f;
            }

            RenderSettings.fogStartDistance = _fogStart;
            RenderSettings.fogEndDistance = _fogEnd;
            yield return null;
        }

        // Sets the exact configured values, since the per-frame steps can overshoot them.
        RenderSettings.fogStartDistance = GameHandler.fogStart;
        RenderSettings.fogEndDistance = GameHandler.fogEnd;
    }

    public void RegisterEnemy(EnemyBase _e)
    {
        // Enemies add and remove themselves here; an enemy that is destroyed without unregistering
        // stays in the list.
        globalEnemyList.Add(_e);
    }

    public void UnregisterEnemy(EnemyBase _e)
    {
        globalEnemyList.Remove(_e);
    }

    /// <summary>
    /// Same pattern as the enemy registry, for every LivingBase.
    /// </summary>
    public void RegisterLiving(LivingBase _l)
    {
        globalLivingList.Add(_l);
    }

    public void UnregisterLiving(LivingBase _l)
    {
        globalLivingList.Remove(_l);
    }
}
