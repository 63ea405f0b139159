// Jobs 7 and 8: enemies fight back and the player can die; the wave arena opens the floor's exit.
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    [Fact]
    public void SpawnedWalkerReachesThePlayerItsTouchTakesTheHealthAndDeathLoadsTheHomeBaseAgain()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        var gh = GameHandler.instance;
        var player = gh.playerLiving;
        host.Run("key C");
        host.Run("type spawn enemy_walker");
        var walker = Object.FindObjectOfType<AIWalkToEnemy>();
        var start = walker.transform.position;

        // It registers, sees the player, walks up and its touch takes health off; the hearts follow.
        host.Run("wait 1.5");
        Assert.Contains(walker.GetComponent<EnemyBase>(), gh.globalEnemyList);
        Assert.True(walker.hasSeenTarget);
        Assert.True(Mathf.Abs(walker.transform.position.z) < 0.5f && start.z > 1f); // from 1.5 ahead to the player at z 0
        Assert.InRange(player.health, 1, 5);
        Assert.Contains(TestHost.Screen(), l => l.Contains("heart_half") || l.Contains("heart_empty"));

        for (int i = 0; i < 20 && player.health > 0; i++)
        {
            host.Run("wait 0.5");
        }
        Assert.True(player.health <= 0);
        host.Run("wait 0.1");
        Assert.Contains(TestHost.Screen(), l => l.Contains("YOU ARE DEAD"));

        // The run ends: scene 0 is built again with full health and no enemies.
        host.Run("wait 7");
        Assert.True(player == null);
        Assert.NotSame(gh, GameHandler.instance);
        Assert.Equal(6, GameHandler.instance.playerLiving.health);
        Assert.Empty(GameHandler.instance.globalEnemyList);
        Assert.Equal(1f, Time.timeScale);

        // A spawn position set to two enemies spawns two once the player is near.
        var esp = Object.Instantiate(Prefabs.Get("enemy_spawn_position"), new Vector3(0, 0, 4), Quaternion.identity).GetComponent<EnemySpawnPosition>();
        esp.amount = 2;
        esp.objToSpawn = Prefabs.Get("enemy_walker");
        host.Run("wait 2.5");
        var two = esp.GetComponentsInChildren<EnemyBase>();
        Assert.Equal(2, two.Length);

        // One, killed outright and kept, dies and counts once however it is hit after; the other
        // turns to face a hit from behind it.
        two[1].destroyOnDeath = false;
        two[1].OnDeath(null);
        two[1].DoHit(GameHandler.instance.playerLiving.gameObject, 1);
        Assert.Equal(1, GameHandler.instance.playerLiving.currentKills);
        two[0].rotateOnHitToHitPosition = true;
        two[0].triggerHit = "hit";
        var p0 = two[0].transform.position;
        host.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "hand R {0} {1} {2}", p0.x, p0.y + 0.3f, p0.z + 0.9f));
        host.Run("swing R 0 0 -0.8");
        Assert.Equal(5, two[0].health);
        Assert.True(two[0].transform.forward.z > 0.9f); // it faced the player at -z before

        // A player-tagged collider with no PlayerLiving touching a walker raises no error.
        var logs = new System.Collections.Generic.List<string>();
        var log = Engine.Log;
        Engine.Log = logs.Add;
        var tagged = new GameObject("PlayerTagged");
        tagged.tag = "Player";
        tagged.AddComponent<BoxCollider>();
        tagged.transform.position = two[0].transform.position + Vector3.up * 0.3f;
        host.Run("wait 0.1");
        Engine.Log = log;
        Assert.DoesNotContain(logs, l => l.Contains("Exception"));

        // A hit on the humanoid's helmet keeps the same blow off its body for a moment.
        var humanoid = Object.Instantiate(Prefabs.Get("enemy_humanoid"), new Vector3(2, 0, 3), Quaternion.identity).GetComponent<HumanBase>();
        host.Run("wait 0.1");
        var sword = GameObject.Find("PlayerSword");
        humanoid.GetComponentInChildren<ArmorPiece>().DoHit(sword, 5);
        Assert.Equal(0f, humanoid.DoHit(sword, 5));
        Assert.Equal(20, humanoid.health);
    }

    [Fact]
    public void WaveArenaOpensTheExitAfterItsLastWavesEnemiesDie()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        host.Run("key C");
        host.Run("type generator test_od boss1");
        host.Run("key C");
        host.Run("wait 0.5");
        var waves = Object.FindObjectOfType<BossEnemyWaves>();
        var exit = waves.GetComponentInChildren<FloorCompleteHandler>();
        Assert.False(exit.openPart.activeSelf);

        // Entering its trigger starts the waves; the sword (damage set high) kills each enemy that comes.
        host.Run("key C");
        host.Run("type player sworddamage 100");
        host.Run("key C");
        var p = waves.transform.position;
        host.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "move {0} 0 {1}", p.x, p.z + 2));
        var player = GameHandler.instance.playerLiving;
        for (int i = 0; i < 60 && !exit.openPart.activeSelf; i++)
        {
            host.Run("wait 0.5");
            if (GameHandler.instance.globalEnemyList.Any(e => e.health > 0))
            {
                host.Run("hand R at enemy_");
                host.Run("swing R 0 0.8 0");
                host.Run("swing R 0 -0.4 0");
            }
        }

        // Two waves, one enemy on each of the four spawn points, before the exit opens.
        Assert.True(exit.openPart.activeSelf);
        Assert.False(exit.closedPart.activeSelf);
        Assert.Equal(8, player.currentKills);
    }

    [Fact]
    public void FireOnThePlayerTicksOnePerIntervalWithTheBurningStatus()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        var player = GameHandler.instance.playerLiving;
        player.ApplyEffect(ATTACKTYPE.LIGHTING, 4, 2f); // no status effect of its own, and it blocks none
        player.ApplyEffect(ATTACKTYPE.FIRE, 4, 2f);
        host.Run("wait 0.1");
        Assert.Contains(TestHost.Screen(), l => l.Contains("BURNING"));
        host.Run("wait 3");
        Assert.Equal(3, player.health); // ticks at 0, 0.75 and 1.5 s, one each whatever the fire's damage
        Assert.DoesNotContain(TestHost.Screen(), l => l.Contains("BURNING"));
        player.ApplyEffect(ATTACKTYPE.LIGHTING, 4, 2f); // while the fire's flames still fade out
        host.Run("wait 2");
        Assert.Equal(3, player.health);
    }

    [Fact]
    public void AiWalksLevelOnARaisedFloorStopsAtDeathOverlapsVolleysTakesParriesAndTheKillerPlantTurnsToEitherSide()
    {
        // A fresh start that waits, then spawns NAME through the console and closes it.
        Commands StartAndSpawn(string name, float wait)
        {
            var started = TestHost.Start(TestHost.NewDataFolder());
            started.Run("wait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture));
            started.Run("key C");
            started.Run("type spawn " + name);
            started.Run("key C");
            return started;
        }

        // A walker on a floor at height 5 comes at full speed, and with disableOnDeath its AI stops when it dies.
        var host = StartAndSpawn("enemy_walker", 1f);
        var player = GameHandler.instance.playerLiving;
        var walker = Object.FindObjectOfType<AIWalkToEnemy>();
        var floor = Kit.Obj("RaisedFloor", (Transform)null, new Vector3(0, 4.5f, 0), null, "Ground");
        Kit.Box(floor, new Vector3(10, 1, 10));
        walker.transform.position = new Vector3(0, 5.1f, 4);
        host.Run("move 0 5 0");
        host.Run("wait 1.2");
        Assert.True(walker.transform.position.z < 2.5f); // 1.5 units a second; 1 at most when heading for height 0
        walker.disableOnDeath = true;
        var enemy = walker.GetComponent<EnemyBase>();
        enemy.destroyOnDeath = false;
        enemy.DoHit(player.gameObject, 20);
        Assert.False(walker.enabled);

        // Volleys that overlap (a shot every second, half a second between single shots) each
        // launch their own projectiles, also when the player has walked into one still held.
        host = StartAndSpawn("enemy_bud", 1f);
        var bud = Object.FindObjectOfType<AIRandDirectionBud>();
        bud.shootInterval = 1f;
        bud.delayBetweenSingleProjectileShoot = 0.5f;
        bud.shootOffset = new Vector3(0, 0.5f, 0);
        host.Run("wait 1");
        var first = Object.FindObjectsOfType<BulletBase>();
        Assert.Equal(4, first.Length);
        host.Run("move 0 0 0.4");
        host.Run("wait 3.5");
        Assert.Contains(first, b => b == null);
        Assert.All(first, b => Assert.True(b == null || b.GetComponent<Rigidbody>().constraints == RigidbodyConstraints.None));

        // A humanoid that only takes damage when parried can be hurt after a parry without bullet time.
        host = StartAndSpawn("enemy_humanoid", 1.5f);
        var human = Object.FindObjectOfType<AIHumanoidAttack>();
        human.onlyDamageWhenParried = true;
        human.parryDoesBulletTime = false;
        host.Run("wait 0.5");
        human.EnableSword(); // the attack animation's event
        host.Run("hand R at EnemySword");
        host.Run("swing R 0 0.6 0");
        host.Run("swing R 0 -0.6 0");
        host.Run("wait 0.1");
        Assert.True(human.animo.GetBool("parried"));
        host.Run("hand R at enemy_humanoid(Clone)");
        host.Run("swing R 0.8 0 0");
        host.Run("swing R -0.8 0 0");
        Assert.Equal(20 - 5, human.GetComponent<EnemyBase>().health);

        // A turned slime's dent points along the hit in its own space.
        host = StartAndSpawn("enemy_slime", 1.5f);
        host.Run("wait 0.3");
        var slime = Object.FindObjectOfType<SlimeDeform>();
        var dent = Vector3.zero;
        slime.GetComponent<EnemyBase>().HitEvent += (infos, dmg) => dent = Quaternion.Inverse(slime.transform.rotation) * infos.hitVelocity.normalized;
        host.Run("hand R at enemy_slime(Clone)");
        host.Run("swing R -0.6 0 0");
        host.Run("swing R 0.6 0 0");
        Assert.NotEqual(Vector3.zero, dent);
        Assert.True(Vector3.Distance(dent, slime.GetComponent<MeshRenderer>().material.GetVector("_HitDirection")) < 0.01f);

        // Job 8: the killer plant keeps facing along the line from the player on both sides of it.
        host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        host.Run("key C");
        host.Run("type generator test_od boss2");
        host.Run("key C");
        host.Run("wait 0.5");
        var plant = Object.FindObjectOfType<BossKillerplant>();
        var p = plant.transform.position;
        host.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "move {0} 0 {1}", p.x, p.z + 2));
        host.Run("wait 4");
        foreach (var side in new[] { -2.5f, 2.5f })
        {
            host.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "move {0} 0 {1}", p.x + side, p.z));
            host.Run("wait 0.1");
            Assert.True(Vector3.Dot(plant.transform.forward, new Vector3(-side, 0, 0).normalized) > 0.9f);
        }
    }
}
