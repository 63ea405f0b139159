/*
 * Drives the VR player's body on top of LivingBase. Every frame the body follows the headset, and
 * the same frame runs the timed out-of-bounds check, the low-health heartbeat, footstep sounds and
 * the countdown of temporary effects. Controller trigger and touch events call the throwing-knife
 * coroutine, which pulls the knife to the hand and grabs it. Incoming damage is scaled by active
 * upgrades before it reaches the base class, and each hit can then spend one aura charge. Death
 * freezes time, resets the stats and reloads scene 0. Most state is read from and written to the
 * GameHandler singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using VRTK;
using System;

public class PlayerLiving : LivingBase
{
    /// <summary>
    /// Per-run counters that ResetPlayerStats sets back to zero; OnDungeonGenerated adds cash and
    /// keys to them when the matching ring is active.
    /// </summary>
    [Header("Player Specific")] public int currentCash;
    public int currentKeys;
    public int currentKills;
    public PlayerHitEffect playerHitEffect;
    public Velocity velocity;
    public CURRENT_FLOOR startFloor;
    [Header("Special Attack")] public GameObject specialAttackEffect;
    public int hitsForSpecial = 7;

    [Header("Player Stats")] public float knockbackStrength;
    public int freeStoreItems;

    public int SwordDamage;
    public int KnifeDamage;

    public float BlockChance;
    public int newGamePlusLevel;

    public float SwordCritChance;

    public float KnifeCritChance;
    public float shopPriceMultiplier = 1;
    public float mapRevealRadius = 2;
    /// <summary>
    /// Backing value for MoveSpeed; it starts at 3.75, the same value ResetPlayerStats restores.
    /// </summary>
    private float _moveSpeed = 3.75f;
    public bool preventKnifeFromSpawning;

    /// <summary>
    /// Kept in PlayerPrefs rather than in a field, so it survives ResetPlayerStats, scene reloads
    /// and restarts of the game.
    /// </summary>
    public int GlobalProgress
    {
        get => PlayerPrefs.GetInt("player_global_progress", 0);
        set => PlayerPrefs.SetInt("player_global_progress", value);
    }

    public int GlobalAncientCoins
    {
        get => PlayerPrefs.GetInt("player_ancient_coins", 0);
        set => PlayerPrefs.SetInt("player_ancient_coins", value);
    }

    /// <summary>
    /// Sword damage after upgrades and timed effects. The upgrade factors multiply together, and
    /// the sum of every active effect's damageDealMultiplierIncr is then added to 1. Example:
    /// SwordDamage 5 with CURSED_MASK and RING_OF_RAGE gives 5 × 1.5 × 1.4 = 10.5. A rage potion
    /// adds 1, so 10.5 × 2 = 21.
    /// </summary>
    public int RealSwordDamage
    {
        get
        {
            float dmg = SwordDamage;
            if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.CURSED_MASK))
                dmg *= 1.5f;
            if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.DIVINE_THROWING_KNIFE))
                dmg *= 0.5f;
            if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.RING_OF_RAGE))
                dmg *= 1.4f;
            if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.GLASS_BLADE))
                dmg *= 3;
            return Mathf.RoundToInt(dmg * (1 + activePlayerEffects.Sum(x => x.damageDealMultiplierIncr)));
        }
    }

    /// <summary>
    /// Same scheme as RealSwordDamage, with its own factors: CURSED_MASK gives 1.5 and
    /// DIVINE_THROWING_KNIFE doubles knife damage, while the sword gets 0.5 for that upgrade.
    /// Example: KnifeDamage 3 with both upgrades gives 3 × 1.5 × 2 = 9.
    /// </summary>
    public int RealKnifeDamage
    {
        get
        {
            float dmg = KnifeDamage;
            if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.CURSED_MASK))
                dmg *= 1.5f;
            if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.DIVINE_THROWING_KNIFE))
                dmg *= 2f;
            return Mathf.RoundToInt(dmg * (1 + activePlayerEffects.Sum(x => x.damageDealMultiplierIncr)));
        }
    }

    /// <summary>
    /// Additive rather than multiplicative: a base of 0.1 plus one liquid-metal effect (0.5) gives
    /// 0.6. IsHitValid reads this value.
    /// </summary>
    public float RealBlockChance
    {
        get
        {
            return BlockChance + activePlayerEffects.Sum(x => x.blockChance);
        }
    }

    /// <summary>
    /// Recreated as an empty list in OnEnable, so effects do not survive the component being
    /// disabled and enabled again.
    /// </summary>
    public List<ActiveEffect> activePlayerEffects;

    /// <summary>
    /// A timed modifier whose fields add into the Real* properties while it is in the list. Update
    /// subtracts frame time from timeActive and removes the effect once the value reaches zero or
    /// below.
    /// </summary>
    public class ActiveEffect
    {
        public float timeActive;
        public float damageDealMultiplierIncr;
        public float poisonEvasionChance;
        public float fireEvasionChance;
        public float blockChance;
    }

    /// <summary>
    /// Turning noclip on disables body collisions and gravity on the camera rig and sets the flying
    /// flag. Turning it off restores both and calls SetFlying(false), which turns gravity on again.
    /// </summary>
    public bool Noclip
    {
        get => _noclip;
        set
        {
            _noclip = value;
            GameHandler.instance.bodyPhysics.enableBodyCollisions = !value;
            GameHandler.instance.cameraRigRB.useGravity = !value;
            SetFlying(value);
        }
    }

    /// <summary>
    /// The same two touch handlers are attached to both controllers and tell the hands apart from
    /// the event args. Dungeon generators are subscribed here, so the ring rewards fire for every
    /// dungeon generated after Start. A null entry in the generator list is skipped.
    /// </summary>
    public override void Start()
    {
        base.Start();
        Time.timeScale = 1;
        if (GameHandler.instance.leftControllerEvents)
        {
            GameHandler.instance.leftControllerEvents.TriggerPressed += LeftControllerEvents_TriggerPressed;
            GameHandler.instance.leftControllerEvents.TriggerReleased += LeftControllerEvents_TriggerReleased;
            var con = GameHandler.instance.leftControllerEvents.GetComponent<VRTK_InteractTouch>();
            con.ControllerTouchInteractableObject += PlayerLiving_ControllerTouchInteractableObject;
            con.ControllerUntouchInteractableObject += PlayerLiving_ControllerUntouchInteractableObject;
        }
        if (GameHandler.instance.rightControllerEvents)
        {
            GameHandler.instance.rightControllerEvents.TriggerPressed += RightControllerEvents_TriggerPressed;
            GameHandler.instance.rightControllerEvents.TriggerReleased += RightControllerEvents_TriggerReleased;
            var con = GameHandler.instance.rightControllerEvents.GetComponent<VRTK_InteractTouch>();
            con.ControllerTouchInteractableObject += PlayerLiving_ControllerTouchInteractableObject;
            con.ControllerUntouchInteractableObject += PlayerLiving_ControllerUntouchInteractableObject;
        }
        if (throwingKnife != null)
        {
            throwingKnife.RefreshKnife(Quaternion.identity);
            throwingKnife.transform.position = transform.position;
        }
        GameHandler.instance.progressHandler.RefreshUpgrades();

        foreach (var generator in GameHandler.instance.worldGeneratorList)
        {
            if(generator != null)
                generator.DungeonGenerated += OnDungeonGenerated;
        }
    }

    /// <summary>
    /// Rewards scale with the upgrade amount. Example: an amount of 2 for each ring heals 4, adds
    /// 16 cash and adds 2 keys.
    /// </summary>
    void OnDungeonGenerated()
    {
        if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.RING_OF_LIFE))
            Heal(2 * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.RING_OF_LIFE));
        if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.RING_OF_GIFTS))
        {
            currentCash += 8 * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.RING_OF_GIFTS);
            currentKeys += 1 * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.RING_OF_GIFTS);
        }
    }

    /// <summary>
    /// Returns at once when there is no generator or world, while the dungeon map is open, or when
    /// the static DoBoundCheck is false. World tiles are 4 units apart, so the position is divided
    /// by 4 and rounded. Example: x = 9.9 gives 2.475, which rounds to cell 2. Mathf.RoundToInt
    /// rounds .5 to the even number, so 10 gives cell 2. Positions outside the array are not
    /// treated as out of bounds; only an "empty" tile costs 2 damage and a teleport.
    /// </summary>
    void CheckIfStillInBounds()
    {
        if (GameHandler.instance.currentWorldGenerator == null || DungeonMap.playerInDungeonMap || !DoBoundCheck)
        {
            return;
        }
        var world = GameHandler.instance.currentWorldGenerator.GetWorld();
        if (world == null) return;
        int x = Mathf.RoundToInt(transform.position.x / 4);
        int z = Mathf.RoundToInt(transform.position.z / 4);
        if (world.GetLength(0) > x && x >= 0 && world.GetLength(1) > z && z >= 0)
        {
            if (world[x, z].Item1.tileId == "empty")
            {
                print("player outside world!!!");
                DoHit(this.gameObject, 2);
                TeleportToNearestSolidTile();
            }
        }
    }

    public Rigidbody GetRigidbody()
    {
        return rigidb;
    }

    /// <summary>
    /// With no current generator, the player is sent to the startup position. Otherwise it searches
    /// an 8 × 8 window of cells, from x−4 up to x+3 and clipped to the array, for the closest tile
    /// that has a ground and is not empty, blocked or a pit. The distance is measured on the XZ
    /// plane. If the player's own cell lies outside the array, or no tile qualifies, bestPos stays
    /// at the current position. In both cases the 1 damage and the teleport still happen, as long
    /// as the world is not null.
    /// </summary>
    public void TeleportToNearestSolidTile()
    {

        if (GameHandler.instance.currentWorldGenerator == null)
        {
            GameHandler.instance.TeleportTo(GameHandler.instance.positionToTeleportOnStartup.transform.position);
            return;
        }
        var world = GameHandler.instance.currentWorldGenerator.GetWorld();

        int x = Mathf.RoundToInt(transform.position.x / 4);
        int y = Mathf.RoundToInt(transform.position.z / 4);
        float dist = float.MaxValue;
        Vector3 bestPos = transform.position;
        if (world != null)
        {
            if (world.GetLength(0) > x && x >= 0 && world.GetLength(1) > y && y >= 0)
            {
                for (int i = Mathf.Max(0, x - 4); i < Mathf.Min(x + 4, world.GetLength(0)); i++)
                {
                    for (int j = Mathf.Max(0, y - 4); j < Mathf.Min(y + 4, world.GetLength(1)); j++)
                    {
                        var room = world[i, j].Item1;
                        if (room.tileId != "empty" && room.tileId != "blocked" && room.ground != "none" && room.ground != "pit")
                        {
                            float currentDist = Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(i * 4, 0, j * 4));
                            if (currentDist < dist)
                            {
                                dist = currentDist;
                                // Lifted to y = 0.125 so the player lands just above the tile
                                // rather than inside it.
                                bestPos = new Vector3(i * 4, 0.125f, j * 4);
                            }
                        }
                    }
                }
            }
            DoHit(this.gameObject, 1);
            GameHandler.instance.TeleportTo(bestPos);
        }
    }

    /// <summary>
    /// A hand that is touching an interactable object cannot summon the knife, so grabbing other
    /// items does not also start a knife pull.
    /// </summary>
    bool _canLeftThrow = true;
    bool _canRightThrow = true;

    private void PlayerLiving_ControllerUntouchInteractableObject(object sender, ObjectInteractEventArgs e)
    {
        if (e.controllerReference.hand == SDK_BaseController.ControllerHand.Left)
            _canLeftThrow = true;
        else _canRightThrow = true;
    }

    private void PlayerLiving_ControllerTouchInteractableObject(object sender, ObjectInteractEventArgs e)
    {
        if (e.controllerReference.hand == SDK_BaseController.ControllerHand.Left)
            _canLeftThrow = false;
        else _canRightThrow = false;
    }

    /// <summary>
    /// Shared by both hands: releasing either trigger clears it, and that ends a pull in progress
    /// in SpawnThrowingKnife.
    /// </summary>
    bool _currentlyPressingTrigger = false;

    private void RightControllerEvents_TriggerReleased(object sender, ControllerInteractionEventArgs e)
    {
        _currentlyPressingTrigger = false;
    }

    private void LeftControllerEvents_TriggerReleased(object sender, ControllerInteractionEventArgs e)
    {
        _currentlyPressingTrigger = false;
    }

    /// <summary>
    /// With RING_OF_RAGE active, or while preventKnifeFromSpawning is set, the press is ignored
    /// completely, so the pressing flag is not set either.
    /// </summary>
    private void RightControllerEvents_TriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.RING_OF_RAGE) || preventKnifeFromSpawning)
            return;
        _currentlyPressingTrigger = true;
        if (_canRightThrow && throwingKnife != null)
            StartCoroutine(SpawnThrowingKnife(e, false));
    }

    private void LeftControllerEvents_TriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.RING_OF_RAGE) || preventKnifeFromSpawning)
            return;
        _currentlyPressingTrigger = true;
        if (_canLeftThrow && throwingKnife != null)
            StartCoroutine(SpawnThrowingKnife(e, true));
    }

    /// <summary>
    /// Decides whether the knife already counts as in hand, meaning within 0.25 units of the active
    /// hand. A knife that is inactive, or more than 18 units from the player, is reactivated and
    /// treated as already held, so it skips the pull. Otherwise the loop pulls it one step each
    /// frame until it arrives or the trigger is released. The left parameter is not read; the hand
    /// comes from the event args.
    /// </summary>
    IEnumerator SpawnThrowingKnife(ControllerInteractionEventArgs e, bool left)
    {
        var _activeHand = e.controllerReference.hand == SDK_BaseController.ControllerHand.Left ? GameHandler.instance.leftHandObject : GameHandler.instance.rightHandObject;
        _hasThrowingKnife = Vector3.Distance(throwingKnife.transform.position, _activeHand.transform.position) < 0.25f;

        if (!throwingKnife.gameObject.activeSelf || Vector3.Distance(this.transform.position, throwingKnife.transform.position) > 18)
        {
            _hasThrowingKnife = true;
            throwingKnife.gameObject.SetActive(true);
        }

        while (!_hasThrowingKnife)
        {
            if (!_currentlyPressingTrigger)
            {
                throwingKnife.OnReleaseBeforeAtHand();
                yield break;
            }
            
            throwingKnife.MoveTowardsHand(_activeHand.transform.position);
            float fDif = Vector3.Distance(throwingKnife.transform.position, _activeHand.transform.position);
            // Haptic strength rises as the knife comes closer and is capped at 1. Example: at 6
            // units the strength is (15 − 6) / 15 = 0.6.
            GameHandler.instance.DoHapticPulseTick(e.controllerReference, Mathf.Min(1, (15 - fDif) / 15));
            // The arrival radius grows with the distance the knife moves in one frame, so a fast
            // knife is caught rather than passing through the 0.125 radius between two frames.
            if (fDif < (0.125f + throwingKnife._rb.velocity.magnitude * Time.deltaTime))
            {
                _hasThrowingKnife = true;
                GameHandler.instance.DoHapticPulse(e.controllerReference);
                break;
            }
            yield return null;
        }

        throwingKnife.RefreshKnife(_activeHand.transform.rotation);
        throwingKnife.transform.position = _activeHand.transform.position;

        VRTK_InteractableObject ivrtk_item = throwingKnife.GetComponent<VRTK_InteractableObject>();
        VRTK.GrabAttachMechanics.VRTK_FixedJointGrabAttach jointGrab = throwingKnife.GetComponent<VRTK.GrabAttachMechanics.VRTK_FixedJointGrabAttach>();

        VRTK_InteractGrab _interactGrab = e.controllerReference.hand == SDK_BaseController.ControllerHand.Left ? GameHandler.instance.leftControllerEvents.GetComponent<VRTK_InteractGrab>() : GameHandler.instance.rightControllerEvents.GetComponent<VRTK_InteractGrab>();
        // After being moved to the hand, the knife waits one frame and then one physics step
        // before the grab is attempted.
        yield return null;
        yield return new WaitForFixedUpdate();
        AudioManager.instance.PlayOneShotAt(throwingKnife.transform.position, 1f, 0.9f, 1.1f, throwingKnife.readySound, 10, 10, false);
        _interactGrab.AttemptGrab();
    }

    /// <summary>
    /// Only the false case touches gravity; turning flying on leaves gravity to FixedUpdate, which
    /// sets it from height.
    /// </summary>
    public void SetFlying(bool _flying)
    {
        if (!_flying)
        {
            GameHandler.instance.cameraRigRB.useGravity = true;
        }
        isFlying = _flying;
    }

    /// <summary>
    /// While flying without noclip, gravity is on only above y = 0.1. Below −0.025 the vertical
    /// velocity is eased toward −y, which pushes the rig back up. Example: at y = −0.2 the target
    /// upward speed is 0.2. Noclip forces gravity off again every physics step.
    /// </summary>
    void FixedUpdate()
    {
        if (isFlying && !Noclip)
        {
            Rigidbody rig = GameHandler.instance.cameraRigRB;
            rig.useGravity = rig.transform.position.y > 0.1f;
            if (rig.transform.position.y < -0.025f)
            {
                rig.velocity = Vector3.Lerp(rig.velocity, new Vector3(rig.velocity.x, -rig.transform.position.y, rig.velocity.z), Time.fixedDeltaTime * 1.5f);
            }
        }
        if (Noclip)
        {
            GameHandler.instance.cameraRigRB.useGravity = false;
        }
    }


    /// <summary>
    /// Damage is adjusted in a fixed order: CURSED_MASK doubles it, GLASS_BLADE replaces any
    /// positive value with 9999, and from new game plus level 2 upward it is multiplied by that
    /// level. Example: 2 damage with the mask at level 3 becomes 4, then 12. The _critical flag is
    /// not passed on. When the base class returns 0 or less, none of the retaliation or reward
    /// effects run.
    /// </summary>
    public override float DoHit(GameObject _source, int _damage, ATTACKTYPE _attackType, Vector3 _hitPos, bool _critical = false)
    {

        if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.CURSED_MASK))
            _damage *= 2;
        if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.GLASS_BLADE) && _damage > 0)
            _damage = 9999;
        if(newGamePlusLevel >= 2)
            _damage *= newGamePlusLevel;
        float i = base.DoHit(_source, _damage, _attackType, _hitPos);
        if (i <= 0)
            return i;

        if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.MASK_OF_FIRE) && _source != null)
        {
            // Fire strength is half the base SwordDamage, not RealSwordDamage, per MASK_OF_FIRE
            // stack.
            float p = this.SwordDamage * 0.5f * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.MASK_OF_FIRE);
            var eb = _source.GetComponent<EnemyBase>();
            if (eb)
                eb.ApplyEffect(ATTACKTYPE.FIRE, p, 4f);
        }
        if(_damage > 0 && GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.ETERNAL_FOCUS))
            GameHandler.instance.ActivateBulletTime(5);
        if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.MASK_OF_GREED))
        {
            // Random.Range with int arguments excludes the upper bound, so each stack gives 2 or 3
            // coins, spawned at the headset.
            int cnt = UnityEngine.Random.Range(2, 4) * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.MASK_OF_GREED);
            for (int j = 0; j < cnt; j++)
            {
                var go = Instantiate(GameHandler.instance.coinPrefab, GameHandler.instance.playerHeadset.position, Quaternion.identity).GetComponent<Rigidbody>();
                go.velocity = UnityEngine.Random.insideUnitSphere * 3;
            }
        }

        return i;
    }

    /// <summary>
    /// Runs as a coroutine, so the timed cases hold the caller's coroutine for the whole duration.
    /// Cases not listed fall through to the final single-frame yield.
    /// </summary>
    public override IEnumerator ApplyPotion(ItemPotion.POTIONTYPE potiontype, float duration)
    {
        print("BRAAA");
        switch (potiontype)
        {
            case ItemPotion.POTIONTYPE.LEVITATION:
                var rig = GameHandler.instance.cameraRig.GetComponent<Rigidbody>();
                GameHandler.instance.playerStatsUI.statusLevitation.ActivateEffect(duration);
                SetFlying(true);
                yield return new WaitForSeconds(duration);
                // Levitation stays on after the potion ends while DIVINE_HEART is active.
                if (!GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.DIVINE_HEART))
                    SetFlying(false);
                break;
            case ItemPotion.POTIONTYPE.RETURNING:
                var spawnPoint = GameObject.Find("spawn_entrance_dungeon");
                if (spawnPoint == null)
                {
                    Debug.LogError("Could not find SpawnEntranceDungeon object! It is needed to Teleport the player to the correct location!");
                    break;
                }
                GameHandler.instance.TeleportTo(spawnPoint.transform.position);
                // Resets a static flag on BossDoor, which every BossDoor shares.
                BossDoor.CLOSED_FOREVER = false;
                break;
            case ItemPotion.POTIONTYPE.FOCUS:
                // WaitForSeconds counts scaled time, so at 0.35 speed a wait of duration × 0.35
                // lasts duration seconds of real time. Example: duration 10 waits 3.5 scaled
                // seconds, which is 10 real seconds. The status UI is given the same scaled value.
                float slowdown = 0.35f;

                Time.timeScale = slowdown;
                GameHandler.instance.playerStatsUI.statusFocus.ActivateEffect(duration * slowdown);
                yield return new WaitForSeconds(duration * slowdown);
                Time.timeScale = GameHandler.globalDebugTimescale;

                break;
            case ItemPotion.POTIONTYPE.RAGE:
                AddActiveEffect(new ActiveEffect() { damageDealMultiplierIncr = 1, timeActive = duration });
                GameHandler.instance.playerStatsUI.statusRage.ActivateEffect(duration);
                break;
            case ItemPotion.POTIONTYPE.VISION:
                GameHandler.instance.minimap.RevealMap();
                break;
            case ItemPotion.POTIONTYPE.POISON:
                ApplyEffect(ATTACKTYPE.POISON, 1, 1);
                break;
            case ItemPotion.POTIONTYPE.HEALTH:
                Heal(4);
                break;
            case ItemPotion.POTIONTYPE.LIQUID_METAL:
                AddActiveEffect(new PlayerLiving.ActiveEffect() { blockChance = 0.5f, timeActive = duration });
                GameHandler.instance.playerStatsUI.statusBlockIncreased.ActivateEffect(duration);
                break;
        }
        yield return null;
    }

    public void AddActiveEffect(ActiveEffect _ae)
    {
        activePlayerEffects.Add(_ae);
    }

    /// <summary>
    /// The body is placed 0.9 units below the headset and takes only the headset's yaw, so
    /// collisions follow the player's real position while the body stays upright.
    /// </summary>
    public override void Update()
    {
        base.Update();
        transform.position = GameHandler.instance.playerHeadset.position - new Vector3(0, 0.9f, 0);
        transform.rotation = Quaternion.Euler(0, GameHandler.instance.playerHeadset.eulerAngles.y, 0);

        _inBoundCheckCounter += Time.deltaTime;
        if (_inBoundCheckCounter > timeBetweenBoundCheck)
        {
            CheckIfStillInBounds();
            _inBoundCheckCounter = 0;
        }
        // The heartbeat plays only at health 2 or lower. The interval is 1.2 s at health 2 and 0.9
        // s below that. Volume is 0.5 − health × 0.15: 0.2 at health 2, 0.35 at 1, 0.5 at 0.
        if (health <= 2)
        {
            _heartbeatCounter -= Time.deltaTime;
            if(_heartbeatCounter < 0)
            {
                if (health == 2)
                    _heartbeatCounter = 0.2f + 1f;
                else
                    _heartbeatCounter = 0.0f + 0.9f;
                AudioManager.instance.PlayOneShotAt(GameHandler.instance.playerHeadset.position, 0.5f - health * 0.15f, 1f, 1f, soundHeartbeat, 10, 5, true);
            }
        }

        // Footsteps are measured on the XZ plane only, so jumping or crouching does not trigger
        // them. The last position is updated even when the ground ray misses, and in that case no
        // step sound plays.
        _currentStepSoundPos = new Vector3(transform.position.x, 0, transform.position.z);
        if(Vector3.Distance(_currentStepSoundPos, _lastStepSoundPos) > stepSoundDistance)
        {
            AudioClip stepSound = stepStone;
            RaycastHit hit;
            // Casts 3 units down from 1 unit above the body onto the Ground layer only. A physics
            // material without a matching sound falls back to stone.
            if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 3, LayerMask.GetMask("Ground")))
            {
                // On ground, a camera rig that has sunk below −0.0125 is raised back to y = 0,
                // unless noclip is on.
                if(GameHandler.instance.cameraRig != null && GameHandler.instance.cameraRig.position.y < -0.0125f && !Noclip)
                {
                    GameHandler.instance.cameraRig.position += Vector3.up * -GameHandler.instance.cameraRig.position.y;
                }
                var gPhMat = hit.transform.GetComponent<Collider>().sharedMaterial;
                if (gPhMat == stepStoneMaterial)
                    stepSound = stepStone;
                else if (gPhMat == stepWoodMaterial)
                    stepSound = stepWood;
                else if (gPhMat == stepGrassMaterial)
                    stepSound = stepGrass;
                else if (gPhMat == stepSnowMaterial)
                    stepSound = stepSnowIce;

                AudioManager.instance.PlayOneShotAt(transform.position + Vector3.down, stepVolume, 0.9f, 1.02f, stepSound, 0, 12);
            }

            _lastStepSoundPos = _currentStepSoundPos;
        }

        // Iterates backwards so that RemoveAt does not shift the entries not yet visited.
        for (int i = activePlayerEffects.Count - 1; i >= 0; i--)
        {
            var ae = activePlayerEffects[i];
            ae.timeActive -= Time.deltaTime;
            if (ae.timeActive <= 0)
            {
                activePlayerEffects.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The player's block chance is the only input; the source, damage and attack type are ignored.
    /// The hit lands unless Util.IsValid returns true for RealBlockChance.
    /// </summary>
    public override bool IsHitValid(GameObject _source, int _damage, ATTACKTYPE _attacktype, Vector3 _hitPos)
    {
        return !Util.IsValid(RealBlockChance);
    }

    /// <summary>
    /// Subscribes HitEvent here and unsubscribes it in OnDisable, so repeated enables keep a single
    /// subscription. The current move speed is also pushed to the slide controls.
    /// </summary>
    private void OnEnable()
    {
        this.HitEvent += PlayerLiving_HitEvent;
        activePlayerEffects = new List<ActiveEffect>();

        GameHandler.instance.ChangeSlideControlActionsTo(_moveSpeed);
    }

    private void OnDisable()
    {
        this.HitEvent -= PlayerLiving_HitEvent;
    }

    /// <summary>
    /// The setter sends every change straight to the slide controls; writing _moveSpeed directly
    /// would skip that.
    /// </summary>
    public float MoveSpeed { get => _moveSpeed; set { _moveSpeed = value; GameHandler.instance.ChangeSlideControlActionsTo(value); } }

    /// <summary>
    /// Restores the starting values for a new run: floor, upgrades, health 6, sword damage 5, knife
    /// damage 3, currency, auras and the inventory. BlockChance, SwordCritChance, freeStoreItems,
    /// newGamePlusLevel and the PlayerPrefs-backed globals are left as they are.
    /// </summary>
    public void ResetPlayerStats()
    {
        GameHandler.instance.currentFloor = startFloor;

        if(GameHandler.instance.activeUpgrades != null)
            GameHandler.instance.activeUpgrades.Clear();
        if(GameHandler.instance.killAfterFloorComplete != null)
            GameHandler.instance.killAfterFloorComplete.Clear();
        health = 6;
        maxHealth = 6;
        SwordDamage = 5;
        KnifeDamage = 3;
        KnifeCritChance = 0;
        knockbackStrength = 4;
        shopPriceMultiplier = 1;
        electricAuraCharge = 0;
        poisonousAuraCharge = 0;
        obliterationAuraCharge = 0;
        blazingAuraCharge = 0;
        charmingAuraCharge = 0;
        currentCash = 0;
        KnifeDamage = 3;
        currentKeys = 0;
        currentKills = 0;
        // A static counter shared by every Shopkeeper, reset here with the run.
        Shopkeeper.shopkeepersKilled = 0;
        mapRevealRadius = 2;
        _moveSpeed = 3.75f;
        GameHandler.instance.ChangeSlideControlActionsTo(_moveSpeed);
        if (GameHandler.instance.inventory != null)
        {
            GameHandler.instance.inventory.ClearInventory();
        }
    }


    public override void OnDeath(GameObject source)
    {
        StartCoroutine(OnDeathEnum());
    }

    /// <summary>
    /// Time is slowed to 0.1, and WaitForSeconds counts scaled time, so waiting 5 × 0.1 = 0.5
    /// scaled seconds matches the 5 s on-screen message in real time. The timescale is restored
    /// before scene 0 is loaded, so the new scene does not start slowed. The player is first sent
    /// far away, to (1000, 1000, 1000).
    /// </summary>
    IEnumerator OnDeathEnum()
    {
        yield return null;
        playerHitEffect.SetRed(true);
        AudioManager.instance.PlayOneShotAt(this.transform.position, 1f, 1f, 1f, soundGameOver, 100, 12, false);
        Time.timeScale = 0.1f;
        if (GameHandler.instance.itemInLeftController != null)
        {
            var vrtk_interactable = GameHandler.instance.itemInLeftController.GetComponent<VRTK_InteractableObject>();
            if (vrtk_interactable)
                vrtk_interactable.ForceStopInteracting();
        }
        if (GameHandler.instance.itemInRightController != null)
        {
            var vrtk_interactable = GameHandler.instance.itemInRightController.GetComponent<VRTK_InteractableObject>();
            if (vrtk_interactable)
                vrtk_interactable.ForceStopInteracting();
        }
        GameHandler.instance.onScreenInfos.ShowOnScreenInfo("YOU ARE DEAD", "RESPAWNING...", 5, Color.red);
        yield return new WaitForSeconds(5 * Time.timeScale);
        playerHitEffect.SetRed(false);
        GameHandler.instance.TeleportTo(Vector3.one * 1000, false);
        ResetPlayerStats();
        GameHandler.instance.inventory.ClearInventory();
        yield return null;
        Time.timeScale = GameHandler.globalDebugTimescale;
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Only one aura charge is spent per hit, in this priority: obliteration, then poisonous, then
    /// blazing. Obliteration spends its charge even when the source has no EnemyBase, and it
    /// returns early after killing an enemy. Poison and fire reach every enemy in the global list
    /// within 6 units, at half the base sword damage for 6 seconds.
    /// </summary>
    private void PlayerLiving_HitEvent(HitEventInfos infos, int dmg)
    {
        if (playerHitEffect)
            playerHitEffect.DoHitEffect(infos.attacktype);

        if (obliterationAuraCharge > 0)
        {
            obliterationAuraCharge--;
            EnemyBase eb = infos.gameObject.GetComponent<EnemyBase>();
            if (eb != null)
            {
                eb.OnDeath(this.gameObject);
                return;
            }
        }
        else if (poisonousAuraCharge > 0)
        {
            poisonousAuraCharge--;
            foreach (var ene in GameHandler.instance.globalEnemyList)
            {
                if(Vector3.Distance(ene.transform.position, transform.position) < 6)
                    ene.ApplyEffect(ATTACKTYPE.POISON, this.SwordDamage * 0.5f, 6f);
            }
        }
        else if (blazingAuraCharge > 0)
        {
            blazingAuraCharge--;
            foreach (var ene in GameHandler.instance.globalEnemyList)
            {
                if (Vector3.Distance(ene.transform.position, transform.position) < 6)
                    ene.ApplyEffect(ATTACKTYPE.FIRE, this.SwordDamage * 0.5f, 6f);
            }
        }
    }


    /// <summary>
    /// Charges used up one at a time by PlayerLiving_HitEvent; electric and charming are only
    /// zeroed in ResetPlayerStats.
    /// </summary>
    [Header("Temporary Effects")]
    public int electricAuraCharge;
    public int poisonousAuraCharge;
    public int blazingAuraCharge;
    public int charmingAuraCharge;
    public int obliterationAuraCharge;

    [Header("Sound Settings")]
    public AudioClip soundGameOver;
    public AudioClip soundHeartbeat;
    public AudioClip stepStone;
    public AudioClip stepWood;
    public AudioClip stepGrass;
    public AudioClip stepSnowIce;

    public PhysicMaterial stepStoneMaterial;
    public PhysicMaterial stepWoodMaterial;
    public PhysicMaterial stepGrassMaterial;
    public PhysicMaterial stepSnowMaterial;

    [Range(0f,1f)]
    public float stepVolume;

    [Tooltip("The distance the player needs to travel until a new footstep sound is played")]
    public float stepSoundDistance;


    [Header("Runtime Variables")]
    public ItemThrowingKnife throwingKnife;

    /// <summary>
    /// Seconds between bound checks; Update adds frame time to a counter and runs
    /// CheckIfStillInBounds once the counter passes this value.
    /// </summary>
    public float timeBetweenBoundCheck = 1;
    public float globalDifficultyMultiplier = 1;

    /// <summary>
    /// Static, so it turns the bound check off for every PlayerLiving at once.
    /// </summary>
    public static bool DoBoundCheck = true;

    [HideInInspector]
    public bool isFlying = false;
    private bool _noclip;
    private Vector3 _lastStepSoundPos;
    private Vector3 _currentStepSoundPos;
    private float _inBoundCheckCounter;
    private bool _hasThrowingKnife = false;
    private float _heartbeatCounter;
}
