// The start: world templates: grounds, ceilings, walls, doors and the building blocks rooms name.
#pragma warning disable CS0612, CS0618 // the game marks some classes obsolete; the scene still holds them
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using VRTK;
using static Kit;
using Cat = WorldGeneratorEvolved.BuildingBlockCategory;

public static partial class Prefabs
{
    /// <summary>Building block identifiers (notes/SCENE_NAMES.md); template "block_ID" for each.</summary>
    public static readonly (string id, Cat cat)[] BlockIds =
    {
        ("spawn_entrance_dungeon", Cat.SPECIAL), ("floor_exit", Cat.SPECIAL), ("boss_door", Cat.SPECIAL), ("boss_activator", Cat.SPECIAL),
        ("boss_killerplant", Cat.MOBS), ("boss_maggot", Cat.MOBS), ("boss_waves", Cat.MOBS), ("wave_spawn", Cat.SPECIAL),
        ("challenge_room", Cat.SPECIAL), ("unlock_item", Cat.ITEMS),
        ("shopkeeper", Cat.SPECIAL), ("shop_stand", Cat.ITEMS), ("blackmarket", Cat.SPECIAL), ("sacrifice_statue", Cat.SPECIAL),
        ("chest", Cat.ITEMS), ("chest_locked", Cat.ITEMS), ("item_spawn", Cat.ITEMS), ("potion_spawn", Cat.ITEMS), ("random_item", Cat.ITEMS),
        ("fair_upgrade", Cat.ITEMS), ("start_item", Cat.ITEMS), ("coin_spawner", Cat.ITEMS), ("pickup_spawner", Cat.ITEMS),
        ("sword_in_ground", Cat.ITEMS), ("key", Cat.ITEMS), ("bomb", Cat.ITEMS), ("food", Cat.ITEMS), ("potion_health", Cat.ITEMS),
        ("ancient_coin", Cat.ITEMS), ("upgrade_orb", Cat.ITEMS),
        ("door", Cat.PROPS), ("prison_door", Cat.PROPS), ("spikes", Cat.PROPS), ("fire_trap", Cat.PROPS), ("turret", Cat.PROPS),
        ("icicle", Cat.PROPS), ("shooting_trap", Cat.PROPS), ("pressure_plate", Cat.PROPS), ("receiver_kill", Cat.PROPS),
        ("receiver_spikes", Cat.PROPS), ("receiver_shoot", Cat.PROPS), ("break_wall", Cat.WALLSNCEIL), ("wood_barricade", Cat.PROPS),
        ("chandelier", Cat.DECO), ("moving_wall", Cat.WALLSNCEIL), ("grass", Cat.DECO), ("water", Cat.PROPS), ("void_clearer", Cat.SPECIAL),
        ("push_back", Cat.SPECIAL), ("torch", Cat.DECO), ("pot", Cat.DECO), ("barrel", Cat.DECO), ("crate", Cat.DECO),
        ("floor_stone", Cat.WALLSNCEIL), ("pillar", Cat.WALLSNCEIL), ("pit4", Cat.WALLSNCEIL), ("rubble", Cat.DECO),
        ("chain", Cat.DECO), ("arc", Cat.WALLSNCEIL),
    };

    /// <summary>A block template; markers keep the DontOptimizeCombine tag so the clean-up keeps them.</summary>
    static GameObject B(string id, string tag = null, string layer = null)
    {
        // The block name is "block_" plus the id. That is the name later code passes to Get, as in
        // Get("block_boss_door") and Get("block_pot").
        return P("block_" + id, tag, layer);
    }

    /// <summary>A solid static prop with blank art (layer Static).</summary>
    static GameObject Prop(string id, Vector3 size, string tag = null)
    {
        // Props always go on the Static layer. Their box is centred at size.y / 2 so they stand on
        // the pivot, and they use the stone material and the mesh named by the id.
        var g = B(id, tag, "Static");
        Box(g, size, false, new Vector3(0, size.y / 2, 0)).sharedMaterial = PhysMat("stone");
        Art(g, Mesh(id));
        return g;
    }

    /// <summary>A breakable prop (a LivingBase that drops coins).</summary>
    static GameObject Breakable(string id, Vector3 size, int health)
    {
        // Breakables are tagged DestroyProp and use wood for both the collider and hit impacts.
        var g = B(id, "DestroyProp");
        Body(g, true, false);
        Box(g, size, false, new Vector3(0, size.y / 2, 0)).sharedMaterial = PhysMat("wood");
        Art(g, Mesh(id));
        Add<LivingBase>(g, l => { l.maxHealth = health; l.health = health; l.destroyOnDeath = true; l.deathParticles = Get("effect_destroy"); l.hitImpactType = PhysMat("wood"); });
        // Unlike an enemy's guaranteed coins, a breakable drops 1 to 3 coins with probability 0.5.
        Add<DropTable>(g, d => d.dropEntries = new[] { Drop(Get("coin"), 0.5f, 1, 3) });
        return g;
    }

    /// <summary>The exit of a floor: closed until FloorCompleteHandler.SetOpen(true); walking in goes on.</summary>
    static GameObject Exit(GameObject parent, Vector3 pos)
    {
        // With no parent, the exit is the standalone block_floor_exit. Otherwise it is a
        // "FloorExit" child at pos. Both are tagged DontOptimizeCombine.
        var exit = parent == null ? B("floor_exit", "DontOptimizeCombine") : Obj("FloorExit", parent, pos, "DontOptimizeCombine");
        var open = Obj("ExitOpen", exit, Vector3.zero);
        Add<InteractGenerateDungeon>(open, i => { i.activateIfInHomeBase = false; i.generateSound = Clip("generate"); });
        // The open part's trigger is 1.5 by 2.5 by 1.5, centred at 1.25, so it rises from the
        // floor to 2.5. InteractGenerateDungeon sits on the same object.
        Box(open, new Vector3(1.5f, 2.5f, 1.5f), true, new Vector3(0, 1.25f, 0));
        Art(open, Mesh("exit_open"));
        var closed = Obj("ExitClosed", exit, Vector3.zero, null, "Static");
        // The closed part is a solid slab 0.2 thick on the Static layer, lying from y = 0 to 0.2.
        Box(closed, new Vector3(1.5f, 0.2f, 1.5f), false, new Vector3(0, 0.1f, 0));
        Art(closed, Mesh("exit_closed"));
        // FloorCompleteHandler holds both parts, which lets it switch between the open and closed
        // states.
        Add<FloorCompleteHandler>(exit, f => { f.openPart = open; f.closedPart = closed; });
        return exit;
    }

    /// <summary>The boss activator: a trigger tagged BossActivator (BossDoor and the bosses listen to it).</summary>
    static TriggerEnterActivator Activator(GameObject parent, string bossName)
    {
        // Without a parent this becomes the standalone boss_activator block. Otherwise it is a
        // child named BossActivator. Either way it is tagged BossActivator.
        var a = parent == null ? B("boss_activator", "BossActivator") : Obj("BossActivator", parent, Vector3.zero, "BossActivator");
        // The trigger is 6 by 3 by 6, centred 1.5 up, covering the floor to a height of 3 around
        // the block.
        Box(a, new Vector3(6, 3, 6), true, new Vector3(0, 1.5f, 0));
        // The component is returned so a boss block can wire it, as the plant and the waves do.
        return Add<TriggerEnterActivator>(a, t => { t.bossName = bossName; t.bossSpawnedSound = Clip("boss_spawned"); });
    }

    /// <summary>
    /// Ground, ceiling, wall and doorway templates are built first, then every building block. Some
    /// blocks look up enemy and item templates by name, such as "enemy_walker", "sword" and
    /// "potion_health", so those must already exist.
    /// </summary>
    static void Blocks()
    {
        // Grounds (layer Ground, top at y = 0), ceilings, walls (layer Static, a bottom marker child), doors.
        foreach (var g in new[] { "stone", "wood", "grass", "water", "pit" })
        {
            // Ground templates have no tag and use the Ground layer.
            var go = P("ground_" + g, null, "Ground");
            // The pit gets no collider, so it offers nothing to stand on.
            if (g != "pit")
            {
                // A box 4 by 0.5 by 4 centred at -0.25 spans y from -0.5 to 0, putting the
                // walkable top at 0. Water uses the stone physics material.
                Box(go, new Vector3(4, 0.5f, 4), false, new Vector3(0, -0.25f, 0)).sharedMaterial = PhysMat(g == "water" ? "stone" : g);
            }
            Add<MeshFilter>(go, m => m.sharedMesh = FlatMesh("ground_" + g, 4, 4));
            Add<MeshRenderer>(go);
            Add<MaterialOnGenerationChange>(go);
            if (g == "water")
            {
                Add<Water>(go, w => { w.waterSpeedX = 0.5f; w.waterSpeedY = 0.3f; });
            }
        }
        // Ceilings are a mesh and renderer only, with no collider.
        foreach (var c in new[] { "stone", "wood" })
        {
            var go = P("ceiling_" + c, null, "Static");
            Add<MeshFilter>(go, m => m.sharedMesh = FlatMesh("ceiling_" + c, 4, 4));
            Add<MeshRenderer>(go);
        }
        // This yields wall4_stone, wall8_stone, wall4_wood and wall8_wood.
        foreach (var (w, h) in new[] { ("stone", 4), ("stone", 8), ("wood", 4), ("wood", 8) })
        {
            var go = P("wall" + h + "_" + w, null, "Static");
            Add<MeshFilter>(go, m => m.sharedMesh = WallMesh("wall" + h, 4, h));
            Add<MeshRenderer>(go);
            // h / 2f is float division, so a wall of height 4 is centred at 2 and spans 0 to 4. It
            // is 0.25 thick.
            Box(go, new Vector3(4, h, 0.25f), false, new Vector3(0, h / 2f, 0)).sharedMaterial = PhysMat(w);
            Art(Obj("BottomMarker", go, new Vector3(0, 0, 0.3f)), Mesh("wall_bottom"));
        }
        var doorway = P("doorway", null, "Static");
        Add<MeshFilter>(doorway, m => m.sharedMesh = Mesh("doorway"));
        Add<MeshRenderer>(doorway);
        // A challenge room's doorway: its bar (tag ChallengeDoor) waits below ground until ChallengeRoom raises it.
        var challengeDoor = P("challenge_doorway", null, "Static");
        Add<MeshFilter>(challengeDoor, m => m.sharedMesh = Mesh("doorway"));
        Add<MeshRenderer>(challengeDoor);
        // The bar starts 3 below its doorway. Its 3-tall box, centred 1.5 up, spans y from -3 to
        // 0, just under the floor, until it is raised.
        var bar = Obj("ChallengeDoor", challengeDoor, new Vector3(0, -3, 0), "ChallengeDoor", "Static");
        Box(bar, new Vector3(4, 3, 0.25f), false, new Vector3(0, 1.5f, 0));
        Art(bar, Mesh("challenge_door"));
        var doorCube = P("door_cube");
        // door_cube is a 0.5 trigger cube with a mesh.
        Box(doorCube, new Vector3(0.5f, 0.5f, 0.5f), true);
        Art(doorCube, Mesh("door_cube"));

        // The generator's enemy marker: child 0 and 1 are editor-only visuals, removed outside the modder.
        // Clickable in the room editor (its collider goes in the game); the marker's top takes the editor's ray.
        var esp = P("enemy_spawn_position", "ModdingClickable", "Static");
        // The 0.5 by 1 by 0.5 trigger stands on the floor, 1 tall, centred 0.5 up.
        Box(esp, new Vector3(0.5f, 1f, 0.5f), true, new Vector3(0, 0.5f, 0));
        Art(Obj("EditorMarker", esp), FlatMesh("enemy_marker", 0.5f, 0.5f, 1f));
        Add<TextMeshPro>(Obj("EditorInfo", esp, new Vector3(0, 1.2f, 0)));
        // The marker spawns one enemy, with chance 1, once the player is within 13.
        Add<EnemySpawnPosition>(esp, e => { e.distanceUntilSpawn = 13f; e.amount = 1; e.chanceToSpawn = 1f; });

        // ---- special ----
        B("spawn_entrance_dungeon", "DontOptimizeCombine");
        // With no parent and a zero position this is the standalone block_floor_exit.
        Exit(null, Vector3.zero);
        var bossDoor = Prop("boss_door", new Vector3(4, 3, 0.25f));
        Add<Animator>(bossDoor);
        // Besides the solid door from Prop, a 2-deep trigger covers the doorway.
        Box(bossDoor, new Vector3(4, 3, 2), true, new Vector3(0, 1.5f, 0));
        Add<BossDoor>(bossDoor, b => b.soundOpen = Clip("door_open"));
        // The door is fetched by the name B gave it, block_boss_door, and retagged. Prop passes no
        // tag, so the tag is set here instead.
        Get("block_boss_door").tag = "DontOptimizeCombine";
        // This is the standalone boss_activator block, with no boss name of its own.
        Activator(null, "");

        // Killer plant: activator, exit, head, potions; the exit opens on its death.
        // The plant is a child: it scales itself to nothing until the fight, its trigger and exit must not.
        var plantBlock = B("boss_killerplant", "DontOptimizeCombine");
        var plantAct = Activator(plantBlock, "KILLER PLANT");
        // The plant's exit sits 6 behind the block and opens through the FloorCompleteHandler the
        // plant holds.
        var plantExit = Exit(plantBlock, new Vector3(0, 0, -6));
        var plant = Obj("Killerplant", plantBlock, Vector3.zero, "Enemy");
        Body(plant, true, false);
        // The plant collides through a mesh collider built from a 1 by 1 WallMesh.
        Add<MeshCollider>(plant, m => m.sharedMesh = WallMesh("killerplant_collider", 1, 1));
        Art(plant, Mesh("killerplant"));
        Add<Animator>(plant);
        // The head follows a bone of the plant in position only, so it turns toward the player on its own.
        var headBone = Obj("HeadBone", plant, new Vector3(0, 2, 0), "DontOptimizeCombine");
        // The head is a child of the block, not of the plant, so the plant's own scaling and
        // turning do not pass to it through the hierarchy.
        var headGo = Obj("Head", plantBlock, new Vector3(0, 2, 0));
        var headShoot = Obj("ShootPos", headGo, new Vector3(0, 0, 0.5f), "DontOptimizeCombine");
        Add<LookAtPlayer>(headGo, l => l.distanceToBeginLooking = 20f);
        var head = Add<BossKillerplantHead>(headGo, h => { h.positionToFollow = headBone.transform; h.shootPos = headShoot.transform; h.spitParticles = Add<ParticleSystem>(Obj("Spit", headGo)); h.spitDamageObject = Get("projectile_spit"); h.soundSpitting = Clip("spit"); });
        // The three potion spots have x = i - 1, which gives -1, 0 and 1. They sit 0.5 up and 2
        // behind the block.
        var potionPos = Enumerable.Range(0, 3).Select(i => Obj("PotionPos" + i, plantBlock, new Vector3(i - 1, 0.5f, -2), "DontOptimizeCombine").transform).ToArray();
        var upgradeTable = Obj("UpgradeTable", plantBlock, new Vector3(0, 0, -4));
        // The upgrade table starts inactive and is handed to the plant as upgradeTable.
        upgradeTable.SetActive(false);
        Add<BossKillerplant>(plant, k =>
        {
            // destroyOnDeath is false, so the plant stays in the scene after it dies.
            k.maxHealth = 100; k.health = 100; k.showHitSplashs = true; k.destroyOnDeath = false; k.hitImpactType = PhysMat("flesh");
            k.floorCompleteHandler = plantExit.GetComponent<FloorCompleteHandler>();
            k.leafAnimators = new[] { Add<Animator>(Obj("Leaf", plant)) };
            k.animatorPlant = plant.GetComponent<Animator>();
            k.projectileHoming = Get("projectile_homing");
            k.shootPos = headShoot.transform;
            k.bossActivator = plantAct;
            k.upgradeTable = upgradeTable;
            k.killerHead = head;
            k.leavesComingUpParticles = Add<ParticleSystem>(Obj("Leaves", plant));
            k.potionSpawnPositions = potionPos;
            k.potionToSpawn = Get("potion_health");
        });

        // Maggot boss.
        // The maggot is a child: it moves to its dig-up points, which must stay put.
        var maggotBlock = B("boss_maggot", "DontOptimizeCombine");
        Activator(maggotBlock, "MAGGOT");
        Exit(maggotBlock, new Vector3(0, 0, -6));
        // The name added here is block_boss_maggot.
        _spawnable.Add(maggotBlock.name); // no room holds it: the console spawns it
        var maggot = Obj("Maggot", maggotBlock, Vector3.zero, "Enemy");
        Body(maggot, true, false);
        Box(maggot, new Vector3(1.5f, 1, 3), false, new Vector3(0, 0.5f, 0));
        Box(maggot, new Vector3(2f, 1.5f, 3.5f), true, new Vector3(0, 0.5f, 0));
        Art(maggot);
        var spit = Obj("SpitPos", maggot, new Vector3(0, 0.8f, 1.5f), "DontOptimizeCombine");
        Add<BossMaggot>(maggot, m =>
        {
            m.maxHealth = 80; m.health = 80; m.touchDamage = 1; m.showHitSplashs = true; m.hitImpactType = PhysMat("flesh");
            // The four dig-up points are children of the block, at the corners (-3,-3), (3,-3),
            // (-3,3) and (3,3) for i from 0 to 3.
            m.digUpPositions = Enumerable.Range(0, 4).Select(i => Obj("DigUp" + i, maggotBlock, new Vector3(i % 2 == 0 ? -3 : 3, 0, i < 2 ? -3 : 3), "DontOptimizeCombine").transform).ToArray();
            m.digParticles = Add<ParticleSystem>(Obj("Dig", maggot));
            m.bossAnimator = Add<Animator>(maggot);
            m.minDistanceFromPlayerOnDigUp = 3f;
            // Minions are the walker template, so the enemies must be built before this block.
            m.maggotMinionToSpawn = Get("enemy_walker");
            m.bulletToSpit = Get("projectile_spit");
            m.spitPos = spit.transform;
        });

        // Enemy waves: each wave waits for its enemies' deaths; the exit opens after the last.
        var waves = B("boss_waves", "DontOptimizeCombine");
        var wavesAct = Activator(waves, "ENEMY WAVES");
        Exit(waves, new Vector3(0, 0, -6));
        Art(waves);
        // The wave spawns use the same four corners, 3 out from the centre.
        for (int i = 0; i < 4; i++)
        {
            var sp = Obj("WaveSpawn" + i, waves, new Vector3(i % 2 == 0 ? -3 : 3, 0, i < 2 ? -3 : 3));
            Add<ParticleSystemRenderer>(sp);
            Add<WaveSpawnPos>(sp);
        }
        Add<BossEnemyWaves>(waves, b =>
        {
            b.triggerEnterActivator = wavesAct;
            b.spawnSound = Clip("spawn");
            // Each inner array becomes one wave's possibilities. For wavesOD, the first wave is
            // walker or jumper and the second skeleton or slime.
            b.wavesOD = Waves(new[] { "enemy_walker", "enemy_jumper" }, new[] { "enemy_skeleton", "enemy_slime" });
            b.wavesWD = Waves(new[] { "enemy_skeleton", "enemy_bat" }, new[] { "enemy_champion", "enemy_humanoid" });
        });
        var ws = B("wave_spawn", "DontOptimizeCombine");
        Add<ParticleSystemRenderer>(ws);
        Add<WaveSpawnPos>(ws);

        var challenge = B("challenge_room", "DontOptimizeCombine");
        // The challenge trigger is 4 by 3 by 4 and rests on the floor.
        Box(challenge, new Vector3(4, 3, 4), true, new Vector3(0, 1.5f, 0));
        Add<ChallengeRoom>(challenge, c =>
        {
            c.spawnSound = Clip("spawn");
            c.doorCloseSound = Clip("door_close");
            // There is one possible set, with probability 1. It has two waves: a walker at +2 x
            // and a jumper at -2 x, then a skeleton at +2 z.
            c.possibleWaves = new[]
            {
                new ChallengeRoom.PossibleWave { probability = 1f, waveInfos = new[]
                {
                    new ChallengeRoom.WaveInfo { waveEntries = new[] { new ChallengeRoom.WaveInfoEntry { offsetToSpawn = new Vector3(2, 0, 0), enemy = Get("enemy_walker") }, new ChallengeRoom.WaveInfoEntry { offsetToSpawn = new Vector3(-2, 0, 0), enemy = Get("enemy_jumper") } } },
                    new ChallengeRoom.WaveInfo { waveEntries = new[] { new ChallengeRoom.WaveInfoEntry { offsetToSpawn = new Vector3(0, 0, 2), enemy = Get("enemy_skeleton") } } },
                } },
            };
        });
        FairUpgrade(B("unlock_item", "DontOptimizeCombine"));

        // ---- shop ----
        var keeper = B("shopkeeper", "Enemy");
        // The shopkeeper's body is a solid 0.6 by 1.8 by 0.6 box standing on the floor.
        Body(keeper, true, false);
        Box(keeper, new Vector3(0.6f, 1.8f, 0.6f), false, new Vector3(0, 0.9f, 0));
        Art(keeper);
        Art(Obj("ShopkeeperMarker", keeper, Vector3.zero, "Shopkeeper")); // the tagged model: a bare object would be cleaned up by the generator
        Add<LivingBase>(keeper, l => { l.maxHealth = 30; l.health = 30; l.showHitSplashs = true; l.destroyOnDeath = true; l.hitImpactType = PhysMat("flesh"); });
        // Each death of the shopkeeper adds 0.5 to the shop discount.
        Add<Shopkeeper>(keeper, s => s.shopDiscountIncreaseOnDeath = 0.5f);
        // The shopkeeper always drops 5 to 10 coins.
        Add<DropTable>(keeper, d => d.dropEntries = new[] { Drop(Get("coin"), 1f, 5, 10) });
        HomeBase.SpeechBubbleFor(keeper, "ShopkeeperBubble", new[] { "WELCOME! TOUCH AN ITEM AND PULL THE TRIGGER TO BUY." }, false, false);
        var stand = Prop("shop_stand", new Vector3(0.6f, 1f, 0.6f));
        // The price label floats 1.3 up, above the 1-tall stand.
        var price = Add<TextMesh>(Obj("Price", stand, new Vector3(0, 1.3f, 0)));
        var standTable = Add<DropTables>(stand, d => d.entries = DropTableEntries());
        // This stand applies the shop discount. The blackmarket stand turns it off and is marked
        // as the secret shop.
        Add<BuyItem>(stand, b => { b.dropTable = standTable; b.priceOfItem = price; b.buySound = Clip("buy"); b.useShopDiscount = true; });
        var black = B("blackmarket", "Enemy");
        Art(black);
        Body(black, true, false);
        Box(black, new Vector3(0.6f, 1.8f, 0.6f), false, new Vector3(0, 0.9f, 0));
        Add<LivingBase>(black, l => { l.maxHealth = 30; l.health = 30; l.showHitSplashs = true; l.destroyOnDeath = true; l.hitImpactType = PhysMat("flesh"); });
        // The blackmarket's stand is a child 1 unit to the side, with a trigger rather than a
        // solid box.
        var blackStand = Obj("Stand", black, new Vector3(1, 0, 0));
        Box(blackStand, new Vector3(0.6f, 1f, 0.6f), true, new Vector3(0, 0.5f, 0));
        var blackPrice = Add<TextMesh>(Obj("Price", blackStand, new Vector3(0, 1.3f, 0)));
        var blackTable = Add<DropTables>(blackStand, d => d.entries = DropTableEntries());
        Add<BuyItem>(blackStand, b => { b.dropTable = blackTable; b.priceOfItem = blackPrice; b.buySound = Clip("buy"); b.useShopDiscount = false; b.isSecretShop = true; });
        Add<ShopkeeperBlackmarket>(black, s => { s.buyareas = new[] { blackStand }; s.witherParticles = new ParticleSystem[0]; });
        var statue = Prop("sacrifice_statue", new Vector3(1, 2, 1));
        // Besides its solid 1 by 2 by 1 body, the statue has a 2 by 2 by 2 trigger around it.
        Box(statue, new Vector3(2, 2, 2), true, new Vector3(0, 1, 0));
        var statueText = Obj("TextInfo", statue, new Vector3(0, 2.2f, 0));
        Add<TextMeshPro>(statueText, t => t.text = "PRESS BOTH TRIGGERS TO SACRIFICE");
        Add<SacrificeStatue>(statue, s =>
        {
            // The first entry needs at least 1 sacrifice and offers a health potion or a key. The
            // second needs 3 and offers a fair upgrade.
            s.sacrificeEntries = new[]
            {
                new SacrificeStatue.SacrificeEntry { minTimesToSacrifice = 1, randItems = new[] { Get("potion_health"), Get("key") } },
                new SacrificeStatue.SacrificeEntry { minTimesToSacrifice = 3, randItems = new[] { Get("fair_upgrade") } },
            };
            s.textInfo = statueText;
            s.sacrificeSound = Clip("sacrifice");
            s.spawnItemSound = Clip("spawn_item");
            s.sacrificeParticles = Add<ParticleSystem>(Obj("Particles", statue));
        });

        // ---- items ----
        var chestGo = ChestBlock("chest", false);
        ChestBlock("chest_locked", true);
        var itemSpawn = B("item_spawn", "DontOptimizeCombine");
        var isTable = Add<DropTables>(itemSpawn, d => d.entries = DropTableEntries());
        Add<ItemSpawn>(itemSpawn, s => { s.dropTable = isTable; s.spawnProbability = 1f; });
        // Each potion name is resolved with Get to that template's ItemBase, so all five templates
        // must already exist.
        Add<PotionSpawn>(B("potion_spawn", "DontOptimizeCombine"), s => { s.spawnProbability = 1f; s.potionList = new[] { "potion_health", "potion_levitation", "potion_rage", "potion_focus", "potion_vision" }.Select(n => Get(n).GetComponent<ItemBase>()).ToArray(); });
        Add<RandomItemSpawner>(B("random_item", "DontOptimizeCombine"), r =>
        {
            r.dropPositions = new[] { new RandomItemSpawner.DropPosition { offset = Vector3.up * 0.5f, spawnProbability = 1f } };
            // Each of the three items has probability 0.5.
            r.dropEntries = new[] { new RandomItemSpawner.DropEntry { item = Get("potion_health"), probability = 0.5f }, new RandomItemSpawner.DropEntry { item = Get("key"), probability = 0.5f }, new RandomItemSpawner.DropEntry { item = Get("bomb"), probability = 0.5f } };
        });
        // No separate block is built. The name block_fair_upgrade is pointed at the fair_upgrade
        // template.
        _all["block_fair_upgrade"] = Get("fair_upgrade");
        var startItem = B("start_item", "DontOptimizeCombine");
        var startObj = Obj("Item", startItem);
        // The item is a child of the start block, and StartRoomItemSpawn watches that same child.
        FairUpgrade(startObj);
        Add<StartRoomItemSpawn>(startItem, s => s.objToWatch = startObj);
        // The spawner releases 5 coins with a spit-out force of 2.
        Add<CoinSpawner>(B("coin_spawner", "DontOptimizeCombine"), c => { c.coinPrefab = Get("coin"); c.amount = 5; c.spitOutForce = 2f; });
        var pickupSpawner = B("pickup_spawner", "DontOptimizeCombine");
        var psTable = Add<DropTables>(pickupSpawner, d => d.entries = DropTableEntries());
        Add<PickupSpawner>(pickupSpawner, p => { p.dropTables = new[] { psTable }; p.spawnOffset = Vector3.up * 0.5f; });
        // Only the sword, golden hammer and thunder blade are listed. Their ItemBase components
        // come from the templates built by Weapons.
        Add<SwordInGroundSpawner>(B("sword_in_ground", "DontOptimizeCombine"), s => { s.spawnList = new[] { Get("sword").GetComponent<ItemBase>(), Get("golden_hammer").GetComponent<ItemBase>(), Get("thunder_blade").GetComponent<ItemBase>() }; s.probability = 1f; });
        foreach (var (id, item) in new[] { ("key", "key"), ("bomb", "bomb"), ("food", "food_apple"), ("potion_health", "potion_health"), ("ancient_coin", "ancient_coin") })
        {
            // The food block maps to food_apple. The other four names map to the item of the same
            // name.
            _all["block_" + id] = Get(item); // the block is the item itself
        }
        var orb = B("upgrade_orb", "DontOptimizeCombine");
        var orbBg = Obj("Background", orb);
        Add<SpriteRenderer>(orbBg);
        Add<SpriteRenderer>(Obj("Item", orbBg));
        Add<UpgradeOrb>(orb, u =>
        {
            // An orb costs 5. Its title and description are separate TextMesh children.
            u.price = 5;
            u.textTitle = Add<TextMesh>(Obj("Title", orb));
            Add<MeshRenderer>(u.textTitle.gameObject);
            u.textDesc = Add<TextMesh>(Obj("Desc", orb));
            Add<MeshRenderer>(u.textDesc.gameObject);
            u.lockedBGSprite = Sprite("orb_locked");
            u.unlockedBGSprite = Sprite("orb_unlocked");
            u.boughtBGSprite = Sprite("orb_bought");
        });

        // ---- world objects ----
        var door = B("door", "DontOptimizeCombine", "Static");
        // The activator is a child of the door. Its trigger is 2 by 3 by 2, centred 1.5 up.
        var doorAct = Add<DoorPropRoomActivator>(Obj("Activator", door), a => a.openSound = Clip("door_open"));
        // The leaf is the activator's child 0, the part it swings.
        var doorLeaf = Obj("DoorLeaf", doorAct.gameObject);
        Art(doorLeaf);
        Box(doorAct.gameObject, new Vector3(2, 3, 2), true, new Vector3(0, 1.5f, 0));
        // The closed collider is a solid 4 by 3 by 0.25 box across the doorway.
        var doorClosed = Box(door, new Vector3(4, 3, 0.25f), false, new Vector3(0, 1.5f, 0));
        doorClosed.enabled = false; // the door stands open (DoorIngameObj.OpenDoor's state)
        // The first mesh is door_open, matching the disabled closed collider. DoorIngameObj
        // receives this MeshFilter to swap meshes.
        var doorMf = Art(door, Mesh("door_open"));
        Add<DoorIngameObj>(door, d => { d.closedMesh = Mesh("door_closed"); d.openedMesh = Mesh("door_open"); d.doorObj = doorLeaf; d.doorActivator = doorAct; d.closedCollider = doorClosed; d.meshFilter = doorMf; d.setActiveOnClose = new GameObject[0]; });

        // The door hangs under its frame (the block), which is where its hinge pivots.
        var prison = Obj("Door", B("prison_door", "DontOptimizeCombine"));
        // The lock is a child of the swinging door, at (0.5, 1, 0), so it moves with the door.
        var prisonLockGo = Obj("Lock", prison, new Vector3(0.5f, 1, 0));
        Body(prisonLockGo, true, false);
        Box(prisonLockGo, new Vector3(0.15f, 0.15f, 0.1f));
        Add<VRTK_InteractableObject>(prisonLockGo, i => i.isUsable = true);
        // The lock has 1 health and is destroyed when it dies.
        Add<LivingBase>(prisonLockGo, l => { l.maxHealth = 1; l.health = 1; l.destroyOnDeath = true; });
        var prisonLockInst = Add<Lock>(prisonLockGo, l => { l.displayName = "LOCK"; l.displayDesc = "USE A KEY"; l.destroyParticles = Get("effect_destroy"); l.cantUnlockSound = Clip("locked"); l.unlockSound = Clip("unlock"); });
        Body(prison, false, true);
        Add<HingeJoint>(prison);
        Box(prison, new Vector3(2, 3, 0.2f), false, new Vector3(0, 1.5f, 0));
        // A second, identical 2 by 3 by 0.2 box sits on its own child and becomes
        // PrisonDoor.closedCollider.
        var prisonClosed = Obj("ClosedCollider", prison);
        Box(prisonClosed, new Vector3(2, 3, 0.2f), false, new Vector3(0, 1.5f, 0));
        Add<PrisonDoor>(prison, p => { p.correspondingLock = prisonLockInst; p.closedCollider = prisonClosed; });

        var spikes = B("spikes", "DontOptimizeCombine");
        var spikeDmg = Obj("SpikeDamage", spikes);
        // The spike trigger is 3.5 by 0.5 by 3.5 and lies on the floor from y = 0 to 0.5. Spikes
        // holds it as dmgCollider.
        var spikeCol = Box(spikeDmg, new Vector3(3.5f, 0.5f, 3.5f), true, new Vector3(0, 0.25f, 0));
        Add<DamageArea>(spikeDmg, d => d.damage = 1);
        Art(spikeDmg, Mesh("spikes"));
        Add<Spikes>(spikes, s => { s.dmgCollider = spikeCol; s.soundSpikesUp = Clip("spikes_up"); s.soundSpikesDown = Clip("spikes_down"); });

        var fire = B("fire_trap", "DontOptimizeCombine");
        Add<AudioSource>(fire);
        var fireDmg = Obj("FireDamage", fire);
        // The fire's reach is centred 1.5 ahead and 3 long, so it covers z from 0 to 3 in front of
        // the trap, at heights 0.25 to 0.75.
        var fireCol = Box(fireDmg, new Vector3(0.5f, 0.5f, 3f), true, new Vector3(0, 0.5f, 1.5f));
        Add<DamageArea>(fireDmg, d => { d.damage = 1; d.attacktype = ATTACKTYPE.FIRE; });
        Add<FireShootingTrap>(fire, f => { f.particles = Add<ParticleSystem>(Obj("Particles", fire)); f.damageCollider = fireCol; f.lights = new GameObject[0]; });

        var turret = Prop("turret", new Vector3(0.6f, 1, 0.6f));
        Body(turret, true, false);
        // The four shoot points sit at height 0.5 and 0.5 out along forward, right, back and left,
        // named ShootPos0 to ShootPos3. The turret fires every 3 seconds at speed 3.
        Add<Turret>(turret, t => { t.spawnPoses = new[] { Vector3.forward, Vector3.right, Vector3.back, Vector3.left }.Select((d, i) => Obj("ShootPos" + i, turret, new Vector3(0, 0.5f, 0) + d * 0.5f, "DontOptimizeCombine")).ToArray(); t.shootIntervallInSecs = 3f; t.shootBullet = Get("projectile"); t.bulletSpeed = 3f; });

        var icicle = B("icicle", "DontOptimizeCombine");
        Body(icicle, true, false);
        // The icicle's 0.6-tall box is centred 2.6 up, so it hangs from y = 2.3 to 2.9.
        Box(icicle, new Vector3(0.2f, 0.6f, 0.2f), false, new Vector3(0, 2.6f, 0));
        Art(icicle, Mesh("icicle"));
        Add<Icicle>(icicle);

        var shooting = Prop("shooting_trap", new Vector3(0.5f, 0.5f, 0.5f));
        // Its nozzle, 1 up, shoots along its right at the player in the trigger there.
        var nozzle = Obj("Nozzle", shooting, new Vector3(0, 1, 0));
        // The 8 by 2 by 1 trigger is centred 4 along x, so it reaches from the nozzle 8 units to
        // its right.
        Box(nozzle, new Vector3(8, 2, 1), true, new Vector3(4, 0, 0));
        Add<ShootingTrap>(nozzle, s => { s.shootInterval = 2f; s.shootSpeed = 3f; s.bulletToShoot = Get("projectile"); });

        // A plate that kills (opens) the gate 2 units ahead of it.
        var plate = B("pressure_plate", "DontOptimizeCombine");
        var gate = Obj("Gate", plate, new Vector3(0, 0, 2));
        Box(gate, new Vector3(2, 3, 0.3f), false, new Vector3(0, 1.5f, 0));
        Art(gate, Mesh("gate"));
        // The gate has 1 health, is flagged invincible and is destroyed on death. It is the kill
        // receiver's only target, killed after 0.5.
        var gateLiving = Add<LivingBase>(gate, l => { l.maxHealth = 1; l.health = 1; l.invincible = true; l.destroyOnDeath = true; });
        var plateKill = Obj("ReceiverKill", plate);
        Plate(plate, Add<ButtonReceiverKill>(plateKill, r => { r.timeToKill = 0.5f; r.livingBases = new[] { gateLiving }; }));
        // The standalone receiver_kill starts with an empty list of targets.
        Add<ButtonReceiverKill>(B("receiver_kill", "DontOptimizeCombine"), r => { r.timeToKill = 0.5f; r.livingBases = new LivingBase[0]; });
        // A plate that turns off the spikes 2 units ahead for good.
        var recvSpikes = B("receiver_spikes", "DontOptimizeCombine");
        var rsSpikes = Obj("Spikes", recvSpikes, new Vector3(0, 0, 2));
        var rsDmg = Obj("SpikeDamage", rsSpikes);
        // This spike trigger is 3 by 0.5 by 3, a little smaller than the standalone spikes block.
        var rsCol = Box(rsDmg, new Vector3(3, 0.5f, 3), true, new Vector3(0, 0.25f, 0));
        Add<DamageArea>(rsDmg, d => d.damage = 1);
        Art(rsDmg, Mesh("spikes"));
        var rsS = Add<Spikes>(rsSpikes, s => { s.dmgCollider = rsCol; s.soundSpikesUp = Clip("spikes_up"); s.soundSpikesDown = Clip("spikes_down"); });
        // The receiver sits on the block itself, and the plate is added as a child of the same
        // block.
        Plate(recvSpikes, Add<ButtonReceiverSpikes>(recvSpikes, r => r.spikes = new[] { rsS }));
        // A plate that makes the fire trap beside it shoot while pressed.
        var recvShoot = B("receiver_shoot", "DontOptimizeCombine");
        // The receiver's fire trap sits 1 to the side and shoots continuously, unlike the
        // standalone fire_trap.
        var rfTrap = Obj("FireTrap", recvShoot, new Vector3(1, 0, 0));
        Add<AudioSource>(rfTrap);
        var rfDmg = Obj("FireDamage", rfTrap);
        var rfCol = Box(rfDmg, new Vector3(0.5f, 0.5f, 3f), true, new Vector3(0, 0.5f, 1.5f));
        Add<DamageArea>(rfDmg, d => { d.damage = 1; d.attacktype = ATTACKTYPE.FIRE; });
        var rfT = Add<FireShootingTrap>(rfTrap, f => { f.continuousShoot = true; f.particles = Add<ParticleSystem>(Obj("Particles", rfTrap)); f.damageCollider = rfCol; f.lights = new GameObject[0]; });
        Plate(recvShoot, Add<ButtonReceiverShootTrap>(recvShoot, r => r.traps = new[] { rfT }));

        // The wall under its block, beside the secret its death opens (no RoomBounds volumes here).
        var breakBlock = B("break_wall");
        // The wall is tagged DestroyProp on the Static layer. It has 15 health and stone hit
        // impacts.
        var breakWall = Obj("Wall", breakBlock, Vector3.zero, "DestroyProp", "Static");
        Body(breakWall, true, false);
        Box(breakWall, new Vector3(4, 3, 0.5f), false, new Vector3(0, 1.5f, 0)).sharedMaterial = PhysMat("stone");
        Art(breakWall, Mesh("break_wall"));
        Add<LivingBase>(breakWall, l => { l.maxHealth = 15; l.health = 15; l.destroyOnDeath = true; l.hitImpactType = PhysMat("stone"); });
        // The secret room starts inactive, 2 behind the wall, and is handed to BreakWall as
        // roomToActivate.
        var secretBehind = Obj("SecretRoom", breakBlock, new Vector3(0, 0, 2));
        secretBehind.SetActive(false);
        Add<BreakWall>(breakWall, b => b.roomToActivate = secretBehind);

        var barricade = B("wood_barricade", "DestroyProp");
        Body(barricade, true, false);
        Box(barricade, new Vector3(3, 2, 0.3f), false, new Vector3(0, 1, 0)).sharedMaterial = PhysMat("wood");
        Art(barricade, Mesh("wood_barricade"));
        // The barricade has 10 health and is destroyed on death.
        Add<WoodBarricade>(barricade, l => { l.maxHealth = 10; l.health = 10; l.destroyOnDeath = true; l.hitImpactType = PhysMat("wood"); });

        // It hangs 2.5 up. Joints are plain here: its own body is what the chain held, let go on its death.
        var chand = Obj("Chandelier", B("chandelier", "DungeonTorch"), new Vector3(0, 2.5f, 0), "DestroyProp");
        var chandRb = Body(chand, true, true);
        // With a zero offset, the 1 by 0.3 by 1 box is centred on the chandelier itself.
        Box(chand, new Vector3(1, 0.3f, 1), false, Vector3.zero);
        Art(chand, Mesh("chandelier"));
        // destroyOnDeath is false, so the chandelier stays after dying. Its topChain is its own
        // rigidbody.
        Add<Chandelier>(chand, c => { c.maxHealth = 3; c.health = 3; c.destroyOnDeath = false; c.topChain = chandRb; c.onGroundCollisionParticles = Get("effect_destroy"); c.chandelierLight = Add<Light>(Obj("Light", chand)); c.candleParticles = Add<ParticleSystem>(Obj("Candles", chand)); });

        var moving = Prop("moving_wall", new Vector3(4, 3, 0.5f));
        // The moving wall gets a 2-deep trigger around its 0.5-thick solid box.
        Box(moving, new Vector3(4, 3, 2), true, new Vector3(0, 1.5f, 0));
        Add<MovingWall>(moving, m => m.moveSound = Clip("wall_move"));

        var grass = B("grass", "DontOptimizeCombine");
        // A small trigger capsule, 0.5 tall, is paired with a Velocity on the grass.
        Add<CapsuleCollider>(grass, c => { c.radius = 0.1f; c.height = 0.5f; c.isTrigger = true; });
        Body(grass, true, false);
        Art(grass, Mesh("grass"));
        Add<Velocity>(grass);
        Add<GrassCut>(grass, g => { g.materialToImpact = PhysMat("grass"); g.rustlingSound = Clip("rustle"); });

        var water = B("water", "DontOptimizeCombine");
        Add<MeshRenderer>(water);
        Add<MeshFilter>(water, m => m.sharedMesh = FlatMesh("water", 4, 4, 0.1f));
        Add<Water>(water, w => { w.waterSpeedX = 0.5f; w.waterSpeedY = 0.3f; });

        var voidClearer = B("void_clearer", "DontOptimizeCombine");
        // The 200 by 2 by 200 trigger is centred 8 below the block, spanning y from -9 to -7.
        Box(voidClearer, new Vector3(200, 2, 200), true, new Vector3(0, -8, 0));
        Add<VoidClearer>(voidClearer);

        // Pushes the player away along its forward while its totem lives.
        var push = B("push_back", "DontOptimizeCombine");
        Box(push, new Vector3(2, 2, 2), true, new Vector3(0, 1, 0));
        // The totem stands 1.5 behind the push trigger and has 5 health. PushBackPlayer watches it
        // as objToWatch.
        var totem = Obj("Totem", push, new Vector3(0, 0, -1.5f), "DestroyProp");
        Body(totem, true, false);
        Box(totem, new Vector3(0.5f, 1.5f, 0.5f), false, new Vector3(0, 0.75f, 0));
        Art(totem, Mesh("totem"));
        var totemLiving = Add<LivingBase>(totem, l => { l.maxHealth = 5; l.health = 5; l.destroyOnDeath = true; l.hitImpactType = PhysMat("stone"); });
        Add<PushBackPlayer>(push, p => { p.pushbackFactor = 0.25f; p.objToWatch = totemLiving; });

        var torch = B("torch", "DungeonTorch");
        Art(torch, Mesh("torch"));
        Add<MeshCombineCanditate>(torch, c => c.type = MeshCombineCanditate.TYPE.DECO);
        Add<Light>(Obj("Light", torch));
        Breakable("pot", new Vector3(0.4f, 0.5f, 0.4f), 1);
        // IncreaseUnlockVal goes on the pot through the name B gave it. Its livingBase is the
        // pot's own LivingBase.
        Add<IncreaseUnlockVal>(Get("block_pot"), i => { i.increasePotsDestroyed = true; i.livingBase = Get("block_pot").GetComponent<LivingBase>(); });
        Breakable("barrel", new Vector3(0.6f, 1f, 0.6f), 3);
        Breakable("crate", new Vector3(0.8f, 0.8f, 0.8f), 3);

        // Tile pieces.
        var floorStone = B("floor_stone", null, "Ground");
        Add<MeshFilter>(floorStone, m => m.sharedMesh = FlatMesh("floor_stone", 4, 4));
        Add<MeshRenderer>(floorStone);
        Prop("pillar", new Vector3(0.8f, 4, 0.8f));
        var pit = B("pit4", null, "Static");
        Add<MeshFilter>(pit, m => m.sharedMesh = WallMesh("pit4", 4, 4));
        Add<MeshRenderer>(pit);
        Prop("rubble", new Vector3(1, 0.3f, 1));
        var chainDeco = B("chain", "DontOptimizeCombine");
        Art(chainDeco, Mesh("chain"));
        Add<MeshCombineCanditate>(chainDeco, c => c.type = MeshCombineCanditate.TYPE.DECO);
        var arc = B("arc", null, "Static");
        Art(arc, Mesh("arc"));
    }

    static BossEnemyWaves.WaveInfoEntry[] Waves(params string[][] waves)
    {
        // Each string array becomes one WaveInfoEntry whose possibilities are those names resolved
        // by Get. Two arrays give two entries, and an empty call gives an empty array.
        return waves.Select(w => new BossEnemyWaves.WaveInfoEntry { possibilities = w.Select(Get).ToArray() }).ToArray();
    }

    /// <summary>A pressure plate under parent: the player (or a bullet or enemy) on it presses it and it notifies receivers.</summary>
    static void Plate(GameObject parent, params ButtonReceiver[] receivers)
    {
        // The plate is a 1 by 0.2 by 1 trigger centred 0.1 up, so it lies on the floor under the
        // parent.
        var plate = Obj("Plate", parent);
        Box(plate, new Vector3(1, 0.2f, 1), true, new Vector3(0, 0.1f, 0));
        Art(plate, Mesh("pressure_plate"));
        // Receivers are stored exactly as passed. The params array allows several, and each call
        // here passes one.
        Add<ButtonActivator>(plate, b => b.receivers = receivers);
    }

    /// <summary>A chest (LivingBase) that opens on a hit; a locked one only once its lock dies (a key).</summary>
    static GameObject ChestBlock(string id, bool locked)
    {
        var chest = B(id, "DestroyProp");
        Body(chest, true, false);
        Box(chest, new Vector3(1, 0.8f, 0.6f), false, new Vector3(0, 0.4f, 0)).sharedMaterial = PhysMat("wood");
        Art(chest, Mesh("chest"));
        Add<Animator>(chest);
        // lk stays null for an unlocked chest, so its correspondingLock is null.
        Lock lk = null;
        if (locked)
        {
            // The chest is 0.6 deep, so its front face is at z = 0.3. The lock, 0.1 deep and
            // centred at 0.35, spans 0.3 to 0.4 on that face.
            var lockGo = Obj("Lock", chest, new Vector3(0, 0.5f, 0.35f));
            Body(lockGo, true, false);
            Box(lockGo, new Vector3(0.15f, 0.15f, 0.1f), false);
            Art(lockGo, Mesh("lock"));
            // The lock cannot be grabbed, only used.
            Add<VRTK_InteractableObject>(lockGo, i => { i.isGrabbable = false; i.isUsable = true; });
            Add<LivingBase>(lockGo, l => { l.maxHealth = 1; l.health = 1; l.destroyOnDeath = true; });
            lk = Add<Lock>(lockGo, l => { l.displayName = "LOCK"; l.displayDesc = "USE A KEY"; l.destroyParticles = Get("effect_destroy"); l.cantUnlockSound = Clip("locked"); l.unlockSound = Clip("unlock"); });
        }
        // Spawned items are parented 0.6 up inside the chest.
        var parent = Obj("SpawnParent", chest, new Vector3(0, 0.6f, 0), "DontOptimizeCombine");
        var table = Add<DropTables>(chest, d => d.entries = DropTableEntries());
        // With 1 health and destroyOnDeath false, the chest is not removed when its health runs
        // out.
        Add<Chest>(chest, c => { c.maxHealth = 1; c.destroyOnDeath = false; c.spawnParent = parent.transform; c.openSound = Clip("chest_open"); c.correspondingLock = lk; c.dropTable = table; c.newItemParticles = Add<ParticleSystem>(Obj("NewItem", chest)); });
        return chest;
    }

}
