// Jobs 4-6: melee, bow and throwing knife against enemies spawned from the console.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class CombatTests
{
    /// <summary>Starts the home base, waits for the sword in the right hand, opens the console and spawns name.</summary>
    static (Commands host, EnemyBase enemy) StartWith(string name)
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1.5");
        host.Run("key C");
        host.Run("type spawn " + name);
        host.Run("wait 0.3");
        return (host, GameObject.Find(name + "(Clone)").GetComponent<EnemyBase>());
    }

    /// <summary>Puts the right hand on the enemy, lifts it and brings the sword down through it.</summary>
    static void Slash(Commands host, string enemy)
    {
        host.Run("hand R at " + enemy);
        host.Run("swing R 0 0.8 0");
        host.Run("swing R 0 -0.4 0");
    }

    [Fact]
    public void SwordSwungThroughAnEnemyTakesTheSwordDamageAndKillsItWithItsDrops()
    {
        var (host, walker) = StartWith("enemy_walker");
        var player = GameHandler.instance.playerLiving;
        Assert.Same(GameHandler.instance.itemInRightController.gameObject, GameObject.Find("PlayerSword"));

        Slash(host, "enemy_walker(Clone)");
        Assert.Equal(10 - player.SwordDamage, walker.health);
        Assert.Contains(TestHost.Screen(), l => l == "[text] hit_splash(Clone): 5");

        host.Run("wait 0.8");
        Slash(host, "enemy_walker(Clone)");
        host.Run("wait 0.1");
        Assert.True(walker == null);
        Assert.Equal(1, player.currentKills);

        // The dropped coins fly in to the player standing by and count.
        host.Run("wait 7");
        Assert.Empty(Object.FindObjectsOfType<Coin>());
        Assert.True(player.currentCash > 0);
    }

    [Fact]
    public void SlowTouchDealsNothingAndACritDealsTwoPointThreeTimes()
    {
        var (host, target) = StartWith("enemy_target");
        host.Run("hand R 0 0.9 0.6");
        for (int i = 0; i < 40; i++)
        {
            host.Run("swing R 0 -0.01 0");
        }
        Assert.Equal(1000, target.health);

        host.Run("type player swordcritchance 100");
        host.Run("hand R 0 1.3 0.6");
        host.Run("swing R 0 -0.3 0");
        host.Run("swing R 0 -0.6 0");
        Assert.Equal(1000 - 12, target.health);
        Assert.Contains(TestHost.Screen(), l => l == "[text] hit_splash(Clone): 12");
    }

    /// <summary>
    /// With a target spawned ahead: spawns the bow, grabs it in the left hand, lets the sword go
    /// from the right, holds the bow toward the target and gets ready to pull.
    /// </summary>
    static (Commands host, EnemyBase target) ReadyBow()
    {
        var (host, target) = StartWith("enemy_target");
        foreach (var c in new[] { "move 0 0 -2", "type spawn bow", "wait 0.5", "hand L at bow(Clone)", "press L grip", "press R grip", "release R grip", "hand L 0 1 -4.5" })
        {
            host.Run(c);
        }
        return (host, target);
    }

    /// <summary>The right hand takes the string, pulls it back by back and lets go.</summary>
    static void Shoot(Commands host, float back)
    {
        host.Run("hand R 0 1 -4.55");
        host.Run("press R trigger");
        host.Run(FormattableString.Invariant($"swing R 0 0 {-back}"));
        host.Run("release R trigger");
        host.Run("wait 0.5");
    }

    [Fact]
    public void FullPullReleasedTowardAnEnemyDamagesItByTheArrowDamage()
    {
        var (host, target) = ReadyBow();
        Shoot(host, 0.3f);
        var bow = Object.FindObjectOfType<BowBase>();
        Assert.Equal(1000 - bow.arrowDamage, target.health);
        Assert.Contains(Object.FindObjectsOfType<Arrow>(), a => a.transform.parent == target.transform);
    }

    [Fact]
    public void APullUnderAQuarterFiresNothingAndAPartPullDealsItsShare()
    {
        var (host, target) = ReadyBow();
        Shoot(host, 0.02f);
        Assert.Equal(1000, target.health);
        Assert.Empty(Object.FindObjectsOfType<Arrow>());

        Shoot(host, 0.15f); // pull 0.35 of 0.45: (int)(3 * 0.35 / 0.45) = 2
        Assert.Equal(1000 - 2, target.health);
    }

    [Fact]
    public void TheHandHoldingTheBowCannotTakeTheString()
    {
        var (host, target) = ReadyBow();
        host.Run("hand R 0 1 -4.55");
        host.Run("press L trigger");
        Assert.False(Object.FindObjectOfType<ArrowPullback>().isGrabbing);

        // The free hand can, on a bow without a joint too.
        host.Run("release L trigger");
        var bow = Object.FindObjectOfType<BowBase>();
        Object.DestroyImmediate(bow.GetComponent<ConfigurableJoint>());
        Shoot(host, 0.3f);
        Assert.Equal(1000 - bow.arrowDamage, target.health);
    }

    /// <summary>The trigger on the free left hand brings the knife into it; the hand then rests for the throw.</summary>
    static void KnifeToHand(Commands host)
    {
        foreach (var c in new[] { "hand L 0 0.5 0", "press L trigger", "wait 0.3", "release L trigger", "wait 0.3" })
        {
            host.Run(c);
        }
    }

    /// <summary>Moves the left hand toward the target (+z) and lets go of the knife.</summary>
    static void Throw(Commands host, float step = 0.2f)
    {
        host.Run(FormattableString.Invariant($"swing L 0 0 {step}"));
        host.Run(FormattableString.Invariant($"swing L 0 0 {step}"));
        host.Run("press L grip");
        host.Run("release L grip");
    }

    [Fact]
    public void KnifeThrownAtAnEnemyDamagesItByTheKnifeDamage()
    {
        var (host, target) = StartWith("enemy_target");
        KnifeToHand(host);
        Throw(host);
        host.Run("wait 0.4");
        Assert.Equal(1000 - GameHandler.instance.playerLiving.KnifeDamage, target.health);
        Assert.Contains(TestHost.Screen(), l => l == "[text] hit_splash(Clone): 3");
    }

    [Fact]
    public void ASlowReleaseHidesTheKnifeTheTriggerBringsItBackAndDoubleKnivesThrowTwo()
    {
        var (host, target) = StartWith("enemy_target");
        var knife = GameHandler.instance.playerLiving.throwingKnife;
        KnifeToHand(host);
        Throw(host, 0.01f);
        Assert.False(knife.gameObject.activeSelf);

        KnifeToHand(host);
        Assert.Same(knife.gameObject, GameObject.Find("LeftController").GetComponent<VRTK.VRTK_InteractGrab>().GetGrabbedObject());

        host.Run("type applyupgrade DOUBLE_KNIVES");
        Throw(host);
        Assert.Equal(2, Object.FindObjectsOfType<ItemThrowingKnife>().Count(k => k.GetComponent<Rigidbody>().velocity.z > 2.5f));
    }

    [Fact]
    public void AHomingKnifeThrownWideTurnsIntoAHelmetedEnemy()
    {
        var (host, humanoid) = StartWith("enemy_humanoid");
        host.Run("type applyupgrade HOMING_KNIVES");
        // Thrown at head height and wide: the helmet (a child collider) is nearer than the body.
        foreach (var c in new[] { "hand L 0 2 0", "press L trigger", "wait 0.3", "release L trigger", "wait 0.3", "swing L 0.4 0 0", "swing L 0.4 0 0", "press L grip", "release L grip", "wait 0.3" })
        {
            host.Run(c);
        }
        Assert.Equal(20 - GameHandler.instance.playerLiving.KnifeDamage, humanoid.health);
    }

    [Fact]
    public void TheDeadPlayersRedVignetteStaysWhileTheFatalHitsFlashWouldFade()
    {
        var (host, _) = StartWith("enemy_walker");
        host.Run("type player health 1");
        var player = GameHandler.instance.playerLiving;
        var vignette = player.playerHitEffect.postProcessing.vignette;
        for (int i = 0; i < 50 && player.health > 0; i++)
        {
            host.Run("wait 0.1");
        }
        host.Run("wait 4.5"); // 0.45 s at the death's 0.1 time scale: past the flash's 0.4 s hold
        Assert.True(vignette.enabled);
        Assert.Equal(1f, vignette.settings.opacity);
    }
}
