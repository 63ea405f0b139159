// The start: scene 0, the home base, built in code as the game's scene file would hold it.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using VRTK;
using static Kit;

/// <summary>
/// Builds scene 0 in code. BuildCore creates the objects every scene shares in a fixed order: sword
/// handle, GameHandler with its child handlers, rig, HUD, world generators and post-processing
/// profiles. It then copies their references onto GameHandler. Build starts from that GameHandler
/// and adds the home base's floor, entrance, shops, compendium and NPCs, plus the far-off dungeon
/// map, storing the results on the same GameHandler. The UI helpers at the end build on one
/// another: UIObj adds a RectTransform, and Canvas, TMP, Text, Image and Button all start from
/// UIObj.
/// </summary>
public static class HomeBase
{
    /// <summary>Where the player starts in the home base (GameHandler.positionToTeleportOnStartup).</summary>
    public static readonly Vector3 StartPos = new Vector3(0, 0, 0);
    /// <summary>The home base's dungeon entrance (walk in to go to the dungeon map).</summary>
    public static readonly Vector3 EntrancePos = new Vector3(0, 0, 8);
    /// <summary>The dungeon map, far from the home base and the floors.</summary>
    public static readonly Vector3 DungeonMapPos = new Vector3(-200, 0, -200);

    /// <summary>Scene 0: everything the game's code reads at start and during a run.</summary>
    public static void Build()
    {
        // Set before BuildCore runs, so the flag already holds while every object below is
        // created.
        GameHandler.IN_MODDER = false;
        // The GameHandler returned here is the one the rest of Build fills in.
        var gh = BuildCore();

        // The home base itself: floor, entrance, progress shops, compendium, NPCs.
        var home = Obj("HomeBase", (Transform)null, Vector3.zero);
        // A 36 by 36 slab centred on the origin spans -18 to 18 in x and z. That covers the shops
        // at x = -14, the compendium at x = 14 and the entrance at z = 8.
        Ground(home, "HomeFloor", new Vector3(0, 0, 0), new Vector3(36, 1, 36));
        var startPos = Obj("StartPosition", home, StartPos);
        var entrance = Obj("DungeonEntrance", home, EntrancePos);
        Add<InteractGenerateDungeon>(entrance, e => { e.activateIfInHomeBase = true; e.generateSound = Clip("generate"); });
        // The box's flag is the one Ground passes as false for its solid slab. The 1.5 offset
        // lifts the 3-unit-tall box so it stands on the floor from y 0 to y 3.
        Box(entrance, new Vector3(2, 3, 1), true, new Vector3(0, 1.5f, 0));
        // HomeBaseProps builds the shops, compendium and NPCs, and returns only the herbalist's
        // progress checker.
        gh.progressHandler.globalProgressCheckers = HomeBaseProps(home, gh);
        gh.homeBaseObject = home;
        // GameHandler is given the StartPosition transform, not the StartPos vector.
        gh.positionToTeleportOnStartup = startPos.transform;
        // Built last, at DungeonMapPos (-200, 0, -200), well away from the home base floor.
        gh.dungeonMap = BuildDungeonMap();
    }

    /// <summary>
    /// What every scene of the game holds: GameHandler and its handlers, the player rig and HUD,
    /// the three world generators and the console. The home base and the room editor add to it.
    /// </summary>
    public static GameHandler BuildCore()
    {
        // Built first: ProgressHandler.ApplyProgress (run from GameHandler.OnEnable) saves the
        // handle mesh through it, so its Awake must already have run.
        var swordHandle = Obj("SwordHandle", (Transform)null, new Vector3(0, 0, 0));
        Art(swordHandle);
        // The four handle meshes are listed in index order, handle_0 to handle_3.
        var handle = Add<PlayerSwordHandle>(swordHandle, h => h.handlesMeshes = new[] { Mesh("handle_0"), Mesh("handle_1"), Mesh("handle_2"), Mesh("handle_3") });

        // GameHandler next: every other Awake/OnEnable reads GameHandler.instance.
        var ghGo = Obj("GameHandler");
        // The handlers below are created as children of the GameHandler object, after GameHandler
        // itself exists.
        var gh = Add<GameHandler>(ghGo);
        var progress = Add<ProgressHandler>(Obj("ProgressHandler", ghGo));
        var unlock = Add<UnlockHandler>(Obj("UnlockHandler", ghGo));
        var audio = Add<AudioManager>(Obj("AudioManager", ghGo));
        // Four physic materials share one impact particle prefab; only the sound differs per
        // material.
        var impact = Add<ImpactHandler>(Obj("ImpactHandler", ghGo), i => i.impactInfos = new[]
        {
            new ImpactHandler.ImpactInfo { physicMaterial = PhysMat("stone"), impactParticles = Prefabs.Get("effect_impact"), impactSound = Clip("impact_stone") },
            new ImpactHandler.ImpactInfo { physicMaterial = PhysMat("wood"), impactParticles = Prefabs.Get("effect_impact"), impactSound = Clip("impact_wood") },
            new ImpactHandler.ImpactInfo { physicMaterial = PhysMat("flesh"), impactParticles = Prefabs.Get("effect_impact"), impactSound = Clip("impact_flesh") },
            new ImpactHandler.ImpactInfo { physicMaterial = PhysMat("metal"), impactParticles = Prefabs.Get("effect_impact"), impactSound = Clip("impact_metal") },
        });
        var dropTables = Add<DropTables>(Obj("DropTables", ghGo), d => d.entries = Prefabs.DropTableEntries());
        var roomActivator = Obj("RoomActivator", ghGo);
        // A trigger sphere of radius 12 on the object that GameHandler later gets as
        // roomActivator.
        Add<SphereCollider>(roomActivator, s => { s.radius = 12; s.isTrigger = true; });
        Body(roomActivator, true, false);

        // Progress data: the shop's items and their effects (ProgressHandler.ApplyProgress).
        progress.upgradeItems = Prefabs.UpgradeItems();
        // The same ids used here are looked up by the three progress shops' item lists in
        // HomeBaseProps.
        progress.progressItems = ProgressItems();

        // The rig comes before the HUD because Hud.Build takes it. Both are read many times in the
        // reference block below.
        var rig = Rig.Build(gh, handle);
        var ui = Hud.Build(gh, rig);

        // The three world generators (overgrown, withered, infernal).
        var worlds = Obj("Worlds");
        // Indices 0, 1 and 2 match the order of worldGeneratorList set further down.
        var overgrown = Worlds.Build("WorldGeneratorOvergrown", "overgrown", worlds, 0);
        var withered = Worlds.Build("WorldGeneratorWithered", "withered", worlds, 1);
        var infernal = Worlds.Build("WorldGeneratorInfernal", "infernal", worlds, 2);

        // Post-processing profiles, one per world, shared by the cameras and the hit effect.
        var ppOvergrown = Profile("pp_overgrown");
        // The withered profile is stored under the Vacant names, matching worldGenVacant for the
        // withered generator.
        var ppVacant = Profile("pp_withered");
        var ppInfernal = Profile("pp_infernal");
        // The headset, spectator camera and hit effect all start on the overgrown profile object,
        // matching currentFloor OVERGROWN_DUNGEON_I below.
        Get<PostProcessingBehaviour>(rig.headset).profile = ppOvergrown;
        Get<PostProcessingBehaviour>(rig.spectatorCam).profile = ppOvergrown;
        rig.player.playerHitEffect.postProcessing = ppOvergrown;

        // GameHandler's references, as the scene file sets them.
        gh.roomActivator = roomActivator.transform;
        gh.hitSplash = Prefabs.Get("hit_splash");
        gh.exclamationMark = Prefabs.Get("exclamation_mark");
        gh.itemHighlightInfo = ui.highlight;
        gh.worldGeneratorList = new[] { overgrown, withered, infernal };
        gh.worldGenOvergrown = overgrown;
        gh.worldGenVacant = withered;
        gh.worldGenInfernal = infernal;
        gh.impactHandler = impact;
        gh.enemySpawnParticles = Prefabs.Get("effect_enemy_spawn");
        gh.dropTables = dropTables;
        gh.coinPrefab = Prefabs.Get("coin");
        gh.livingFireEffect = Prefabs.Get("effect_fire");
        gh.livingPoisonEffect = Prefabs.Get("effect_poison");
        gh.postProcOvergrown = ppOvergrown;
        gh.postProcVacant = ppVacant;
        gh.postProcInfernal = ppInfernal;
        gh.playerHeadset = rig.headset.transform;
        gh.cameraRig = rig.rig.transform;
        gh.cameraRigRB = rig.rig.GetComponent<Rigidbody>();
        gh.playerLiving = rig.player;
        gh.leftHandObject = rig.left.controller;
        gh.leftHandPhysicsObject = rig.left.hand;
        gh.leftHandInventoryToucher = rig.left.toucher;
        gh.rightHandObject = rig.right.controller;
        gh.rightHandPhyicsObject = rig.right.hand;
        gh.rightHandInventoryToucher = rig.right.toucher;
        gh.onScreenInfos = ui.onScreenInfos;
        gh.inventory = ui.inventory;
        gh.progressHandler = progress;
        gh.unlockHandler = unlock;
        gh.minimap = ui.minimap;
        gh.playerStatsUI = ui.stats;
        gh.slowmoSound = Clip("slowmo");
        gh.bodyPhysics = rig.bodyPhysics;
        gh.leftControllerEvents = rig.left.events;
        gh.rightControllerEvents = rig.right.events;
        gh.leftTouchpadControl = rig.left.touchpad;
        gh.rightTouchpadControl = rig.right.touchpad;
        // Each hand gets a one-element array holding its own slide action.
        gh.leftSlideObjectControlActions = new[] { rig.left.slide };
        gh.rightSlideObjectControlActions = new[] { rig.right.slide };
        gh.spectatorCam = rig.spectatorCam;
        gh.itemHighlightColor = new Color(1f, 0.9f, 0.4f);
        // The starting floor is set here, in step with the overgrown profiles assigned above.
        gh.currentFloor = CURRENT_FLOOR.OVERGROWN_DUNGEON_I;
        // Set only after GameHandler is filled, pointing the progress handler at the handle built
        // first.
        progress.playerSwordHandle = handle;

        // The developer console: item, weapon and enemy prefabs to spawn.
        var console = Obj("IngameConsole", ghGo);
        // objsToSpawn is filled from Prefabs.Spawnables.
        Add<IngameConsole>(console, c => c.objsToSpawn = Prefabs.Spawnables());
        Add<IngameUtil>(Obj("IngameUtil", ghGo));
        // Returned so callers such as Build can add their own scene parts to the same GameHandler.
        return gh;
    }

    /// <summary>A solid ground slab whose top is at y = pos.y (layer Ground).</summary>
    public static GameObject Ground(GameObject parent, string name, Vector3 pos, Vector3 size)
    {
        // The fifth argument puts the object on the Ground layer.
        var g = Obj(name, parent, pos, null, "Ground");
        // The box is shifted down by half its height, so its top sits at pos.y. For size.y = 1,
        // the box runs from y -1 to y 0 in local space. It uses the stone material that also has
        // an ImpactHandler entry.
        Box(g, size, false, new Vector3(0, -size.y / 2, 0)).sharedMaterial = PhysMat("stone");
        Art(g);
        return g;
    }

    static PostProcessingProfile Profile(string name)
    {
        // Only the name is set; every other profile setting stays at its default.
        var p = new PostProcessingProfile();
        p.name = name;
        return p;
    }

    /// <summary>The progress shop's items in their purchase order (ProgressHandler.ApplyProgress ids).</summary>
    static ProgressHandler.ProgressItem[] ProgressItems()
    {
        // Derives the icon sprite name from the lower-cased id, so EXPL_HANDLE gives
        // progress_expl_handle.
        ProgressHandler.ProgressItem P(string id, string name, string desc, int price)
        {
            return new ProgressHandler.ProgressItem { identifer = id, name = name, desc = desc, icon = Sprite("progress_" + id.ToLower()), price = price };
        }
        // Prices rise in list order from 3 to 32. The id prefixes EXPL, ADV and ARCH are how the
        // three shops in HomeBaseProps divide these items.
        return new[]
        {
            P("EXPL_HANDLE", "EXPLORER'S HANDLE", "+1 SWORD DAMAGE", 3),
            P("EXPL_WRATH", "EXPLORER'S WRATH", "+3% CRIT CHANCE", 5),
            P("EXPL_WIT", "EXPLORER'S WIT", "10% SHOP DISCOUNT", 8),
            P("ADV_HANDLE", "ADVENTURER'S HANDLE", "+1 SWORD DAMAGE", 10),
            P("ADV_HEART", "ADVENTURER'S HEART", "+1 HEART", 12),
            P("ADV_LUCK", "ADVENTURER'S LUCK", "AN ITEM IN THE START ROOM", 15),
            P("ADV_GEAR", "ADVENTURER'S GEAR", "+10% BLOCK CHANCE", 18),
            P("ARCH_HANDLE", "ARCHEOLOGIST'S HANDLE", "+1 SWORD DAMAGE", 20),
            P("ARCH_WIT", "ARCHEOLOGIST'S WIT", "10% SHOP DISCOUNT", 24),
            P("ARCH_KNIFE", "ARCHEOLOGIST'S KNIFE", "+1 KNIFE DAMAGE", 28),
            P("ARCH_WRATH", "ARCHEOLOGIST'S WRATH", "+2% CRIT CHANCE", 32),
        };
    }

    /// <summary>The progress shops, the unlock compendium and the NPCs of the home base.</summary>
    static GlobalProgressChecker[] HomeBaseProps(GameObject home, GameHandler gh)
    {
        // The three shops stand in a row at x = -14, at z 4, 0 and -4. Each has its own save id
        // and the ids with its own prefix.
        ProgressShop(home, "ProgressShopExplorer", new Vector3(-14, 0, 4), "progress_shop_explorer", new[] { "EXPL_HANDLE", "EXPL_WRATH", "EXPL_WIT" });
        ProgressShop(home, "ProgressShopAdventurer", new Vector3(-14, 0, 0), "progress_shop_adventurer", new[] { "ADV_HANDLE", "ADV_HEART", "ADV_LUCK", "ADV_GEAR" });
        ProgressShop(home, "ProgressShopArcheologist", new Vector3(-14, 0, -4), "progress_shop_archeologist", new[] { "ARCH_HANDLE", "ARCH_WIT", "ARCH_KNIFE", "ARCH_WRATH" });

        // Unlock compendium: a book that lists every upgrade (locked / not found / found).
        var book = Obj("UnlockCompendium", home, new Vector3(14, 0, 3));
        // A 2-unit cube raised by 1 so it rests on the floor.
        Box(book, new Vector3(2, 2, 2), true, new Vector3(0, 1, 0));
        var bookCanvas = Canvas("CompendiumCanvas", book, new Vector3(0, 1.5f, 0));
        var layout = UIObj("Pickups", bookCanvas);
        // Holds the grid that UnlockCompendium receives as layoutItemGroup.
        Add<GridLayoutGroup>(layout);
        var hover = UIObj("HoverInfos", bookCanvas);
        var hoverInfos = Add<UnlockCompendiumHoverInfos>(hover, h =>
        {
            h.pickupName = TMP("PickupName", hover, "");
            h.pickupDesc = TMP("PickupDesc", hover, "");
            h.colorLocked = Color.gray;
            h.colorNotFound = new Color(0.5f, 0.5f, 0.5f);
            h.colorFound = Color.white;
        });
        // The hover panel starts inactive, so its texts are not shown until something activates
        // it.
        hover.SetActive(false);
        // All three pointer components share this child and start disabled. Commands.Point needs
        // an enabled VRTK_UIPointer on an active object, so it reports "nothing to point at" until
        // one is enabled.
        var pointerHolder = Obj("CompendiumPointer", book);
        Add<UnlockCompendium>(book, u =>
        {
            // The Animator is added to the book itself inside the configure action.
            u.animo = Add<Animator>(book);
            u.pickupHoverInfos = hoverInfos;
            u.layoutItemGroup = layout.transform;
            u.prefabPickupImage = Prefabs.Get("compendium_pickup");
            u.soundBookOpen = Clip("book_open");
            u.straightPointerRenderer = Add<VRTK_StraightPointerRenderer>(pointerHolder, p => p.enabled = false);
            u.uIPointer = Add<VRTK_UIPointer>(pointerHolder, p => p.enabled = false);
            u.pointer = Add<VRTK_Pointer>(pointerHolder, p => p.enabled = false);
        });

        // NPCs: the herbalist and a guide, each with a speech bubble.
        var herbalist = Npc(home, "Herbalist", new Vector3(4, 0, -3), true, new[] { "WELCOME BACK, ADVENTURER.", "BRING ME HERBS FROM THE DUNGEON." });
        var guide = Npc(home, "Guide", new Vector3(2, 0, 6), false, new[] { "THE DUNGEON ENTRANCE IS BEHIND ME.", "BRING BACK ANCIENT COINS FOR THE SHOPS." });
        // The guide talks linearly (trigger for the next line); finishing raises the global progress.
        var guideBubble = guide.GetComponentInChildren<SpeechBubble>();
        // In linear mode a trigger press shows the next line. Restarting after leaving means each
        // visit begins from the first line.
        guideBubble.linearConfirmMode = true;
        guideBubble.restartLinearAfterLeave = true;
        // Finishing the guide's lines calls IncreaseGlobalProgress on the same bubble.
        guideBubble.eventOnFinish.AddListener(guideBubble.IncreaseGlobalProgress);

        // A global progress checker shows the herbalist only after the first progress step.
        var checkerGo = Obj("HerbalistProgressChecker", home);
        // Compares global progress with GREATEREQUAL against 1, controlling the herbalist object.
        // This checker is the only element of the returned array.
        var checker = Add<GlobalProgressChecker>(checkerGo, c => { c.value = 1; c.checkType = GlobalProgressChecker.CHECK_TYPE.GREATEREQUAL; c.objToDisableEnable = herbalist; });
        return new[] { checker };
    }

    static void ProgressShop(GameObject home, string name, Vector3 pos, string saveId, string[] items)
    {
        var shop = Obj(name, home, pos);
        // The bubble is linear and not a herbalist bubble.
        var bubble = SpeechBubbleFor(shop, name + "Bubble", new[] { "HOLD THE TRIGGER TO BUY." }, true, false);
        // Entered again and again: the text starts over on each visit.
        bubble.restartLinearAfterLeave = true;
        // The ProgressShop component sits on the shop's canvas, 1.6 up, not on the shop root.
        var canvas = Canvas(name + "Canvas", shop, new Vector3(0, 1.6f, 0));
        Add<ProgressShop>(canvas, p =>
        {
            p.speechbubble = bubble;
            p.progressItemList = items;
            // Each shop gets its own save id string.
            p.SAVE_ID = saveId;
            p.progressItemUI = Prefabs.Get("progress_item_ui");
            p.txtBuyInfo = TMP("BuyInfo", canvas, "");
            p.boughtUpgrade = Clip("bought_upgrade");
        });
    }

    static GameObject Npc(GameObject home, string name, Vector3 pos, bool herbalist, string[] texts)
    {
        var npc = Obj(name, home, pos);
        Art(npc);
        if (herbalist)
        {
            // The cast holds because SpeechBubbleFor adds a SpeechBubbleHerbalist when its last
            // argument is true. Both the masked and unmasked text fields receive the same array.
            var b = SpeechBubbleFor(npc, name + "Bubble", texts, false, true);
            ((SpeechBubbleHerbalist)b).textWithoutMask = texts;
            ((SpeechBubbleHerbalist)b).textsWithMask = texts;
        }
        else
        {
            SpeechBubbleFor(npc, name + "Bubble", texts, false, false);
        }
        return npc;
    }

    /// <summary>A speech bubble: a trigger sphere around it, a bubble transform and its text.</summary>
    public static SpeechBubble SpeechBubbleFor(GameObject parent, string name, string[] texts, bool linear, bool herbalist)
    {
        var go = Obj(name, parent, Vector3.zero);
        // A trigger sphere of radius 2 around the bubble root.
        Add<SphereCollider>(go, s => { s.radius = 2f; s.isTrigger = true; });
        // The bubble sits 2.2 above its parent.
        var bubble = Obj("Bubble", go, new Vector3(0, 2.2f, 0));
        var text = Add<TextMeshPro>(Obj("Text", bubble), t => t.text = "");
        var info = Obj("TriggerInfo", bubble);
        Add<TextMeshPro>(info, t => t.text = "PRESS TRIGGER");
        // One shared init, so both branches set the same fields. The herbalist branch forwards its
        // component to it as a SpeechBubble.
        Action<SpeechBubble> init = s =>
        {
            s.linearConfirmMode = linear;
            s.textsToPrint = texts;
            s.textMesh = text;
            s.bubble = bubble.transform;
            s.clackSound = Clip("clack");
            s.triggerInfo = info;
        };
        if (herbalist)
        {
            // Returned through the SpeechBubble return type, which Npc casts back.
            return Add<SpeechBubbleHerbalist>(go, s => init(s));
        }
        return Add<SpeechBubble>(go, init);
    }

    /// <summary>The dungeon map between floors: an area image per floor and the player marker.</summary>
    static DungeonMap BuildDungeonMap()
    {
        var root = Obj("DungeonMap", (Transform)null, DungeonMapPos);
        Ground(root, "DungeonMapFloor", Vector3.zero, new Vector3(8, 1, 8));
        var canvas = Canvas("DungeonMapCanvas", root, new Vector3(0, 1.6f, 1.5f));
        canvas.transform.localScale = Vector3.one * 0.01f; // a world-space canvas: 100 UI units a metre
        var floors = new[]
        {
            (CURRENT_FLOOR.OVERGROWN_DUNGEON_I, "OVERGROWN DUNGEON I"), (CURRENT_FLOOR.OVERGROWN_DUNGEON_II, "OVERGROWN DUNGEON II"),
            (CURRENT_FLOOR.SLIME_LAIR, "SLIME LAIR"), (CURRENT_FLOOR.WITHERED_DUNGEON_I, "WITHERED DUNGEON I"),
            (CURRENT_FLOOR.WITHERED_DUNGEON_II, "WITHERED DUNGEON II"), (CURRENT_FLOOR.NECROMANCERS_TOMB, "NECROMANCERS TOMB"),
            (CURRENT_FLOOR.INFERNAL_DUNGEON_I, "INFERNAL DUNGEON I"), (CURRENT_FLOOR.INFERNAL_DUNGEON_II, "INFERNAL DUNGEON II"),
            (CURRENT_FLOOR.MAGMA_CHAMBERS, "MAGMA CHAMBERS"),
        };
        var areas = new List<DungeonMap.DungeonArea>();
        for (int i = 0; i < floors.Length; i++)
        {
            // The sprite name comes from the lower-cased enum name, so SLIME_LAIR gives
            // area_slime_lair.
            var img = Image("Area " + floors[i].Item2, canvas, Sprite("area_" + floors[i].Item1.ToString().ToLower()));
            // Each area sits 60 UI units to the right of the last. The ninth, at i = 8, lands at
            // 480 units, which is 4.8 m at the 0.01 canvas scale.
            img.rectTransform.anchoredPosition = new Vector2(i * 60, 0);
            areas.Add(new DungeonMap.DungeonArea { name = floors[i].Item2, identifier = floors[i].Item1, imageOnMap = img });
        }
        var marker = Image("PlayerMarker", canvas, Sprite("player_marker"));
        var press = TMP("PressTriggerToContinue", canvas, "PRESS TRIGGER TO CONTINUE").gameObject;
        // The continue prompt starts hidden; DungeonMap receives it as pressTriggerToContinue.
        press.SetActive(false);
        return Add<DungeonMap>(root, d =>
        {
            // The areas keep the order of the floors table above.
            d.dungeonAreas = areas.ToArray();
            d.spriteNotEncountered = Sprite("area_not_encountered");
            d.colorNotEncounteredThisRun = new Color(0.5f, 0.5f, 0.5f);
            d.playerIndungeon = marker.rectTransform;
            d.generateSound = Clip("generate");
            d.pressTriggerToContinue = press;
        });
    }

    // ---- UI helpers ----

    public static GameObject UIObj(string name, GameObject parent, Vector3? pos = null)
    {
        var go = Obj(name, parent, pos);
        // Get is used rather than Add, so the object ends up with a RectTransform before any UI
        // component is added.
        Get<RectTransform>(go);
        return go;
    }

    public static GameObject Canvas(string name, GameObject parent, Vector3? pos = null)
    {
        var go = UIObj(name, parent, pos);
        Add<Canvas>(go);
        return go;
    }

    public static TextMeshProUGUI TMP(string name, GameObject parent, string text)
    {
        var go = UIObj(name, parent);
        return Add<TextMeshProUGUI>(go, t => t.text = text);
    }

    public static Text Text(string name, GameObject parent, string text)
    {
        var go = UIObj(name, parent);
        return Add<Text>(go, t => t.text = text);
    }

    public static Image Image(string name, GameObject parent, Sprite sprite)
    {
        var go = UIObj(name, parent);
        return Add<Image>(go, i => i.sprite = sprite);
    }

    /// <summary>A UI button on an object named name, with its label and click listener.</summary>
    public static Button Button(string name, GameObject parent, string label, UnityAction onClick, out TextMeshProUGUI labelText)
    {
        var go = UIObj(name, parent);
        // The button's background is an Image with the "button" sprite, added before the Button
        // component.
        Add<Image>(go, i => i.sprite = Sprite("button"));
        var b = Add<Button>(go);
        // The label is a TMP child named Label. Commands.Click can find the button by this text
        // when no object matches by name.
        labelText = TMP("Label", go, label);
        // A null onClick leaves the button with no listener.
        if (onClick != null)
        {
            b.onClick.AddListener(onClick);
        }
        return b;
    }

    public static Button Button(string name, GameObject parent, string label, UnityAction onClick)
    {
        TextMeshProUGUI t;
        // This overload calls the first one and drops the label text.
        return Button(name, parent, label, onClick, out t);
    }
}
