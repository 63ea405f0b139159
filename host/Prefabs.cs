// The start: prefab templates (items, weapons, effects, UI pieces, enemies), built under Engine.PrefabMode.
#pragma warning disable CS0612, CS0618 // the game marks some classes obsolete; the scene still holds them
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRTK;
using VRTK.GrabAttachMechanics;
using static Kit;

public static partial class Prefabs
{
    /// <summary>
    /// Every template, keyed by name. P writes with the indexer, so a second template with the same
    /// name replaces the first here.
    /// </summary>
    static readonly Dictionary<string, GameObject> _all = new Dictionary<string, GameObject>();
    /// <summary>
    /// Names of spawnable templates in registration order. A repeated name would be listed twice.
    /// </summary>
    static readonly List<string> _spawnable = new List<string>();
    /// <summary>
    /// Filled by Items and null until Build has run it. FairUpgrade copies whatever this holds at
    /// the time it is called.
    /// </summary>
    static ItemUpgrade[] _upgradeItems;

    /// <summary>The template named name (throws when the scene asks for one that was not built).</summary>
    public static GameObject Get(string name)
    {
        GameObject g;
        if (!_all.TryGetValue(name, out g))
        {
            throw new KeyNotFoundException("No prefab named " + name);
        }
        return g;
    }

    public static bool Has(string name)
    {
        return _all.ContainsKey(name);
    }

    public static IEnumerable<string> Names => _all.Keys;

    /// <summary>The console's spawn list: items, weapons and enemies.</summary>
    public static GameObject[] Spawnables()
    {
        // Builds a new array on each call, resolving each name through Get in registration order.
        return _spawnable.Select(Get).ToArray();
    }

    public static ItemUpgrade[] UpgradeItems()
    {
        // Hands out the stored array itself, so changes to its elements are seen by every caller.
        return _upgradeItems;
    }

    /// <summary>Builds every template once per engine run (after Engine.Reset).</summary>
    public static void Build()
    {
        // Both registries are emptied first, so a second Build starts from a clean set of names.
        // _upgradeItems is only replaced when Items runs.
        _all.Clear();
        _spawnable.Clear();
        bool was = Engine.PrefabMode;
        // PrefabMode is raised for the build and restored to its previous value in finally, even
        // when a builder throws.
        Engine.PrefabMode = true;
        try
        {
            // Effects and UiPieces come first because Items looks up "explosion", "effect_pickup"
            // and "effect_potion_cloud" through Get, which throws for templates not yet built.
            Effects();
            UiPieces();
            Items();
            Weapons();
            Enemies();
            Blocks();
            ModderPieces();
        }
        finally
        {
            Engine.PrefabMode = was;
        }
    }

    /// <summary>A new template root, registered under name.</summary>
    static GameObject P(string name, string tag = null, string layer = null, bool spawnable = false)
    {
        // Roots sit at the scene origin with no parent.
        var go = Obj(name, (Transform)null, Vector3.zero, tag, layer);
        _all[name] = go;
        if (spawnable)
        {
            _spawnable.Add(name);
        }
        return go;
    }

    // ---------------- effects ----------------

    static GameObject Particles(string name)
    {
        var go = P(name);
        Add<ParticleSystem>(go);
        Add<ParticleSystemRenderer>(go);
        return go;
    }

    static void Effects()
    {
        // One particle template per name, each holding only a ParticleSystem and its renderer.
        foreach (var n in new[] { "effect_impact", "effect_enemy_spawn", "effect_fire", "effect_poison", "effect_special", "effect_death", "effect_pickup", "effect_potion_cloud", "effect_sword_hit", "effect_new_item", "effect_dig", "effect_destroy" })
        {
            Particles(n);
        }
        var expl = P("explosion");
        Add<ParticleSystem>(expl);
        // The explosion template hits within a radius of 2 for 4 damage. The bomb uses it as its
        // death effect.
        Add<Explosion>(expl, e => { e.radius = 2f; e.damage = 4; });
        var light = P("lightning");
        Add<LineRenderer>(light);
        Add<Lightning>(light);

        // The hit splash and the exclamation mark carry the same pair of components, TextMeshPro
        // and HitSplash.
        var splash = P("hit_splash");
        Add<TextMeshPro>(splash);
        Add<HitSplash>(splash);
        var excl = P("exclamation_mark");
        Add<TextMeshPro>(excl);
        Add<HitSplash>(excl);
    }

    // ---------------- UI pieces ----------------

    static GameObject UiP(string name)
    {
        var go = P(name);
        // A new object has a plain Transform, so GetComponent<RectTransform> finds nothing. Get
        // then adds a RectTransform, which takes the Transform's place, as UI layout needs.
        Get<RectTransform>(go);
        return go;
    }

    static void UiPieces()
    {
        var hp = UiP("hp_img");
        Add<Image>(hp, i => i.sprite = Sprite("heart_full"));

        var pick = UiP("pickup_image");
        Add<Image>(pick);
        var amount = HomeBase.Image("Amount", pick, null);
        // Four amount sprites, x2 to x5, in that order.
        Add<UIPickupImage>(pick, u => { u.img = amount; u.amount_imgs = new[] { Sprite("x2"), Sprite("x3"), Sprite("x4"), Sprite("x5") }; });

        var prog = UiP("progress_item_ui");
        Add<ProgressItemUI>(prog, u =>
        {
            u.txtName = HomeBase.TMP("Name", prog, "");
            u.txtDesc = HomeBase.TMP("Desc", prog, "");
            u.iconImg = HomeBase.Image("Icon", prog, null);
            u.txtPrice = HomeBase.TMP("Price", prog, "");
            u.bgImg = HomeBase.Image("Background", prog, null);
            u.bgBought = Sprite("progress_bought");
            u.bgLocked = Sprite("progress_locked");
            u.bgAvailable = Sprite("progress_available");
        });

        var comp = UiP("compendium_pickup");
        var compMesh = Obj("Mesh", comp);
        Art(compMesh);
        // The compendium icon's ItemCreator starts on the "not_found" sprite and leaves the mesh
        // collider alone.
        var creator = Add<ItemCreator>(compMesh, c => { c.applyToMeshCollider = false; c.sprite = Sprite("not_found"); });
        Add<UnlockCompendiumPickupImage>(comp, u =>
        {
            u.itemCreator = creator;
            u.lockedImg = Sprite("locked");
            u.notFoundImg = Sprite("not_found");
            u.selectSound = Clip("select");
        });
        Add<Button>(comp);
    }

    // ---------------- items ----------------

    /// <summary>A grabbable item template: body, box collider, blank art, VRTK object and T.</summary>
    public static T Item<T>(string name, string display, string desc, Rarity rarity, int price, Action<T> init = null, bool spawnable = true, Vector3? size = null) where T : ItemBase
    {
        // spawnable defaults to true, so every template made here joins the console's spawn list
        // unless the caller passes false.
        return ItemOn<T>(P(name, null, null, spawnable), display, desc, rarity, price, init, size);
    }

    /// <summary>The item parts and T on an existing object.</summary>
    public static T ItemOn<T>(GameObject go, string display, string desc, Rarity rarity, int price, Action<T> init = null, Vector3? size = null) where T : ItemBase
    {
        // Without a size, the collider is a 0.15 cube.
        ItemParts(go, size ?? new Vector3(0.15f, 0.15f, 0.15f));
        // The caller's init runs last, after the name, description, rarity, price and inventory
        // flag are set, so it can override any of them.
        return Add<T>(go, t =>
        {
            t.displayName = display;
            t.displayDesc = desc;
            t.rarity = rarity;
            t.PriceInShop = price;
            t.canBePutInInventory = true;
            init?.Invoke(t);
        });
    }

    /// <summary>Body, collider, art and the VRTK interactable of a grabbable object.</summary>
    public static void ItemParts(GameObject go, Vector3 size)
    {
        // A dynamic body with gravity. The collider uses the shared "wood" material, because
        // PhysMat returns one cached instance per name.
        Body(go);
        Box(go, size).sharedMaterial = PhysMat("wood");
        // The art mesh is cached under the object's name, so each distinct template name gets its
        // own placeholder cube.
        Art(go, Mesh(go.name));
        Add<VRTK_InteractableObject>(go, i => i.isGrabbable = true);
        Add<VRTK_FixedJointGrabAttach>(go);
        Add<RotateWhenIdle>(go);
    }

    static void Items()
    {
        // Potions: uncork and tilt over the head; a thrown one shatters into a cloud.
        foreach (var (type, name, value, dur) in new[]
        {
            (ItemPotion.POTIONTYPE.HEALTH, "HEALTH POTION", "+4 HP", 0f), (ItemPotion.POTIONTYPE.LEVITATION, "LEVITATION POTION", "FLY", 10f),
            (ItemPotion.POTIONTYPE.RAGE, "RAGE POTION", "x2 DAMAGE", 10f), (ItemPotion.POTIONTYPE.FOCUS, "FOCUS POTION", "SLOW TIME", 10f),
            (ItemPotion.POTIONTYPE.VISION, "VISION POTION", "REVEAL MAP", 0f), (ItemPotion.POTIONTYPE.POISON, "POISON POTION", "POISON", 0f),
            (ItemPotion.POTIONTYPE.RETURNING, "RETURNING POTION", "BACK TO START", 0f), (ItemPotion.POTIONTYPE.LIQUID_METAL, "LIQUID METAL POTION", "+50% BLOCK", 10f),
        })
        {
            // The id is the enum name in lower case: HEALTH gives "potion_health" and LIQUID_METAL
            // gives "potion_liquid_metal". DropTableEntries looks potions up by these ids.
            Potion("potion_" + type.ToString().ToLower(), type, name, value, dur);
        }

        Item<ItemFood>("food_apple", "APPLE", "HOLD TO YOUR MOUTH: +1 HP", Rarity.COMMON, 5, f => { f.healAmount = 1; f.highlightInfoSprite = Sprite("food_apple"); });
        // Food gets a ThrowableBase with one point of health out of a maximum of one.
        Add<ThrowableBase>(Get("food_apple"), l => { l.maxHealth = 1; l.health = 1; });
        Item<ItemFood>("food_meat", "MEAT", "HOLD TO YOUR MOUTH: +2 HP", Rarity.UNCOMMON, 10, f => { f.healAmount = 2; f.highlightInfoSprite = Sprite("food_meat"); });
        Add<ThrowableBase>(Get("food_meat"), l => { l.maxHealth = 1; l.health = 1; });
        // Items whose effect is OnUse are usable (touch or hold, then the trigger).
        Usable(Item<ItemKey>("key", "KEY", "OPENS A LOCK", Rarity.COMMON, 10));
        Usable(Item<AncientCoin>("ancient_coin", "ANCIENT COIN", "USE: +1 ANCIENT COIN", Rarity.RARE, 20, a => a.pickupSound = Clip("ancient_coin")));
        Usable(Item<ItemBomb>("bomb", "BOMB", "EXPLODES", Rarity.COMMON, 10, null));
        // A bomb that breaks (thrown hard) leaves an explosion as its death effect.
        Add<ThrowableBase>(Get("bomb"), l => { l.maxHealth = 1; l.health = 1; l.deathParticles = Get("explosion"); });

        // Coins: sucked in by the player.
        var coin = P("coin", null, null, true);
        // The small solid sphere (radius 0.05) is the coin's body. The large trigger sphere
        // (radius 1.2) reaches well past the coin itself.
        Body(coin);
        Add<SphereCollider>(coin, s => { s.radius = 0.05f; s.isTrigger = false; });
        Add<SphereCollider>(coin, s => { s.radius = 1.2f; s.isTrigger = true; });
        Art(coin, Mesh("coin"));
        Add<Coin>(coin, c => { c.coinAmount = 1; c.pickupSoundCoin = Clip("coin"); c.pickupSoundKey = Clip("key"); c.timeBetweenPickupSounds = 0.05f; });
        var coinKey = P("coin_key", null, null, true);
        Body(coinKey);
        // isTrigger is not set, so the key coin's small sphere stays solid, like the plain coin's.
        Add<SphereCollider>(coinKey, s => { s.radius = 0.05f; });
        Add<SphereCollider>(coinKey, s => { s.radius = 1.2f; s.isTrigger = true; });
        Art(coinKey, Mesh("coin_key"));
        Add<Coin>(coinKey, c => { c.keyAmount = 1; c.pickupSoundCoin = Clip("coin"); c.pickupSoundKey = Clip("key"); c.timeBetweenPickupSounds = 0.05f; });

        // Upgrades: one pickup per group of upgrades; rolls one unlocked upgrade on start.
        var groups = new Dictionary<string, List<ITEM_UPGRADES>>();
        // Every upgrade except NONE lands in exactly one group, chosen by UpgradeGroup.
        foreach (ITEM_UPGRADES u in Enum.GetValues(typeof(ITEM_UPGRADES)))
        {
            if (u == ITEM_UPGRADES.NONE)
            {
                continue;
            }
            string g = UpgradeGroup(u);
            if (!groups.ContainsKey(g))
            {
                groups[g] = new List<ITEM_UPGRADES>();
            }
            groups[g].Add(u);
        }
        var upgradeItems = new List<ItemUpgrade>();
        foreach (var kv in groups)
        {
            // One pickup per group, named after the group, such as "upgrade_blade" or
            // "upgrade_misc", offering that group's upgrades.
            var up = Item<ItemUpgrade>("upgrade_" + kv.Key, "UPGRADE", "", Rarity.RARE, 30, x =>
            {
                x.pickupSound = Clip("upgrade_pickup");
                x.pickupParticles = Get("effect_pickup");
                x.upgrades = kv.Value.Select(UpgradeInfo).ToArray();
            });
            Add<ItemCreator>(up.gameObject, c => { c.applyToMeshCollider = false; c.sprite = Sprite("upgrade_" + kv.Key); });
            Usable(up);
            upgradeItems.Add(up);
        }
        // Stored before the fair upgrade below is built, because FairUpgrade reads this array.
        _upgradeItems = upgradeItems.ToArray();

        FairUpgrade(P("fair_upgrade", null, null, true));
    }

    /// <summary>A fair upgrade pickup (rolls one unlocked upgrade) on go.</summary>
    public static FairUpgradeSpawner FairUpgrade(GameObject go)
    {
        // f.upgradeItems takes the array built by Items. Calling this before Items has run hands
        // it null, or the array from a previous Build.
        var fair = ItemOn<FairUpgradeSpawner>(go, "UPGRADE", "", Rarity.RARE, 30, f =>
        {
            f.upgradeItems = _upgradeItems;
            f.pickupSound = Clip("upgrade_pickup");
            f.pickupParticles = Get("effect_pickup");
        });
        Add<ItemCreator>(go, c => { c.applyToMeshCollider = false; c.sprite = Sprite("fair_upgrade"); });
        Usable(fair);
        return fair;
    }

    static void Usable(ItemBase item)
    {
        // Relies on the VRTK_InteractableObject that ItemParts adds. On an item built another way,
        // GetComponent returns null and this line throws.
        item.GetComponent<VRTK_InteractableObject>().isUsable = true;
    }

    static void Potion(string id, ItemPotion.POTIONTYPE type, string name, string value, float duration)
    {
        // A taller 0.1 by 0.2 by 0.1 box for the bottle, uncommon at price 15. The value text
        // doubles as the description.
        var pot = Item<ItemPotion>(id, name, value, Rarity.UNCOMMON, 15, null, true, new Vector3(0.1f, 0.2f, 0.1f));
        var go = pot.gameObject;
        // The bottle's mesh collider: the bottle's size (the placeholder art mesh is a unit quad).
        Add<MeshCollider>(go, m => m.sharedMesh = new Mesh { name = id, vertices = new[] { new Vector3(-0.05f, -0.1f, -0.05f), new Vector3(0.05f, 0.1f, 0.05f) } });
        Add<ThrowableBase>(go, l => { l.maxHealth = 1; l.health = 1; });
        Add<CollisionEnhancer>(go);
        var particles = Add<ParticleSystem>(Obj("Particles", go));
        var filler = Obj("Filler", go);
        var fillerRend = Add<MeshRenderer>(filler);
        Add<MeshFilter>(filler);
        // The bottle's box is 0.2 tall, so its top is at 0.1; the cork at 0.12 sits 0.02 above it.
        var corkGo = Obj("Cork", go, new Vector3(0, 0.12f, 0));
        Add<SphereCollider>(corkGo, s => s.radius = 0.03f);
        // Kinematic: the joint stand-in holds nothing, so the cork rides on the bottle as its child;
        // pulling it away breaks the joint (PotionCork.OnJointBreak opens the potion).
        Body(corkGo, true, false);
        // The bottle's Rigidbody already exists, added by ItemParts through Item.
        Add<ConfigurableJoint>(corkGo, j => j.connectedBody = go.GetComponent<Rigidbody>());
        var corkVrtk = Add<VRTK_InteractableObject>(corkGo, i => i.isGrabbable = true);
        // The anchor marks the cork's starting point on the bottle and is given to PotionCork as
        // corkAnchorPos.
        var anchor = Obj("CorkAnchor", go, new Vector3(0, 0.12f, 0), "DontOptimizeCombine");
        var cork = Add<PotionCork>(corkGo, c => { c.vrtkObj = corkVrtk; c.soundPlop = Clip("plop"); c.corkAnchorPos = anchor.transform; });
        cork.potion = pot;
        pot.potiontype = type;
        pot.effectDuration = duration;
        pot.particles = particles;
        pot.potionIcon = Sprite(id);
        pot.potionValue = value;
        pot.fillerRenderer = fillerRend;
        pot.cork = cork;
        pot.potionCloudParticles = Get("effect_potion_cloud");
        // Each potion gets its own Material on the Standard shader.
        pot.cloudMaterial = new Material(Shader.Find("Standard"));
    }

    static string UpgradeGroup(ITEM_UPGRADES u)
    {
        // The first group whose word occurs in the enum name wins, checked in the listed order.
        // KNIVES maps to the "knife" group, so knife and knives upgrades share one pickup. A name
        // with none of the words goes to "misc".
        string s = u.ToString();
        foreach (var g in new[] { "BLADE", "KNIFE", "KNIVES", "MASK", "RING", "HEART", "AURA", "BLESSING", "KEY" })
        {
            if (s.Contains(g))
            {
                return g == "KNIVES" ? "knife" : g.ToLower();
            }
        }
        return "misc";
    }

    // Upgrades that unlock from statistics or completed floors (UnlockHandler) start locked.
    static readonly Dictionary<string, string> _locked = new Dictionary<string, string>
    {
        { "GOLDEN_KEY", "OPEN 10 LOCKS" }, { "STORE_VOUCHER", "SPEND 100 COINS IN SHOPS" }, { "LUCKY_POT", "DESTROY 100 POTS" },
        { "GOLD_INGOT", "SPEND 500 COINS IN SHOPS" }, { "CORRUPTED_HEART", "KILL A SHOPKEEPER" },
        { "CAFFEINE_PILLS", "COMPLETE OVERGROWN DUNGEON I" }, { "DUNGEON_MAP", "COMPLETE OVERGROWN DUNGEON II" },
        { "REROLL", "COMPLETE WITHERED DUNGEON I" }, { "ETERNAL_FOCUS", "COMPLETE WITHERED DUNGEON II" },
    };

    static ItemUpgrade.UpgradeInfo UpgradeInfo(ITEM_UPGRADES u)
    {
        string unlock;
        // An upgrade is locked when its enum name is a key of _locked. A value named GOLDEN_KEY
        // would get locked true, the unlock text "OPEN 10 LOCKS", the description "GOLDEN KEY" and
        // the sprite "upgrade_golden_key".
        bool locked = _locked.TryGetValue(u.ToString(), out unlock);
        return new ItemUpgrade.UpgradeInfo
        {
            upgrade = u,
            desc = u.ToString().Replace("_", " "),
            probability = 1f,
            sprite = Sprite("upgrade_" + u.ToString().ToLower()),
            maxAmount = -1,
            lockedItem = locked,
            unlockText = locked ? unlock : "",
        };
    }

    /// <summary>Blade upgrade paintings for the sword and knife (BladeCreator.modifications).</summary>
    public static BladeCreator.Modification[] BladeMods(string kind)
    {
        var list = new List<BladeCreator.Modification>();
        foreach (ITEM_UPGRADES u in Enum.GetValues(typeof(ITEM_UPGRADES)))
        {
            string s = u.ToString();
            // "knife" takes names containing KNIFE or KNIVES, and "sword" takes names containing
            // BLADE. Any other kind yields an empty array.
            if ((kind == "knife" && (s.Contains("KNIFE") || s.Contains("KNIVES"))) || (kind == "sword" && s.Contains("BLADE")))
            {
                // The sprite name is the kind, an underscore and the lower-case enum name.
                list.Add(new BladeCreator.Modification { appliesTo = u, sprite = Sprite(kind + "_" + s.ToLower()) });
            }
        }
        return list.ToArray();
    }

    /// <summary>The drop tables' entries (GameHandler.dropTables): potions, food, keys, bombs, upgrades.</summary>
    public static DropTables.DropTableEntry[] DropTableEntries()
    {
        var e = new List<DropTables.DropTableEntry>();
        // Get throws if any listed template is missing, so this must run after Build.
        foreach (var n in new[] { "potion_health", "potion_levitation", "potion_rage", "potion_vision", "food_apple", "food_meat", "key", "bomb", "fair_upgrade" })
        {
            // Every entry carries the same weight of 1 and the ItemBase found on its template.
            e.Add(new DropTables.DropTableEntry { item = Get(n).GetComponent<ItemBase>(), weight = 1f });
        }
        return e.ToArray();
    }
}
