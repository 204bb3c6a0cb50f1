/*
 * Drives the example game end to end through SceneTest, whose constructor loads the scene through
 * Host before every test and keeps the player it holds. Tests pass typed command strings to
 * Host.Command through Play, then read HUD text, component fields and Animator parameters to check
 * the result. Logged swaps Console.Out around a call to capture what the game prints, and
 * ZombieAhead waits for the first spawn and moves that zombie into place. Parallel runs are
 * switched off because Console, the time scale, the cursor and the loaded scene are shared by
 * every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using UnityThreading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a freshly loaded scene of the example and plays it with its typed commands.
public abstract class SceneTest
{
    protected readonly Player player;

    /// <summary>
    /// xUnit builds a new instance for each test, so a fresh scene is loaded every time and its
    /// player is cached; a test that loads the scene again must fetch Host.Player() anew.
    /// </summary>
    protected SceneTest()
    {
        Host.Load();
        player = Host.Player();
    }

    /// <summary>
    /// Runs the commands in order and drops the strings Host.Command returns, so a test that checks
    /// a reply calls Host.Command directly.
    /// </summary>
    protected static void Play(params string[] commands) => Array.ForEach(commands, c => Host.Command(c));

    /// <summary>
    /// Finds a HUD child by its object name and reads its Text component, for exact string checks.
    /// </summary>
    protected static string Text(string name) => Host.Hud().GetSpecificObject(name).GetComponent<Text>().text;

    /// <summary>
    /// activeInHierarchy is also false when a parent is hidden, so this tells whether the element
    /// is visible at all.
    /// </summary>
    protected static bool Shows(string name) => Host.Hud().GetSpecificObject(name).activeInHierarchy;

    protected static ZombieOrganizer Organizer() => GameObject.FindGameObjectWithTag("ZombieOrganizer").GetComponent<ZombieOrganizer>();

    protected static Zombie[] Zombies() => Organizer().GetComponentsInChildren<Zombie>();

    /// <summary>
    /// The previous writer is restored in finally, so an action that throws does not leave later
    /// tests writing into this buffer; the result is trimmed, so trailing newlines don't matter.
    /// </summary>
    protected static string Logged(Action action)
    {
        TextWriter output = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(output);
        }
        return log.ToString().Trim();
    }

    // Puts the first zombie of the round straight ahead of the camera.
    protected static Zombie ZombieAhead(float distance)
    {
        // Forty-nine waits is when the first zombie exists: the Rounds test finds none after 47
        // and one after 49. Single throws if there is more than one.
        Play("wait 49");
        Zombie zombie = Zombies().Single();
        zombie.transform.position = new Vector3(0, 0, distance);
        return zombie;
    }
}

// One test for each thing the game does.
public class GameTests : SceneTest
{
    [Fact]
    public void Start_GivesBothGunsWithTheCustomSettingsAndShowsTheHud()
    {
        // Loading again inside Logged captures the settings line printed at start, and the values
        // checked next come from it: AK47 damage 34 and M9 hit range 30.
        Assert.Equal("Custom Gun Settings: primary_damage:34, secondary_weaponHitRange:30.", Logged(Host.Load));
        GunSelection guns = Host.Player().gunSelection;
        Assert.Equal((GunType.AK47, 34), (guns.primaryWeapon.type, guns.primaryWeapon.damage));
        Assert.Equal((GunType.M9, 30), (guns.secondaryWeapon.type, guns.secondaryWeapon.weaponHitRange));
        // At the start the zombie counter shows five still to come in round one.
        Assert.Equal(new[] { "Health: 100", "Ammo: 30/30", "Magazines: 4/4", "Points: 0", "Round Number: 1", "0 Alive / 0 Dead (5 left)." },
            new[] { "HealthText", "AmmoText", "MagazineText", "PointsText", "RoundNumberText", "ZombieCountText" }.Select(Text));
    }

    [Fact]
    public void Rounds_SpawnFiveZombiesThreeSecondsApartAndStartTheNextWhenAllAreDead()
    {
        // No zombie exists after 47 waits and one exists after 49; ZombieAhead relies on this
        // timing.
        Play("wait 47");
        Assert.Empty(Zombies());
        Play("wait 2");
        Assert.Single(Zombies());

        // F clears the first dead zombie before the round has spawned in full; the round still ends.
        Zombies()[0].GetComponent<Health>().AdjustHealth(-100);
        // The kill moves the zombie from alive to dead while four are still to spawn.
        Play("wait 3");
        Assert.Equal("0 Alive / 1 Dead (4 left).", Text("ZombieCountText"));
        // F takes the dead zombie off the count, and the four-left total stays the same.
        Play("press F", "wait 1");
        Assert.Equal("0 Alive / 0 Dead (4 left).", Text("ZombieCountText"));
        Play("wait 23");
        Assert.Empty(Zombies());
        // After these waits the remaining four are all present, each on a different spawn point,
        // as their distinct GetRandNum values show.
        Play("wait 2", "wait 92");
        Assert.Equal(4, Zombies().Length);
        Assert.Equal(4, Zombies().Select(z => z.GetRandNum()).Distinct().Count());

        Array.ForEach(Zombies(), z => z.GetComponent<Health>().AdjustHealth(-100));
        // Once the last zombie is dead the round ends: round two starts with 10 to spawn and none
        // present yet.
        Play("wait 6");
        Assert.Equal("Round Number: 2", Text("RoundNumberText"));
        Assert.Equal(10, Organizer().zombiesToBeSpawned);
        Assert.Empty(Zombies());
    }

    [Fact]
    public void Zombies_ChaseAndHitTheNearestLivingPlayerAndTurnRedAndStillWhenDead()
    {
        // The chase counts as the gap closing by more than 1.5 over ten waits, and a living zombie
        // stays blue.
        Play("wait 49");
        Zombie zombie = Zombies().Single();
        float distance = Vector3.Distance(zombie.transform.position, player.transform.position);
        Play("wait 10");
        Assert.True(Vector3.Distance(zombie.transform.position, player.transform.position) < distance - 1.5f);
        Assert.Equal(Color.blue, zombie.GetComponent<MeshRenderer>().material.color);
        Play("wait 60");
        // One hit takes the player from 100 to 75.
        Assert.Equal(75, player.GetComponent<Health>().currentHealth);

        zombie.GetComponent<Health>().AdjustHealth(-100);
        // The position is read after a short wait so that the dead zombie has stopped; it must not
        // move over the next ten waits, and it turns red.
        Play("wait 2");
        Vector3 position = zombie.transform.position;
        Play("wait 10");
        Assert.Equal(Color.red, zombie.GetComponent<MeshRenderer>().material.color);
        Assert.Equal(position, zombie.transform.position);
    }

    [Fact]
    public void Shoot_CostsARoundAShotAndGivesPointsAndDamageForAHitOnALivingZombie()
    {
        // With the zombie four units ahead, one hit gives 50 points, spends one round (30 to 29)
        // and deals the AK47's custom damage of 34, leaving 66.
        Health zombie = ZombieAhead(4).GetComponent<Health>();
        Play("press Mouse0", "release Mouse0");
        Assert.Equal((50, 29, 66), (player.points, Host.Gun().currentAmmo, zombie.currentHealth));

        // Looking up makes the shot miss: the round is spent but points stay at 50.
        Play("look 0 5 0", "press Mouse0", "release Mouse0");
        Assert.Equal((50, 28), (player.points, Host.Gun().currentAmmo));

        // A zombie at zero health is hit but counts as dead, so no points are given.
        zombie.currentHealth = 0;
        Play("look 0 0 4", "wait 1", "press Mouse0", "release Mouse0");
        Assert.Equal((50, 27), (player.points, Host.Gun().currentAmmo));

        // Holding the trigger with two rounds left fires until the gun is empty, and then the
        // shooting animation flag goes off.
        Host.Gun().currentAmmo = 2;
        Play("press Mouse0", "wait 5");
        Assert.Equal(0, Host.Gun().currentAmmo);
        Assert.False(Host.Gun().GetComponent<Animator>().GetBool("isShooting"));
    }

    [Fact]
    public void Reload_RefillsTheGunAfterItsReloadTimeAndUsesAMagazine()
    {
        GunID gun = Host.Gun();
        // Pressing R with a full gun does not start a reload.
        Play("press R");
        Assert.False(gun.GetComponent<Animator>().GetBool("isReloading"));

        gun.currentAmmo = 12;
        // With 12 rounds the reload starts; after 30 waits it is still running and the counts are
        // unchanged, and two more waits finish it with 30 rounds and one magazine used (4 to 3).
        Play("press R", "wait 30");
        Assert.True(gun.GetComponent<Animator>().GetBool("isReloading"));
        Assert.Equal((12, 4), (gun.currentAmmo, gun.currentMagazine));
        Play("wait 2");
        Assert.Equal((30, 3), (gun.currentAmmo, gun.currentMagazine));

        gun.currentAmmo = 1;
        gun.currentMagazine = 0;
        // With no magazines left R does nothing; MaxAmmo then restores 30 rounds and 4 magazines.
        Play("press R");
        Assert.False(gun.GetComponent<Animator>().GetBool("isReloading"));
        gun.MaxAmmo();
        Assert.Equal((30, 4), (gun.currentAmmo, gun.currentMagazine));
    }

    [Fact]
    public void Switch_ShowsTheGunOfTheChosenSlotAndKeepsTheCurrentOneForAnEmptySlot()
    {
        GunSelection guns = player.gunSelection;
        // Slot 2 shows the M9 with its own 15/15 ammo and hides the AK47.
        Play("press Alpha2", "wait 1");
        Assert.Equal((GunType.M9, "Ammo: 15/15"), (Host.Gun().type, Text("AmmoText")));
        Assert.False(guns.primaryWeapon.gameObject.activeSelf);
        Play("press Alpha1");
        Assert.Equal(GunType.AK47, Host.Gun().type);

        // With the secondary gun destroyed, pressing 2 keeps the primary slot selected and its gun
        // showing.
        UnityEngine.Object.Destroy(guns.secondaryWeapon.gameObject);
        Play("press Alpha2");
        Assert.Equal((PlayerSlot.primary, true), (guns.currentSlot, guns.primaryWeapon.gameObject.activeSelf));
    }

    [Fact]
    public void Shop_ShowsTheItemAndSellsItsGunWithItsSettingsToWhoCanAffordIt()
    {
        // Looking at the shop item and pressing E with 0 points shows its name and price of 300 on
        // a red panel and buys nothing.
        Play("look 1.5 0 0", "press E");
        Contents itemStats = player.GetItemStatsHUD();
        Assert.Equal(new[] { "MP5", "300" }, itemStats.objects.Select(o => o.GetComponent<Text>().text));
        Assert.Equal(new Color(1, 0, 0, 0.4f), itemStats.GetComponent<Image>().color);
        GunID oldGun = Host.Gun();
        Assert.Equal(GunType.AK47, oldGun.type);

        // At 320 points the panel turns blue. Buying logs the MP5 settings, puts the MP5 in the
        // primary slot with damage 50 and range 40, leaves 320 - 300 = 20 points and destroys the
        // AK47, which Unity's == then reports as null.
        player.PointsChange(320);
        Play("wait 1");
        Assert.Equal(new Color(0, 0, 1, 0.4f), itemStats.GetComponent<Image>().color);
        Assert.Equal("Custom Gun Settings: primary_damage:50, primary_weaponHitRange:40.", Logged(() => Play("press E")));
        GunID gun = player.gunSelection.primaryWeapon;
        Assert.Equal((GunType.MP5, 50, 40, 20, PlayerSlot.primary), (gun.type, gun.damage, gun.weaponHitRange, player.points, player.gunSelection.currentSlot));
        Assert.True(oldGun == null);
        // Looking away hides the item panel.
        Play("look 0 5 0");
        Assert.False(Shows("ItemStats"));
    }

    [Fact]
    public void Pause_FreesTheCursorShowsThePanelStopsTimeAndFreezesThePlayerUntilEscapeOrResume()
    {
        // Both ways out of the pause must restore the same state, so the whole pause is checked
        // once for each.
        foreach (string resume in new[] { "press Escape", "click Resume" })
        {
            Play("press Escape");
            Assert.Equal((CursorLockMode.None, true, false, 0f), (Cursor.lockState, Shows("PausePanel"), Shows("HealthText"), Time.timeScale));
            Assert.False(player.GetComponent<FirstPersonController>().enabled || player.GetComponent<CharacterController>().enabled || Host.Gun().GetComponent<Animator>().enabled);
            // Host.Command reports that Retry is not visible on the pause panel, so it can't be
            // clicked there.
            Assert.Equal("Retry does not show\n", Host.Command("click Retry"));
            Play(resume);
            Assert.Equal((CursorLockMode.Locked, false, true, 1f), (Cursor.lockState, Shows("PausePanel"), Shows("HealthText"), Time.timeScale));
            Assert.True(player.GetComponent<FirstPersonController>().enabled && player.GetComponent<CharacterController>().enabled && Host.Gun().GetComponent<Animator>().enabled);
        }
    }

    [Fact]
    public void Death_ShowsTheDeadPanelSwitchesThePlayerOffAndRetryOrQuitFollow()
    {
        // Killing the player shows the dead panel, frees the cursor, and switches off movement and
        // the gun.
        player.GetComponent<Health>().AdjustHealth(-100);
        Play("wait 2");
        Assert.Equal((CursorLockMode.None, true, false), (Cursor.lockState, Shows("DeadPanel"), Shows("HealthText")));
        Assert.False(player.GetComponent<FirstPersonController>().enabled || player.GetComponent<CharacterController>().enabled || Host.Gun().gameObject.activeSelf);

        // Escape twice pauses over the dead panel; Retry from there starts the scene with time running.
        Play("press Escape", "press Escape", "click Retry");
        // Retry loads a new scene with a new player, so from here on the cached player is stale
        // and Host.Player() is used instead.
        Assert.NotSame(player, Host.Player());
        Assert.Equal(("Health: 100", false, 1f), (Text("HealthText"), Shows("DeadPanel"), Time.timeScale));

        Host.Player().GetComponent<Health>().AdjustHealth(-100);
        // Quit clicked on the dead panel is observed through Host.quit.
        Play("wait 2", "click Quit");
        Assert.True(Host.quit);
    }

    [Fact]
    public void GunAnimation_SetsMovementSprintJumpZoomOnTheCurrentGun()
    {
        Animator animator = Host.Gun().GetComponent<Animator>();
        // Speed takes the size of the axis, so negative input gives a positive value: -0.8 gives
        // 0.8.
        Play("axis Vertical 0.5");
        Assert.Equal(0.5f, animator.GetFloat("Speed"));
        Play("axis Vertical -0.8");
        Assert.Equal(0.8f, animator.GetFloat("Speed"));
        Play("axis Horizontal -0.9");
        Assert.Equal(0.9f, animator.GetFloat("Speed"));
        // Shift doubles the sprint multiplier, and jump and the right mouse button set their
        // flags; releasing and waiting resets all three.
        Play("press LeftShift", "press Jump", "press Mouse1");
        Assert.Equal((2f, true, true), (animator.GetFloat("SprintMultiplier"), animator.GetBool("isJumping"), animator.GetBool("isZoomingIn")));
        Play("release LeftShift", "release Mouse1", "wait 10");
        Assert.Equal((1f, false, false), (animator.GetFloat("SprintMultiplier"), animator.GetBool("isJumping"), animator.GetBool("isZoomingIn")));
    }

    [Fact]
    public void GunSound_EachShotPlaysTheClipAndGoesWhenItEnds()
    {
        // A shot creates exactly one scene object with an AudioSource, which plays the gun's clip;
        // after four waits it is destroyed, and the null check through Unity's == detects this.
        Play("press Mouse0", "release Mouse0");
        AudioSource sound = Engine.scene.Select(g => g.GetComponent<AudioSource>()).Single(s => s != null);
        Assert.Equal((Host.Gun().sound, true), (sound.clip, sound.isPlaying));
        Play("wait 4");
        Assert.True(sound == null);
    }

    [Fact]
    public void InterWaitOne_SaysWhetherTheEventWasSignalled()
    {
        // InterWaitOne is checked in both its millisecond and its TimeSpan form: false before Set
        // and true after.
        var signal = new ManualResetEvent(false);
        Assert.False(signal.InterWaitOne(10));
        signal.Set();
        Assert.True(signal.InterWaitOne(TimeSpan.FromMilliseconds(10)));
    }
}
