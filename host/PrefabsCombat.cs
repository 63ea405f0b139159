// The start: weapon, projectile and enemy templates.
#pragma warning disable CS0612, CS0618 // the game marks some classes obsolete; the scene still holds them
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using VRTK;
using VRTK.GrabAttachMechanics;
using static Kit;

public static partial class Prefabs
{
    /// <summary>A sword: SwordBase (or a subclass) with handle and tip velocity, a capsule collider and a blade mesh.</summary>
    public static GameObject Sword(string name, Transform parent, Vector3 pos, PlayerSwordHandle handle = null, Type swordType = null, bool spawnable = false)
    {
        // When there is no parent and Engine.PrefabMode is set, the sword is built through P with
        // the spawnable flag. Otherwise it becomes an Obj child of the parent. Both branches tag
        // it PlayerWeapon.
        var go = parent == null && Engine.PrefabMode ? P(name, "PlayerWeapon", null, spawnable) : Obj(name, parent, pos, "PlayerWeapon");
        // P is given no position, so this assignment is what places that branch at pos. For the
        // Obj branch it simply repeats the placement.
        go.transform.position = pos;
        Body(go);
        Add<Velocity>(go); // what grass and knockback read from the weapon
        // Direction 2 is the Z axis, so the capsule lies along the blade toward the tip at z = 1.
        // As a trigger it reports overlaps without pushing anything.
        Add<CapsuleCollider>(go, c => { c.radius = 0.04f; c.height = 1f; c.direction = 2; c.isTrigger = true; });
        // A solid 0.05 by 0.05 by 1 box centred at z = 0.5 spans the blade from the grip at z = 0
        // to the tip at z = 1, and uses the metal physics material.
        Box(go, new Vector3(0.05f, 0.05f, 1f), false, new Vector3(0, 0, 0.5f)).sharedMaterial = PhysMat("metal");
        Art(go);
        Add<VRTK_InteractableObject>(go, i => i.isGrabbable = true);
        Add<VRTK_FixedJointGrabAttach>(go);
        // The blade mesh is generated on start from the "blade" sprite and the "sword"
        // modifications. It is not written into a mesh collider, and its list of ignored colours
        // is empty rather than null.
        var blade = Add<BladeCreator>(go, b => { b.applyToMeshCollider = false; b.generateOnStart = true; b.sprite = Sprite("blade"); b.modifications = BladeMods("sword"); b.colorsToIgnore = new Color[0]; });
        // A handle that is passed in is reused and moved under the sword. Without one, a new
        // "Handle" child is made.
        var handleGo = handle != null ? handle.gameObject : Obj("Handle", go);
        // With worldPositionStays false the handle keeps its local values instead of its world
        // pose. The next line then pins it to the sword's origin, the grip end of the blade.
        handleGo.transform.SetParent(go.transform, false);
        handleGo.transform.localPosition = Vector3.zero;
        var handleV = Add<Velocity>(handleGo);
        // The tip marker sits at z = 1, the far end of the solid box. Its Velocity and the
        // handle's become the sword's tipVelocity and handleVelocity, the two ends of the swing.
        var tipV = Add<Velocity>(Obj("Tip", go, new Vector3(0, 0, 1f)));
        var burning = Obj("EffectBurning", go);
        Add<ParticleSystem>(burning);
        // The burning effect starts inactive and is handed to the sword as effectBurning.
        burning.SetActive(false);
        // With no swordType, a plain SwordBase is added. Any type given must derive from
        // SwordBase, or the cast throws InvalidCastException.
        var sword = (SwordBase)go.AddComponent(swordType ?? typeof(SwordBase));
        // This runs before the field assignments below, so any of those fields it sets are
        // overwritten by the values that follow.
        SerializedDefaults(sword, 0);
        // "PlayerSword" is special-cased to "SWORD". Any other name is upper-cased with
        // underscores turned into spaces, so "thunder_blade" becomes "THUNDER BLADE" and "sword"
        // becomes "SWORD".
        sword.displayName = name == "PlayerSword" ? "SWORD" : name.ToUpper().Replace("_", " ");
        sword.displayDesc = "A SWORD";
        sword.canBePutInInventory = true;
        sword.handleVelocity = handleV;
        sword.tipVelocity = tipV;
        sword.minVelocityForSwingSound = 3f;
        sword.swingSound = Clip("swing");
        sword.bladeCreator = blade;
        sword.effectBurning = burning;
        // Has guards the lookup, so without an "explosion" template the field is left null instead
        // of calling Get on a missing name.
        sword.effectExplosion = Has("explosion") ? Get("explosion") : null;
        // The hit particles are the ParticleSystem on the "effect_sword_hit" template, or null
        // when that template is absent.
        sword.enemyHitParticles = Has("effect_sword_hit") ? Get("effect_sword_hit").GetComponent<ParticleSystem>() : null;
        return go;
    }

    /// <summary>
    /// Swords, arrow, bow, shield and projectiles are built here. Enemies and Blocks look up
    /// several of these by name, such as "projectile", "projectile_spit", "sword" and
    /// "thunder_blade", so those templates must exist before that code runs.
    /// </summary>
    static void Weapons()
    {
        // Every sword here passes a null parent, so in prefab mode each one is built through P as
        // spawnable.
        Sword("sword", null, Vector3.zero, null, typeof(SwordBase), true);
        Sword("golden_hammer", null, Vector3.zero, null, typeof(GoldenHammer), true);
        var thunder = Sword("thunder_blade", null, Vector3.zero, null, typeof(SwordThunderBlade), true);
        // The thunder blade's lightning comes from the "lightning" template, which must already
        // exist for Get to find it.
        thunder.GetComponent<SwordThunderBlade>().lightningObject = Get("lightning");
        var cursed = Sword("cursed_sword", null, Vector3.zero, null, typeof(SwordCursedBase), true);
        cursed.GetComponent<SwordCursedBase>().damageReducePerHit = 1;

        // Arrow: flies when shot, sticks in and damages what it hits.
        var arrow = P("arrow", "PlayerWeapon");
        // The arrow passes no spawnable flag to P, unlike the bow, shield and swords. The bow
        // reaches it through arrowObject.
        Body(arrow);
        Add<SphereCollider>(arrow, s => s.radius = 0.03f);
        Art(arrow);
        // A damage of 3 and knockback of 1 match the values the bow sets as arrowDamage and
        // knockbackStrength below.
        Add<Arrow>(arrow, a => { a.damage = 3; a.knockbackStrength = 1f; });

        // Bow: grab it, pull the string (ArrowPullback, a child) with the other hand, release.
        var bow = P("bow", "PlayerWeapon", null, true);
        Body(bow);
        // The two limb boxes are 0.4 tall and centred at y = 0.3 and y = -0.3. They span 0.1 to
        // 0.5 and -0.5 to -0.1, leaving a 0.2 gap at the grip. BowBase receives them as
        // ignoreTopPart and ignoreBottomPart.
        var top = Box(bow, new Vector3(0.05f, 0.4f, 0.05f), false, new Vector3(0, 0.3f, 0));
        var bottom = Box(bow, new Vector3(0.05f, 0.4f, 0.05f), false, new Vector3(0, -0.3f, 0));
        // This box is a trigger and becomes BowBase.interactCollider.
        var interact = Box(bow, new Vector3(0.1f, 0.2f, 0.1f), true);
        Art(bow);
        Add<Animator>(bow);
        Add<ConfigurableJoint>(bow);
        Add<VRTK_InteractableObject>(bow, i => i.isGrabbable = true);
        Add<VRTK_FixedJointGrabAttach>(bow);
        // Arrows appear 0.1 ahead of the bow's origin. The pullback point starts 0.05 behind it.
        var spawnPos = Obj("ArrowSpawnPos", bow, new Vector3(0, 0, 0.1f));
        var pull = Obj("ArrowPullback", bow, new Vector3(0, 0, -0.05f));
        var pullRb = Body(pull, true, false);
        // A trigger of radius 0.08 around the pullback point. Being a trigger, it makes no
        // physical contact with the bow's own limb boxes.
        Add<SphereCollider>(pull, s => { s.radius = 0.08f; s.isTrigger = true; });
        var pullHandle = Obj("Handle", pull);
        // ArrowPullback gets its own rigidbody and the "Handle" child transform, both created just
        // above.
        var pullback = Add<ArrowPullback>(pull, a => { a.rigidb = pullRb; a.handle = pullHandle.transform; });
        Add<BowBase>(bow, b =>
        {
            b.displayName = "BOW";
            b.displayDesc = "PULL THE STRING WITH THE OTHER HAND";
            b.rarity = Rarity.UNCOMMON;
            b.canBePutInInventory = true;
            b.arrowDamage = 3;
            b.knockbackStrength = 1f;
            b.arrowObject = arrow;
            // Arrows leave at a speed of 40 from arrowSpawnPos.
            b.arrowVelocity = 40f;
            b.arrowSpawnPos = spawnPos.transform;
            b.interactCollider = interact;
            b.arrowPullback = pullback;
            b.ignoreTopPart = top;
            b.ignoreBottomPart = bottom;
            b.audioLoose = Clip("bow_loose");
            b.audioDraw = Clip("bow_draw");
        });

        // A shield (ShieldBase reads its first child's collider).
        var shield = P("shield", "PlayerWeapon", null, true);
        // ShieldCollider is the first child this code adds to the shield, so it is child 0 for
        // ShieldBase to read.
        var shieldCol = Obj("ShieldCollider", shield);
        Box(shieldCol, new Vector3(0.5f, 0.6f, 0.05f));
        Body(shield);
        Art(shield);
        Add<AudioSource>(shield);
        Add<VRTK_InteractableObject>(shield, i => i.isGrabbable = true);
        // The shield has one Velocity, and it serves as both handleVelocity and tipVelocity.
        var sv = Add<Velocity>(shield);
        Add<ShieldBase>(shield, s => { s.damage = 1; s.knockbackStrength = 2f; s.meshRenderer = shield.GetComponent<MeshRenderer>(); s.handleVelocity = sv; s.tipVelocity = sv; });

        // Projectiles (BulletBase: damages the player it touches, dies past its distance).
        foreach (var n in new[] { "projectile", "projectile_homing", "projectile_slime", "projectile_spit", "projectile_magic" })
        {
            // Each projectile template is tagged Bullet. All five names get identical settings
            // here.
            var b = P(n, "Bullet");
            Body(b, false, false);
            Add<SphereCollider>(b, s => { s.radius = 0.1f; s.isTrigger = true; });
            Add<ParticleSystem>(b);
            Art(b);
            // Health and maxHealth of 1, one point of damage to the player, and removal after 20
            // units of travel.
            Add<BulletBase>(b, x => { x.damage = 1; x.maxHealth = 1; x.health = 1; x.distanceTillDestroy = 20f; });
        }
    }

    // ---------------- enemies ----------------

    /// <summary>
    /// An enemy template: tag Enemy, a body, a solid box and a touch trigger, an animator, a drop
    /// table of coins, the living component E and the AI parts that init adds.
    /// </summary>
    static GameObject Enemy<E>(string name, int health, int touchDamage, Action<GameObject, E> init = null, float size = 0.6f) where E : EnemyBase
    {
        // The template name is "enemy_" plus the given name, the form that other code uses with
        // Get, such as "enemy_walker". Every enemy is built as spawnable with the tag Enemy.
        var go = P("enemy_" + name, "Enemy", null, true);
        var rb = Body(go);
        // Physics cannot tip the enemy over. Its rotation changes only when code sets it.
        rb.constraints = RigidbodyConstraints.FreezeRotation;
        // The solid cube is centred at size / 2, so its bottom rests on the pivot. For size 0.6 it
        // spans y from 0 to 0.6, with the flesh material.
        Box(go, new Vector3(size, size, size), false, new Vector3(0, size / 2, 0)).sharedMaterial = PhysMat("flesh");
        // The touch trigger is 0.2 larger on every axis, a 0.1 margin per side. For size 0.6 it is
        // a 0.8 cube spanning y from -0.1 to 0.7.
        Box(go, new Vector3(size + 0.2f, size + 0.2f, size + 0.2f), true, new Vector3(0, size / 2, 0));
        Art(go);
        Add<Animator>(go);
        // The eyes sit at height size, the top of the solid cube. Each AI on the enemy receives
        // them as eyesPos.
        var eyes = Obj("Eyes", go, new Vector3(0, size, 0));
        // These defaults are set before init runs, so init can override them through its E
        // argument, as the wizard and humanoid do.
        var e = Add<E>(go, x =>
        {
            x.maxHealth = health;
            x.health = health;
            x.touchDamage = touchDamage;
            x.hitCooldown = 0.1f;
            x.showHitSplashs = true;
            // Hit splashes appear at the top of the cube, matching the eyes' height.
            x.hitSplashOffset = new Vector3(0, size, 0);
            x.destroyOnDeath = true;
            x.deathParticles = Get("effect_death");
            x.hitImpactType = PhysMat("flesh");
            x.spawnOffset = Vector3.up * 0.05f;
            x.knockbackResistance = 0f;
            x.hitSounds = new[] { Clip("enemy_hit") };
            x.deathSounds = new[] { Clip("enemy_death") };
        });
        // Every enemy always drops coins, with probability 1 and an amount from 1 to 4.
        Add<DropTable>(go, d => d.dropEntries = new[] { Drop(Get("coin"), 1f, 1, 4) });
        Add<EffectHandler>(go); // fire, poison and zaps from the weapons' upgrades
        // Init runs after E, the drop table and EffectHandler exist, but before the AI loop. AI
        // components it adds are therefore wired by that loop.
        init?.Invoke(go, e);
        // GetComponents<AI> returns every component on the object that derives from AI, so the
        // wiring does not depend on whether AddAi or Add created it.
        foreach (var ai in go.GetComponents<AI>())
        {
            ai.eyesPos = eyes.transform;
            // A zero counts as unset. Only then is the 10 filled in, so a nonzero
            // recognitionDistance from init is kept.
            if (ai.recognitionDistance == 0)
            {
                ai.recognitionDistance = 10f;
            }
            // This works the same way as recognitionDistance: 20 replaces only a zero
            // looseDistance.
            if (ai.looseDistance == 0)
            {
                ai.looseDistance = 20f;
            }
            // Unlike the two distances, stunTime and occlusionMask are always overwritten,
            // whatever init set.
            ai.stunTime = 0.3f;
            // Only colliders on the Static layer count as blocking the AI's line of sight.
            ai.occlusionMask = LayerMask.GetMask("Static");
            ai.enemyBase = e;
            ai.rigidb = rb;
        }
        return go;
    }

    /// <summary>One drop table line (arrays set, as the inspector would).</summary>
    public static DropTable.DropEntry Drop(GameObject obj, float probability, int min, int max)
    {
        // The description is the object's name, so a null obj throws NullReferenceException. Min
        // and max are stored as given, with no check that min ≤ max.
        return new DropTable.DropEntry
        {
            description = obj.name,
            objsToDrop = new[] { obj },
            probability = probability,
            minAmount = min,
            maxAmount = max,
            onlySpawnWhenActive = new ITEM_UPGRADES[0],
            dontSpawnWhenActive = new ITEM_UPGRADES[0],
        };
    }

    /// <summary>
    /// This forwards straight to Add. Its constraint is Component, not AI, so it does not itself
    /// limit callers to AI types.
    /// </summary>
    static T AddAi<T>(GameObject go, Action<T> init = null) where T : Component
    {
        return Add<T>(go, init);
    }

    static void Enemies()
    {
        // This one projectile template is shared by the ghost and the bud.
        var proj = Get("projectile");
        Enemy<EnemyBase>("walker", 10, 1, (g, e) => AddAi<AIWalkToEnemy>(g, a => a.moveSpeed = 1.5f));
        Enemy<EnemyBase>("jumper", 8, 1, (g, e) => AddAi<AIJumpToEnemy>(g, a => { a.moveSpeed = 1.5f; a.jumpStrength = 3f; a.jumpSound = Clip("jump"); }));
        // Gravity is turned off for flying enemies because of the FreezeRotation body set up by
        // Enemy.
        Enemy<EnemyBase>("flyer", 6, 1, (g, e) => { g.GetComponent<Rigidbody>().useGravity = false; AddAi<AIFlyToPlayer>(g, a => { a.moveSpeed = 2f; a.rotationSpeed = 5f; a.flappingSound = Clip("flap"); a.flappingSoundInterval = 0.5f; }); });
        Enemy<EnemyBase>("charger", 6, 1, (g, e) => { g.GetComponent<Rigidbody>().useGravity = false; AddAi<AIChargeFlyToPlayer>(g, a => { a.chargeSpeed = 3f; a.timeToChargeUp = 1f; a.chargeSound = Clip("charge"); a.letGoSound = Clip("let_go"); }); });
        // The bat uses size 0.3, so its solid cube is 0.3 wide and its touch trigger 0.5. It also
        // gets a 0.2 sphere as collisionSphere.
        Enemy<EnemyBat>("bat", 4, 1, (g, e) =>
        {
            g.GetComponent<Rigidbody>().useGravity = false;
            e.collisionSphere = Add<SphereCollider>(g, s => s.radius = 0.2f);
            AddAi<AIFlyToPlayer>(g, a => { a.moveSpeed = 2.5f; a.rotationSpeed = 5f; a.flappingSound = Clip("flap"); a.flappingSoundInterval = 0.5f; });
        }, 0.3f);
        // The ghost deals no touch damage. Its shots are parented under its own "Projectiles"
        // child.
        Enemy<EnemyBase>("ghost", 8, 0, (g, e) =>
        {
            g.GetComponent<Rigidbody>().useGravity = false;
            var parent = Obj("Projectiles", g);
            AddAi<AIGhost>(g, a => { a.attackDelay = 2f; a.projectile = proj; a.projectileParent = parent.transform; a.projectileSpeed = 3f; a.shootSound = Clip("shoot"); });
        });
        Enemy<EnemyBase>("book", 6, 0, (g, e) =>
        {
            g.GetComponent<Rigidbody>().useGravity = false;
            var shoot = Obj("ShootPos", g, new Vector3(0, 0.3f, 0.6f)); // outside its own colliders: the book ignores none
            var vis = Obj("ProjectileVis", g);
            AddAi<AIFlyingBook>(g, a => { a.bulletToShoot = Get("projectile_magic"); a.shootDelay = 2f; a.bulletSpeed = 3f; a.shootPos = shoot.transform; a.projectileVis = vis.transform; a.moveSpeed = 1f; a.pathToTravel = new Transform[0]; a.shootingSound = Clip("shoot"); });
        });
        Enemy<EnemyBase>("shroom", 10, 1, (g, e) =>
        {
            // Four spouts sit 0.4 out at height 0.3, facing +z, +x, -z and -x.
            var s = new[] { Obj("ShootN", g, new Vector3(0, 0.3f, 0.4f)).transform, Obj("ShootE", g, new Vector3(0.4f, 0.3f, 0)).transform, Obj("ShootS", g, new Vector3(0, 0.3f, -0.4f)).transform, Obj("ShootW", g, new Vector3(-0.4f, 0.3f, 0)).transform };
            AddAi<AI4WayShroom>(g, a => { a.projectile = Get("projectile_spit"); a.projectileSpeed = 3f; a.timeBetweenShots = 2f; a.spitSound = Clip("spit"); a.shootPositions = s; });
        });
        Enemy<EnemyBase>("bud", 6, 1, (g, e) =>
        {
            Add<RotateWhenIdle>(g);
            AddAi<AIRandDirectionBud>(g, a => { a.amountToShoot = 4; a.shootInterval = 3f; a.shootProjectile = proj; a.shootSpeed = 4f; a.growSound = Clip("grow"); a.shootSound = Clip("shoot"); a.shootParticles = Add<ParticleSystem>(Obj("ShootParticles", g)); a.chargeParticles = Add<ParticleSystem>(Obj("ChargeParticles", g)); });
        });
        Enemy<EnemyBase>("exploding_bud", 4, 1, (g, e) =>
        {
            // The exploding bud only walks. Its shots come from the held projectiles once it dies.
            AddAi<AIWalkToEnemy>(g, a => a.moveSpeed = 1f);
            // Its projectiles are children, held inert until it dies (BulletBase off, kinematic, collider off).
            var held = new GameObject[4];
            for (int i = 0; i < held.Length; i++)
            {
                // Each held projectile starts at height 0.3 and is turned 90 × i degrees about Y,
                // giving 0, 90, 180 and 270, one per horizontal direction.
                held[i] = Obj("Projectile" + i, g, new Vector3(0, 0.3f, 0), "Bullet");
                held[i].transform.rotation = Quaternion.Euler(0, 90 * i, 0);
                Body(held[i], true, false);
                Add<SphereCollider>(held[i], s => { s.radius = 0.1f; s.isTrigger = true; s.enabled = false; });
                Add<ParticleSystem>(held[i]);
                // Each held projectile carries the same BulletBase values as the standalone
                // projectile templates.
                Add<BulletBase>(held[i], x => { x.damage = 1; x.maxHealth = 1; x.health = 1; x.distanceTillDestroy = 20f; });
            }
            // The living component and the main collider it receives come from the enemy itself,
            // so AIExplodingBud can act on the body it belongs to.
            Add<AIExplodingBud>(g, a => { a.projectiles = held; a.living = e; a.mainColliderOfLiving = g.GetComponent<BoxCollider>(); a.shootSound = Clip("shoot"); });
        });
        Enemy<EnemyBase>("slime", 8, 1, (g, e) =>
        {
            var shoot = Obj("ShootPos", g, new Vector3(0, 0.4f, 0.3f));
            // The slime combines the jumping movement with a separate shooting component.
            AddAi<AIJumpToEnemy>(g, a => { a.moveSpeed = 1.5f; a.jumpStrength = 3f; a.jumpSound = Clip("jump"); });
            Add<AIShootingSlime>(g, a => { a.bulletToShoot = Get("projectile_slime"); a.shootPos = shoot.transform; a.projectileSpeed = 3f; a.projectileDistance = 10f; a.shootSound = Clip("shoot"); });
            Add<SlimeDeform>(g);
        });
        Enemy<EnemyMimic>("mimic", 15, 1, (g, e) =>
        {
            // The jump AI is kept so AIMimic can drive it through jumpToEnemy.
            var jump = AddAi<AIJumpToEnemy>(g, a => { a.moveSpeed = 2f; a.jumpStrength = 3f; a.jumpSound = Clip("jump"); });
            AddAi<AIMimic>(g, a => { a.jumpToEnemy = jump; a.soundAwaken = Clip("mimic_awaken"); });
        });
        // The skeleton also alerts other enemies within 12 units after a 0.5 second delay.
        Enemy<EnemyBase>("skeleton", 12, 1, (g, e) => { AddAi<AISkeletonDefault>(g, a => a.moveSpeed = 1.5f); Add<AINotifyNearbyEnemies>(g, n => { n.notifyRadius = 12f; n.notifyDelay = 0.5f; }); });
        Enemy<EnemyBase>("champion", 25, 2, (g, e) => AddAi<AISkeletonChampion>(g, a => a.moveSpeed = 1.8f));
        Enemy<HumanBase>("humanoid", 20, 0, (g, e) =>
        {
            // The enemy's sword is a separate child tagged EnemyWeapon, held out to the side at
            // (0.3, 1, 0.3).
            var sword = Obj("EnemySword", g, new Vector3(0.3f, 1f, 0.3f), "EnemyWeapon");
            Box(sword, new Vector3(0.05f, 0.05f, 0.8f)).sharedMaterial = PhysMat("metal");
            Body(sword, true, false);
            var es = Add<EnemySword>(sword, s => { s.swingSound = Clip("swing"); s.damageOnPlayer = 1; });
            e.attackDistance = 1.5f;
            // A helmet that takes the sword's hits on the head until it breaks.
            var helmet = Obj("Helmet", g, new Vector3(0, 0.9f, 0), "Enemy");
            Box(helmet, new Vector3(0.4f, 0.2f, 0.4f)).sharedMaterial = PhysMat("metal");
            // The helmet watches the humanoid's own living component and uses metal for its hit
            // impacts.
            var armor = Add<ArmorPiece>(helmet, a => { a.livingToWatch = e; a.hitCooldown = 0.1f; a.showHitSplashs = true; a.hitImpactType = PhysMat("metal"); });
            Add<EffectHandler>(helmet); // arrows hit armour through DoEffectHit
            // The single armour entry gives the helmet 8 health and a probToBeEnabled of 1.
            e.armorInfos = new[] { new HumanBase.ArmorInfo { armorPiece = armor, health = 8, probToBeEnabled = 1f } };
            var aim = Obj("AimBone", g, new Vector3(0, 1.2f, 0));
            var ik = Add<RootMotion.FinalIK.AimIK>(g);
            // AimIK's solver turns the AimBone placed 1.2 up on the humanoid.
            ik.solver.transform = aim.transform;
            AddAi<AIHumanoidAttack>(g, a =>
            {
                a.ik = ik;
                a.moveSpeed = 1.5f;
                a.stopAtDistance = 2.2f; // measured to the headset, 1.7 above the floor
                a.enemySword = es;
                // Its one attack plays the "attack" animation with an attackTime of 1.
                a.attackInfos = new[] { new AIHumanoidAttack.AttackInfos { animationId = "attack", attackTime = 1f } };
                a.stepSound = Clip("step");
                a.attackSound = Clip("attack");
            });
        }, 0.8f);
        // The knight uses size 0.9 with 30 health and 2 touch damage.
        Enemy<EnemyMistKnight>("knight", 30, 2, (g, e) => AddAi<AIWalkToEnemy>(g, a => a.moveSpeed = 1.2f), 0.9f);
        Enemy<EnemyBeholder>("beholder", 20, 1, (g, e) => { g.GetComponent<Rigidbody>().useGravity = false; AddAi<AIFlyToPlayer>(g, a => { a.moveSpeed = 1f; a.rotationSpeed = 5f; }); });
        Enemy<WizardBase>("wizard", 15, 0, (g, e) =>
        {
            e.bulletToShoot = Get("projectile_magic");
            e.bulletFrequency = 2f;
            e.bulletSpeed = 3f;
            e.attackDistance = 8f;
            e.stopAttackDistance = 2f;
            // The wizard stops walking at 4. It attacks from 8 and stops attacking within 2.
            AddAi<AIWalkToEnemy>(g, a => { a.moveSpeed = 1f; a.stopAtDistance = 4f; });
        }, 0.4f); // slim: its bullet starts half a unit ahead, clear of its own box
        // A target dummy (TestTarget) for trying weapons.
        var target = Enemy<EnemyBase>("target", 1000, 0, (g, e) => Add<TestTarget>(g));
    }
}
