// The start: the player rig of the home base (camera rig, headset, controllers, physics hands, body, weapons).
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using VRTK;
using VRTK.GrabAttachMechanics;
using Valve.VR.InteractionSystem;
using static Kit;

public static class Rig
{
    public class Hand
    {
        public GameObject controller;      // the tracked controller ("LeftController"/"RightController")
        public GameObject hand;            // the physics hand (HandBase) that follows it
        public Rigidbody toucher;          // the inventory toucher (tag InventoryToucher)
        public VRTK_ControllerEvents events;
        public VelocityEstimator velocity;
        public GameObject movement;        // touchpad movement (Settings.vrtkMovementLeft/Right)
        public VRTK_TouchpadControl touchpad;
        public VRTK_SlideObjectControlAction slide;
        public VRTK_SnapRotateObjectControlAction snapTurn;
        public VRTK_RotateObjectControlAction smoothTurn;
        public VRTK_StraightPointerRenderer pointerRenderer;
        public VRTK_UIPointer uiPointer;
        public VRTK_Pointer pointer;
    }

    public class Parts
    {
        public GameObject rig, headset, spectatorCam;
        public PlayerLiving player;
        public VRTK_BodyPhysics bodyPhysics;
        public VRTK_TunnelOverlay tunnel;
        public Hand left, right;
        public GameObject sword;
        public ItemThrowingKnife knife;
    }

    public static Parts Build(GameHandler gh, PlayerSwordHandle swordHandle)
    {
        var p = new Parts();
        // The camera rig: the player's feet. A small solid box at its bottom lets it rest on the ground.
        p.rig = Obj("[CameraRig]", (Transform)null, HomeBase.StartPos, "CameraRig");
        Body(p.rig, false, true).constraints = RigidbodyConstraints.FreezeRotation;
        Box(p.rig, new Vector3(0.3f, 0.1f, 0.3f), false, new Vector3(0, 0.05f, 0));
        p.bodyPhysics = Add<VRTK_BodyPhysics>(p.rig);
        Add<IgnoreVoidClearer>(p.rig); // the void clearer puts the player back and leaves the rig alone

        p.headset = Obj("Headset", p.rig, new Vector3(0, 1.7f, 0), "MainCamera");
        Add<Camera>(p.headset);
        Add<PostProcessingBehaviour>(p.headset);
        p.tunnel = Add<VRTK_TunnelOverlay>(p.headset, t => t.enabled = false);

        p.spectatorCam = Obj("SpectatorCam", p.rig, new Vector3(0, 1.7f, -1));
        Add<Camera>(p.spectatorCam, c => c.enabled = true);
        Add<PostProcessingBehaviour>(p.spectatorCam);
        p.spectatorCam.SetActive(false);

        p.left = BuildHand(p.rig, true);
        p.right = BuildHand(p.rig, false);

        // The player's body: follows the headset 0.9 below it (PlayerLiving.Update). Its tag is
        // PlayerCollisionObject (a player tag for Util.IsPlayerTag, and the one traps and room
        // activators look for); enemies touching it find the PlayerLiving on the same object.
        var body = Obj("Player", (Transform)null, HomeBase.StartPos + new Vector3(0, 0.8f, 0), "PlayerCollisionObject");
        Add<CapsuleCollider>(body, c => { c.radius = 0.25f; c.height = 1.8f; c.center = new Vector3(0, 0.1f, 0); c.isTrigger = true; });
        Body(body, true, false);
        Add<EffectHandler>(body);
        var hitEffect = Add<PlayerHitEffect>(Obj("PlayerHitEffect", body), h => h.playerHitSound = Clip("player_hit"));
        var bodyVelocity = Add<Velocity>(body);
        p.player = Add<PlayerLiving>(body, l =>
        {
            l.playerHitEffect = hitEffect;
            l.velocity = bodyVelocity;
            l.startFloor = CURRENT_FLOOR.OVERGROWN_DUNGEON_I;
            l.specialAttackEffect = Prefabs.Get("effect_special");
            l.maxHealth = 6;
            l.health = 6;
            l.hitCooldown = 0.5f;
            l.destroyOnDeath = false;
            l.hitImpactType = PhysMat("flesh");
            l.soundGameOver = Clip("game_over");
            l.soundHeartbeat = Clip("heartbeat");
            l.stepStone = Clip("step_stone");
            l.stepWood = Clip("step_wood");
            l.stepGrass = Clip("step_grass");
            l.stepSnowIce = Clip("step_snow");
            l.stepStoneMaterial = PhysMat("stone");
            l.stepWoodMaterial = PhysMat("wood");
            l.stepGrassMaterial = PhysMat("grass");
            l.stepSnowMaterial = PhysMat("snow");
            l.stepVolume = 0.3f;
            l.stepSoundDistance = 0.8f;
        });

        // The player's sword: parked far away until Inventory.Equip brings it to the weapon hand.
        p.sword = Prefabs.Sword("PlayerSword", null, Vector3.one * 1000f, swordHandle);
        p.sword.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        Add<SwordEffectHandler>(p.sword, e => e.lightningObject = Prefabs.Get("lightning")); // THUNDER_BLADE zaps

        // The player's throwing knife (trigger recalls it to the hand).
        var knifeGo = Obj("ThrowingKnife", (Transform)null, HomeBase.StartPos + new Vector3(0.3f, 0.05f, 0.3f), "PlayerWeapon");
        Body(knifeGo);
        Box(knifeGo, new Vector3(0.04f, 0.02f, 0.25f));
        Art(knifeGo);
        Add<VRTK_InteractableObject>(knifeGo, i => i.isGrabbable = true);
        Add<VRTK_FixedJointGrabAttach>(knifeGo);
        Add<BladeCreator>(knifeGo, b => { b.applyToMeshCollider = false; b.generateOnStart = true; b.colorsToIgnore = new Color[0]; b.sprite = Sprite("knife"); b.modifications = Prefabs.BladeMods("knife"); });
        var trail = Obj("Trail", knifeGo);
        p.knife = Add<ItemThrowingKnife>(knifeGo, k =>
        {
            k.throwSound = Clip("knife_throw");
            k.readySound = Clip("knife_ready");
            k.trail = trail.transform;
            k.explosionEffect = Prefabs.Get("explosion");
            k.burningParticles = Prefabs.Get("effect_fire");
            k.lightingEffect = Prefabs.Get("lightning");
            k.velocityEstimatorLeft = p.left.velocity;
            k.velocityEstimatorRight = p.right.velocity;
        });
        p.player.throwingKnife = p.knife;
        // As the project's physics layers do: the knife passes through the player's own physics hands.
        Physics.IgnoreCollision(knifeGo.GetComponent<Collider>(), p.left.hand.GetComponent<Collider>());
        Physics.IgnoreCollision(knifeGo.GetComponent<Collider>(), p.right.hand.GetComponent<Collider>());
        return p;
    }

    static Hand BuildHand(GameObject rig, bool left)
    {
        string side = left ? "Left" : "Right";
        var h = new Hand();
        h.controller = Obj(side + "Controller", rig, new Vector3(left ? -0.25f : 0.25f, 1.2f, 0.3f));
        h.events = Add<VRTK_ControllerEvents>(h.controller);
        Add<VRTK_InteractTouch>(h.controller);
        Add<VRTK_InteractGrab>(h.controller);
        var use = typeof(VRTK_ControllerEvents).Assembly.GetType("VRTK.VRTK_InteractUse");
        if (use != null)
        {
            SerializedDefaults(h.controller.AddComponent(use), 0);
        }
        Box(h.controller, new Vector3(0.1f, 0.1f, 0.1f), true);
        Body(h.controller, true, false);
        h.velocity = Add<VelocityEstimator>(h.controller);

        // The controller's hand box: the physics hand is driven toward it.
        var handBox = Obj(side + "HandCollider", h.controller, Vector3.zero);
        var handBoxCol = Box(handBox, new Vector3(0.08f, 0.08f, 0.12f), true);

        var toucher = Obj(side + "InventoryToucher", h.controller, Vector3.zero, "InventoryToucher");
        Add<SphereCollider>(toucher, s => { s.radius = 0.05f; s.isTrigger = true; });
        h.toucher = Body(toucher, true, false);

        // Locomotion and turning parts (Settings switches them on and off).
        h.movement = Obj(side + "Movement", h.controller);
        h.touchpad = Add<VRTK_TouchpadControl>(h.movement);
        h.slide = Add<VRTK_SlideObjectControlAction>(h.movement, s => s.maximumSpeed = 3.75f);
        h.snapTurn = Add<VRTK_SnapRotateObjectControlAction>(Obj(side + "SnapTurn", h.controller));
        h.smoothTurn = Add<VRTK_RotateObjectControlAction>(Obj(side + "SmoothTurn", h.controller));

        // UI pointer (inventory panel, compendium).
        h.pointerRenderer = Add<VRTK_StraightPointerRenderer>(h.controller, x => x.enabled = false);
        h.uiPointer = Add<VRTK_UIPointer>(h.controller, x => x.enabled = false);
        h.pointer = Add<VRTK_Pointer>(h.controller, x => x.enabled = false);

        // Settings that depend on the controller model.
        Add<ControllerDependency>(h.controller);
        Add<DisableDefaultControllerModel>(Obj(side + "DefaultModel", h.controller));

        // The physics hand: an empty hand punches (HandBase is a SwordBase).
        h.hand = Obj(side + "Hand", h.controller, Vector3.zero, "PlayerHands"); // ArrowPullback grabs the string with "PlayerHands"
        var handRb = Body(h.hand, false, false);
        Box(h.hand, new Vector3(0.08f, 0.08f, 0.12f));
        Art(h.hand);
        var handVelocity = Add<Velocity>(h.hand);
        Add<HandBase>(h.hand, b =>
        {
            b.inventoryToucher = h.toucher;
            b.leftHand = left;
            b.controllerPhysics = handRb;
            b.originalHandBoxCol = handBoxCol;
            b.handleVelocity = handVelocity;
            b.tipVelocity = handVelocity;
            b.minVelocityForSwingSound = 3f;
            b.swingSound = Clip("swing");
            b.displayName = "HAND";
            b.showHightlightInfo = false;
        });
        Add<HandattachHelper>(Obj(side + "HandModel", h.hand, new Vector3(0, 0, -0.05f)));
        return h;
    }
}
