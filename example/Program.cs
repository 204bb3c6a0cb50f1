// The example does the engine's part and no more. It builds the scene and the prefabs that
// Resources.Load asks for, stands for the guns' animation clips, and runs frames of 0.1 s, one for
// each command read from standard input, printing the screen as text after each.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

public static class Host
{
    /// <summary>
    /// Each command is one line of words split on spaces; anything that matches no case, lacks a
    /// word or has a bad number prints this text and runs no frame.
    /// </summary>
    public const string Usage = "commands: press K | release K (K: a KeyCode name, Mouse0, Mouse1 or Jump), axis Vertical|Horizontal V, look X Y Z, click Resume|Retry|Quit, wait N";
    /// <summary>
    /// Set through Application.quitting; once true, the input loop and the frame loops stop, Frame
    /// returns before touching the scene, and Screen prints only "(quit)".
    /// </summary>
    public static bool quit;
    /// <summary>
    /// The gun and its isReloading value from the last frame that had an enabled animator, so Frame
    /// can spot isReloading turning from true to false on one gun.
    /// </summary>
    static GunID lastGun;
    static bool wasReloading;

    /// <summary>
    /// Invariant culture makes float.Parse and Format use a dot, so "axis Vertical 0.5" parses the
    /// same on every machine. The builder must be registered before Load calls LoadScene, which
    /// looks it up by name. The prefabs are built once, since Resources.Put takes them out of the
    /// scene list that each scene load destroys.
    /// </summary>
    static Host()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Application.quitting += () => quit = true;
        SceneManager.builders["Main"] = BuildScene;
        BuildPrefabs();
    }

    public static void Main()
    {
        // Screen finds the HUD and the player by tag, so a scene must be loaded and run a frame
        // before the first print.
        Load();
        Console.WriteLine(Screen());
        for (string line; !quit && (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(Command(line) + Screen());
        }
    }

    /// <summary>
    /// Resets what a previous game may have left: the quit flag, a changed time scale (Frame scales
    /// deltaTime by it), and keys or axes still held. The frame after LoadScene runs every new
    /// behaviour's Start and first Update before anything is printed.
    /// </summary>
    public static void Load()
    {
        quit = false;
        Time.timeScale = 1;
        Input.Clear();
        SceneManager.LoadScene("Main");
        Frame();
    }

    public static Player Player() => GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();

    /// <summary>
    /// BuildScene makes no HUD, so this finds one only if a copy of the HUD prefab is in the scene
    /// and active; otherwise GetComponent is called on null and throws.
    /// </summary>
    public static Contents Hud() => GameObject.FindGameObjectWithTag("HUD").GetComponent<Contents>();

    public static GunID Gun() => Player().gunSelection.GetGunIDFromCurrentSlot();

    // One command, then its frames; returns what it has to say about the command itself.
    public static string Command(string line)
    {
        // RemoveEmptyEntries lets words be split by several spaces; an empty line gives no words,
        // so w[0] throws IndexOutOfRangeException and the usage text is returned.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        try
        {
            switch (w[0])
            {
                // The when clause guards both words: "press Mouse0" passes because Mouse0 is a
                // KeyCode name and Input.GetMouseButton(0) reads it as "Mouse0", while an unknown
                // key falls to the usage text.
                case "press" or "release" when w[1] == "Jump" || Enum.TryParse(w[1], out KeyCode _):
                    if (w[0] == "press")
                    {
                        Input.Press(w[1]);
                    }
                    else
                    {
                        Input.Release(w[1]);
                    }
                    break;
                case "axis" when w[1] is "Vertical" or "Horizontal":
                    Input.SetAxis(w[1], float.Parse(w[2]));
                    break;
                case "look":
                    Transform camera = Camera.main.transform;
                    // Turns the camera to face the point X Y Z from where it stands; the camera's
                    // ray later follows this forward vector.
                    camera.forward = (new Vector3(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[3])) - camera.position).normalized;
                    break;
                case "click":
                    GameObject button = Hud().GetSpecificObject(w[1]);
                    // A button under a hidden panel is not active in the hierarchy, so clicking it
                    // is refused and no frame runs.
                    if (button == null || !button.activeInHierarchy)
                    {
                        return w[1] + " does not show\n";
                    }
                    button.GetComponent<Button>().onClick.Invoke();
                    break;
                case "wait":
                    // "wait 10" runs ten frames, one second of game time at time scale 1; zero or
                    // a negative count runs none.
                    frames = int.Parse(w[1]);
                    break;
                default:
                    return Usage + "\n";
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException or FormatException)
        {
            return Usage + "\n";
        }
        // A quit raised during a frame cuts the remaining frames short.
        for (int i = 0; i < frames && !quit; i++)
        {
            Frame();
        }
        return "";
    }

    // A frame, then the guns' animation clips: a shot each frame while isShooting is set, and
    // ReloadWeapon when isReloading is cleared.
    public static void Frame()
    {
        // Every frame lasts 0.1 s before time scaling.
        Engine.Frame(0.1f);
        if (quit)
        {
            return;
        }
        GunID gun = Gun();
        Animator animator = gun.GetComponent<Animator>();
        // With the animator off, no shot is fired and lastGun and wasReloading keep the values of
        // the last enabled frame.
        if (!animator.enabled)
        {
            return;
        }
        // One shot per frame, so holding isShooting for a second of frames fires ten shots.
        if (animator.GetBool("isShooting"))
        {
            gun.ShootRaycast();
        }
        bool reloading = animator.GetBool("isReloading");
        // Reload happens on the falling edge only: frame n has isReloading true, frame n+1 has it
        // false on the same gun, and ReloadWeapon runs once. After a scene load the old gun is
        // destroyed and compares equal to null, so it never matches the new gun.
        if (gun == lastGun && wasReloading && !reloading)
        {
            gun.ReloadWeapon();
        }
        lastGun = gun;
        wasReloading = reloading;
    }

    public static string Screen()
    {
        if (quit)
        {
            return "(quit)";
        }
        Contents hud = Hud();
        Player player = Player();
        // HUD texts come first in the order of the HUD's object list, then those of the player's
        // item-stats panel; objects that are hidden or have no Text are skipped.
        var texts = hud.objects.Concat(player.GetItemStatsHUD().objects)
            .Where(o => o.activeInHierarchy && o.GetComponent<Text>() != null).Select(o => o.GetComponent<Text>().text);
        // Non-text objects, such as panels, buttons and ItemStats, are listed by name only while
        // shown, and ItemStats gets the colour of its Image.
        var shown = hud.objects.Where(o => o.activeInHierarchy && o.GetComponent<Text>() == null).Select(o => o.name
            + (o.GetComponent<Image>() != null ? " (" + ColorName(o.GetComponent<Image>().color) + ")" : ""));
        GunID gun = player.gunSelection.GetGunIDFromCurrentSlot();
        Animator animator = gun.GetComponent<Animator>();
        var lines = new[]
        {
            "HUD: " + string.Join(" | ", texts),
            "Showing: " + string.Join(", ", shown) + " | Cursor: " + Cursor.lockState + " | Time scale: " + Time.timeScale,
            "Gun: " + gun.type + " in " + player.gunSelection.currentSlot + (gun.gameObject.activeSelf ? "" : " (hidden)")
                + " | Animator" + (animator.enabled ? "" : " (off)") + ": " + string.Join(" ", animator.parameters.Select(p => p.Key + "=" + p.Value)),
            "Sounds playing: " + Engine.scene.Count(g => g.GetComponent<AudioSource>()?.isPlaying == true),
        }.Concat(Engine.scene.Where(g => g.GetComponent<Zombie>() != null).Select(g => g.name + " at " + Format(g.transform.position)
            + " " + ColorName(g.GetComponent<MeshRenderer>().material.color)));
        return string.Join("\n", lines) + "\n";
    }

    static string Format(Vector3 v) => string.Format("({0:0.0}, {1:0.0}, {2:0.0})", v.x, v.y, v.z);

    /// <summary>
    /// Only red and blue are compared: (1, 0, 0) gives red, (0, 0, 1) blue, and green or a default
    /// colour gives none.
    /// </summary>
    static string ColorName(Color c) => c.r > c.b ? "red" : c.b > c.r ? "blue" : "none";

    /// <summary>
    /// An object without a parent starts inactive, so the Wake in AddComponent runs no Awake while
    /// fields are still being filled in; children stay active themselves but are inactive in the
    /// hierarchy until the root is activated.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        if (parent == null)
        {
            g.SetActive(false);
        }
        g.transform.parent = parent;
        return g;
    }

    static GameObject[] Children(Transform parent, params string[] names) => names.Select(n => Make(n, parent)).ToArray();

    static void BuildScene()
    {
        GameObject organizer = Make("ZombieOrganizer", null, "ZombieOrganizer");
        Contents spawner = Make("ZombieSpawns", organizer.transform).AddComponent<Contents>();
        // Six spawn points in a row twelve units ahead: with i from 0 to 5, x = 2i − 5 gives −5,
        // −3, −1, 1, 3 and 5.
        spawner.objects = Children(spawner.transform, "Spawn 1", "Spawn 2", "Spawn 3", "Spawn 4", "Spawn 5", "Spawn 6");
        for (int i = 0; i < spawner.objects.Length; i++)
        {
            spawner.objects[i].transform.localPosition = new Vector3(2 * i - 5, 0, 12);
        }
        // Assigned while the organizer is still inactive, so its Awake, which runs at activation
        // below, already sees the spawner.
        organizer.AddComponent<ZombieOrganizer>().zombieSpawner = spawner;

        GameObject playerObject = Make("Player", null, "Player");
        GameObject camera = Make("Camera", playerObject.transform, "MainCamera");
        camera.AddComponent<Camera>();
        Player player = playerObject.AddComponent<Player>();
        player.primaryWeapon = GunType.AK47;
        player.secondaryWeapon = GunType.M9;
        player.gunSettings = new[] { "primary_damage", "34", "secondary_weaponHitRange", "30" };
        player.gunSelection = camera.AddComponent<GunSelection>();
        playerObject.AddComponent<Health>().entityType = EntityType.player;
        playerObject.AddComponent<FirstPersonController>();
        playerObject.AddComponent<CharacterController>();

        // With the camera at the origin, "look 1.5 0 0" sends the ray along x into this sphere of
        // radius 0.3, which it enters at distance 1.2.
        GameObject shop = Make("MP5 Shop Item");
        shop.transform.localPosition = new Vector3(1.5f, 0, 0);
        shop.AddComponent<SphereCollider>().radius = 0.3f;
        Items item = shop.AddComponent<Items>();
        item.type = ItemType.Weapon;
        item.gunType = GunType.MP5;
        item.slot = PlayerSlot.primary;
        item.price = 300;
        item.gunSettingsWithoutPrefixes = new[] { "damage", "50", "weaponHitRange", "40" };

        // Each SetActive runs Awake for its own tree, so the organizer's behaviours wake before
        // the player's, and the player's before the shop's.
        organizer.SetActive(true);
        playerObject.SetActive(true);
        shop.SetActive(true);
    }

    static void BuildPrefabs()
    {
        GameObject hud = Make("HUD", null, "HUD");
        Contents contents = hud.AddComponent<Contents>();
        // The HUD's object list keeps this order: six texts, ItemStats, the two panels, then
        // Resume, Retry and Quit.
        GameObject[] texts = Children(hud.transform, "HealthText", "AmmoText", "MagazineText", "PointsText", "RoundNumberText", "ZombieCountText");
        GameObject itemStats = Make("ItemStats", hud.transform);
        itemStats.AddComponent<Image>();
        itemStats.AddComponent<Contents>().objects = Children(itemStats.transform, "ItemNameText", "ItemPriceText");
        GameObject[] panels = Children(hud.transform, "PausePanel", "DeadPanel");
        // Resume sits under PausePanel; Retry and Quit sit under DeadPanel, so they can be clicked
        // only while their panel shows.
        GameObject[] buttons = Children(panels[0].transform, "Resume").Concat(Children(panels[1].transform, "Retry", "Quit")).ToArray();
        foreach (GameObject o in texts.Concat(itemStats.GetComponent<Contents>().objects))
        {
            o.AddComponent<Text>();
        }
        foreach (GameObject o in buttons)
        {
            o.AddComponent<Button>();
        }
        // The panels and ItemStats start hidden and stay off the screen text until something
        // activates them.
        foreach (GameObject o in panels.Append(itemStats))
        {
            o.SetActive(false);
        }
        contents.objects = texts.Append(itemStats).Concat(panels).Concat(buttons).ToArray();
        Resources.Put("HUD", hud);

        GameObject zombie = Make("Zombie");
        zombie.AddComponent<MeshRenderer>();
        zombie.AddComponent<SphereCollider>();
        zombie.AddComponent<AIPath>();
        zombie.AddComponent<Health>().entityType = EntityType.zombie;
        zombie.AddComponent<Zombie>();
        Resources.Put("Zombie", zombie);

        GameObject sound = Make("InstantiatedSound");
        sound.AddComponent<InstantiatedSoundController>();
        Resources.Put("InstantiatedSound", sound);

        // Arguments after the slot: starting ammo, starting magazines, hit range, damage and sound
        // length in seconds.
        Gun("a_AK47_anim", GunType.AK47, PlayerSlot.primary, 30, 4, -1, 25, 0.4f);
        Gun("a_HK_MP5_anim", GunType.MP5, PlayerSlot.primary, 30, 4, 50, 20, 0.3f);
        Gun("a_M16_anim", GunType.M16, PlayerSlot.primary, 30, 4, -1, 30, 0.4f);
        Gun("a_MK11_anim", GunType.MK11, PlayerSlot.primary, 20, 3, -1, 45, 0.6f);
        Gun("b_M9_anim", GunType.M9, PlayerSlot.secondary, 15, 3, 40, 15, 0.3f);
    }

    static void Gun(string path, GunType type, PlayerSlot slot, int ammo, int magazines, int range, int damage, float soundSeconds)
    {
        GameObject g = Make(path);
        g.AddComponent<Animator>();
        GunID gun = g.AddComponent<GunID>();
        gun.type = type;
        gun.slot = slot;
        gun.startAmmo = ammo;
        gun.startMagazine = magazines;
        gun.weaponHitRange = range;
        gun.damage = damage;
        // The clip's length is samples divided by 44100: (int)(0.4 × 44100) = 17640 samples gives
        // 0.4 s.
        gun.sound = AudioClip.Create(path + " sound", (int)(soundSeconds * 44100), 1, 44100, false);
        // The prefab leaves the scene and is kept under the same name that Resources.Load is
        // called with.
        Resources.Put(path, g);
    }
}
