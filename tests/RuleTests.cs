/*
 * Calls the methods behind the game's features directly, on the freshly loaded scene that
 * SceneTest provides, covering gun settings parsing, slot prefixes, ammo and magazine counts, HUD
 * panel switching, zombie targeting, the attack cooldown and spawn point use. Each test passes
 * chosen inputs, bad ones included, and asserts the values, log lines or exceptions that follow.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules, branches and error paths that the game's features rest on.
public class RuleTests : SceneTest
{
    [Fact]
    public void GunSettings_ReadsNameValuePairsForFilledSlotsAndLogsWhatItApplied()
    {
        GunSelection guns = player.gunSelection;
        // Pairs are read as a name and then a value; the unknown name bogus is skipped, and only
        // the pairs that were applied appear in the log.
        Assert.Equal("Custom Gun Settings: primary_startAmmo:12, secondary_damage:7.",
            Logged(() => guns.GunSettings(new[] { "primary_startAmmo", "12", "bogus", "3", "secondary_damage", "7" })));
        Assert.Equal((12, 7), (guns.primaryWeapon.startAmmo, guns.secondaryWeapon.damage));
        // Empty input logs None., but input where nothing applies logs the bare prefix with no
        // period.
        Assert.Equal("Custom Gun Settings: None.", Logged(() => guns.GunSettings(new string[0])));
        Assert.Equal("Custom Gun Settings:", Logged(() => guns.GunSettings(new[] { "bogus", "3" })));
        // A name for the empty melee slot throws NullReferenceException, and a value that is not a
        // number throws FormatException.
        Assert.Throws<NullReferenceException>(() => guns.GunSettings(new[] { "melee_damage", "5" }));
        Assert.Throws<FormatException>(() => guns.GunSettings(new[] { "primary_damage", "lots" }));
    }

    [Fact]
    public void SetGunSettingsByPlayerSlot_PrefixesEachNameOnceInPlace()
    {
        Items item = new GameObject("Item").AddComponent<Items>();
        string[] keys = { "damage", "5", "secondary_startAmmo", "6" };
        // The same array comes back, changed in place; a second call adds no second prefix, and a
        // name that already carries secondary_ is left as it is.
        Assert.Same(keys, item.SetGunSettingsByPlayerSlot(keys, PlayerSlot.secondary));
        item.SetGunSettingsByPlayerSlot(keys, PlayerSlot.secondary);
        Assert.Equal(new[] { "secondary_damage", "5", "secondary_startAmmo", "6" }, keys);
        // The melee slot uses the melee_ prefix.
        Assert.Equal("melee_damage", item.SetGunSettingsByPlayerSlot(new[] { "damage", "1" }, PlayerSlot.melee)[0]);
    }

    [Fact]
    public void HitRangeAndAdjustCountOf_FollowTheirNamedRules()
    {
        GunID gun = Host.Gun();
        // HitRange returns 100 for the gun as loaded and gives back a negative range unchanged.
        Assert.Equal(100, gun.HitRange());
        gun.weaponHitRange = -2;
        Assert.Equal(-2, gun.HitRange());

        // 30 - 18 leaves 12 rounds and 4 - 1 leaves 3 magazines, and an unknown name changes
        // nothing. A reload then gives 30 rounds and 2 magazines, magazine_max restores 4, and
        // ammo with no amount throws IndexOutOfRangeException.
        gun.AdjustCountOf("ammo", -18);
        gun.AdjustCountOf("magazine", -1);
        gun.AdjustCountOf("bogus", 5);
        Assert.Equal((12, 3), (gun.currentAmmo, gun.currentMagazine));
        gun.ReloadWeapon();
        Assert.Equal((30, 2), (gun.currentAmmo, gun.currentMagazine));
        gun.AdjustCountOf("magazine_max");
        Assert.Equal(4, gun.currentMagazine);
        Assert.Throws<IndexOutOfRangeException>(() => gun.AdjustCountOf("ammo"));
    }

    [Fact]
    public void SetObjectsActiveStatus_ShowsOneMenuPanelAgainstTheHudOrSetsEverything()
    {
        Contents hud = Host.Hud();
        string[] names = { "DeadPanel", "PausePanel", "HealthText", "Retry" };
        bool[] Showing() => names.Select(n => hud.GetSpecificObject(n).activeSelf).ToArray();

        // With true and both panel names, only the dead panel shows, the HUD text hides and Retry
        // shows. False with dead_panel hides it and brings the HUD back while Retry stays on. With
        // no names, every object is set to the flag.
        hud.SetObjectsActiveStatus(true, "dead_panel", "pause_panel");
        Assert.Equal(new[] { true, false, false, true }, Showing());
        hud.SetObjectsActiveStatus(false, "dead_panel");
        Assert.Equal(new[] { false, false, true, true }, Showing());
        hud.SetObjectsActiveStatus(true);
        Assert.Equal(new[] { true, true, true, true }, Showing());
        hud.SetObjectsActiveStatus(false);
        Assert.Equal(new[] { false, false, false, false }, Showing());
    }

    [Fact]
    public void SetTarget_TakesTheFirstThenOnlyAStrictlyCloserLivingPlayer()
    {
        // The zombie is at z 10: dead at 9 is 1 away, far at 4 is 6, closerDead at 9.5 is 0.5, and
        // closer at 8 is 2.
        Zombie zombie = ZombieAhead(10);
        GameObject Target(float z, bool alive)
        {
            var g = new GameObject("Target");
            g.AddComponent<Health>().isAlive = alive;
            g.transform.position = new Vector3(0, 0, z);
            return g;
        }
        GameObject dead = Target(9, false), far = Target(4, true), closerDead = Target(9.5f, false), closer = Target(8, true);

        // With no target, the first entry is taken even though it is dead. After that, a target is
        // replaced only by a living one that is strictly closer, so closer (2) can't beat dead (1)
        // but does beat far (6).
        zombie.closestTarget = null;
        zombie.SetTarget(new[] { dead, far });
        Assert.Same(dead, zombie.closestTarget);
        zombie.SetTarget(new[] { far, closerDead, closer });
        Assert.Same(dead, zombie.closestTarget);
        zombie.closestTarget = far;
        zombie.SetTarget(new[] { closerDead, closer });
        Assert.Same(closer, zombie.closestTarget);
    }

    [Fact]
    public void Attack_HitsAtOnceThenWaitsOutTheCooldown()
    {
        // The zombie hits at once (100 to 75), does not hit again within 21 waits, and hits again
        // by 23 (down to 50).
        ZombieAhead(1.5f);
        Health health = player.GetComponent<Health>();
        Play("wait 1");
        Assert.Equal(75, health.currentHealth);
        Play("wait 20");
        Assert.Equal(75, health.currentHealth);
        Play("wait 2");
        Assert.Equal(50, health.currentHealth);
    }

    [Fact]
    public void Spawning_TakesOnlyFreePointsWaitsWhenAllAreTakenAndFreesThePointsOfTheDead()
    {
        ZombieOrganizer organizer = Organizer();
        // With points 0 to 3 and 5 taken, point 4 is returned and marked occupied.
        organizer.occupied.AddRange(new[] { 0, 1, 2, 3, 5 });
        Assert.Equal(organizer.zombieSpawns[4].transform.position, organizer.NewZombiePosition());
        Assert.Equal(4, organizer.occupied.Last());

        // With those points taken nothing spawns. Freeing point 2 lets the next zombie spawn
        // there, and its death frees point 2 again.
        Play("wait 60");
        Assert.Empty(Zombies());
        organizer.occupied.Remove(2);
        Play("wait 1");
        Zombie zombie = Zombies().Single();
        Assert.Equal(2, zombie.GetRandNum());
        zombie.GetComponent<Health>().AdjustHealth(-100);
        Play("wait 2");
        Assert.DoesNotContain(2, organizer.occupied);
    }
}
