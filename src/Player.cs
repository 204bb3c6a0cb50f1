/*
 * Declares the gun and slot enums and drives the player each frame. Awake spawns the starting
 * weapons through GunSelection and loads the HUD, and Start then shows the chosen slot and links
 * the HUD back to this player. Every Update mirrors the slot state from GunSelection and, while
 * the player is alive and the cursor is locked, turns input into parameters on the current gun's
 * Animator. It also handles death once and rewrites the HUD texts from health, ammo, points and
 * the ZombieOrganizer round counters.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

public enum GunType
{
    None,
    AK47,
    MP5,
    M16,
    MK11,
    M9,
    Knife
}

public enum PlayerSlot
{
    primary,
    secondary,
    melee
}

public class Player : MonoBehaviour
{
    //This class will be all about detecting player actions and modifying variables accordingly.

    private bool oneShot_dead;

    public int points;
    /// <summary>
    /// These inspector values choose the starting inventory; Update overwrites them from
    /// GunSelection every frame, so after that they only reflect the current state.
    /// </summary>
    public PlayerSlot currentWeapon;
    public GunType primaryWeapon;
    public GunType secondaryWeapon;
    public GunType meleeWeapon = GunType.Knife;

	/// <summary>
	/// Flat key and value pairs that are passed to GunSelection.GunSettings in Awake.
	/// </summary>
	public string[] gunSettings;

    public GunSelection gunSelection;

    private Text healthText;
    private Text ammoText;
    private Text magazineText;
    private Text pointsText;
    private Text roundNumberText;
    private Text zombieCountText;

    private GameObject HUDClone;
    private ZombieOrganizer zo;
    private Contents itemStats;

    // Use this for initialization
    void Awake () {
        // Order matters: the weapons must exist before Start switches slots, and the HUD must
        // exist before Start and Update read HUDClone. An object tagged ZombieOrganizer must also
        // exist in the scene.
        gunSelection.AddWeaponsToInventory(primaryWeapon, secondaryWeapon, meleeWeapon, gunSettings);
        SpawnHUD();
        zo = GameObject.FindGameObjectWithTag("ZombieOrganizer").GetComponent<ZombieOrganizer>();              
    }

    void Start()
    {
        SwitchCurrentGun(currentWeapon);
        HUDClone.GetComponent<Contents>().SetPlayer(this.gameObject);
    }
	
	void Update ()
    {
        currentWeapon = gunSelection.currentSlot;
        primaryWeapon = gunSelection.GetGunTypeFromSlot(PlayerSlot.primary);
        secondaryWeapon = gunSelection.GetGunTypeFromSlot(PlayerSlot.secondary);
        meleeWeapon = gunSelection.GetGunTypeFromSlot(PlayerSlot.melee);

        GunID gun = gunSelection.GetGunIDFromCurrentSlot();
        Health health = GetComponent<Health>();
        CursorLock cursorLock = HUDClone.GetComponent<CursorLock>();
        Contents hud = HUDClone.GetComponent<Contents>();

        // Escape lets the HUD change the cursor lock, and MouseSettings then makes the controllers
        // and the gun animator follow the new lock state.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            hud.Escape();
            MouseSettings();
        }

        if (health.isAlive && cursorLock.lockCursor)
        {
            float forwardSpeed = Input.GetAxis("Vertical");
            float horizontalSpeed = Input.GetAxis("Horizontal");

            // Uses whichever axis is stronger, so diagonal input drives the Speed parameter with
            // its larger part; no input sets it to 0.
            if (forwardSpeed >= 0 || horizontalSpeed >= 0)
            {
                if (forwardSpeed > horizontalSpeed)
                {
                    WeaponAnimation("float","Speed", forwardSpeed, "movement");
                }
                else if (forwardSpeed < horizontalSpeed)
                {
                    WeaponAnimation("float", "Speed", horizontalSpeed, "movement");
                }
                else
                {
                    WeaponAnimation("float", "Speed", forwardSpeed, "movement");
                }
            }
                        
            // This runs after the block above and overwrites its value only when the negative
            // axis is the stronger one.
            if (forwardSpeed + horizontalSpeed < 0)
            {
                // For example, with forward at 0.5 and horizontal at -0.8, the first block sets
                // Speed to 0.5. The sum, -0.3, is negative and forward is the larger value, so
                // this block then passes -0.8, which WeaponAnimation stores as 0.8.
                if (forwardSpeed < horizontalSpeed)
                {
                    WeaponAnimation("float", "Speed", forwardSpeed, "movement");
                }
                else if (forwardSpeed > horizontalSpeed)
                {
                    WeaponAnimation("float", "Speed", horizontalSpeed, "movement");
                }
                else
                {
                    WeaponAnimation("float", "Speed", horizontalSpeed, "movement");
                }
            }
            
            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                // The value must be a boxed float, because WeaponAnimation unboxes it with a float
                // cast; an int literal here would throw.
                WeaponAnimation("float", "SprintMultiplier", 2f);
            }

            if (Input.GetKeyUp(KeyCode.LeftShift))
            {
                WeaponAnimation("float", "SprintMultiplier", 1f);
            }

            if (Input.GetButtonDown("Jump"))
            {
                StartCoroutine(Jump());
            }
            
            // While the button is held, isShooting follows whether the current gun still has ammo,
            // so it drops to false when currentAmmo reaches 0.
            if (Input.GetMouseButton(0))
            {
                if (gun.currentAmmo > 0)
                {
                    WeaponAnimation("bool", "isShooting", true);
                }
                else
                {
                    WeaponAnimation("bool", "isShooting", false);
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                WeaponAnimation("bool", "isShooting", false);
            }
            // A reload starts only when currentAmmo differs from startAmmo and at least one
            // magazine remains.
            if (Input.GetKeyDown(KeyCode.R) && gun.currentAmmo != gun.startAmmo && gun.currentMagazine != 0)
            {
                StartCoroutine(Reload());
            }

            if (Input.GetMouseButtonDown(1))
            {
                
                WeaponAnimation("bool", "isZoomingIn", true);
            }

            if (Input.GetMouseButtonUp(1))
            {
                WeaponAnimation("bool", "isZoomingIn", false);
            }

            // Only keys 1 and 2 switch slots here.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                SwitchCurrentGun(PlayerSlot.primary);
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                SwitchCurrentGun(PlayerSlot.secondary);
            }
        }
        else if (!health.isAlive && cursorLock.lockCursor && !oneShot_dead)
        {
            oneShot_dead = true;
            cursorLock.SetCursorLock(false);
            hud.SetObjectsActiveStatus(true,"dead_panel");
            MouseSettings();
        }

        healthText.text = "Health: " + GetComponent<Health>().currentHealth.ToString();
        ammoText.text = "Ammo: " + gun.currentAmmo + "/" + gun.startAmmo;
        magazineText.text = "Magazines: " + gun.currentMagazine + "/" + gun.startMagazine;
        pointsText.text = "Points: " + points.ToString();
        roundNumberText.text = "Round Number: " + zo.roundNumber;
        // The remaining count is the target minus the dead. In round 1, with 5 to spawn, 1 alive
        // and 2 dead, the text reads "1 Alive / 2 Dead (3 left)."; zombies not yet spawned are
        // counted as left.
        zombieCountText.text = zo.currentlyAlive + " Alive / " + zo.currentlyDead + " Dead (" + (zo.zombiesToBeSpawned - zo.currentlyDead) + " left).";
    }

    /// <summary>
    /// Holds isJumping true for one second. WeaponAnimation looks up the current gun at each call,
    /// so a slot switch during the wait sends the reset to the newly current gun.
    /// </summary>
    public IEnumerator Jump()
    {
        WeaponAnimation("bool", "isJumping", true);
        yield return new WaitForSeconds(1);
        WeaponAnimation("bool", "isJumping", false);
    }

    /// <summary>
    /// Keeps isReloading true for as long as GetReloadTime gives for the current slot's gun type.
    /// </summary>
    public IEnumerator Reload()
    {
        WeaponAnimation("bool", "isReloading", true);
        yield return new WaitForSeconds(GetReloadTime());
        WeaponAnimation("bool", "isReloading", false);
    }

    /// <summary>
    /// Sets one Animator parameter on the current slot's gun, choosing the method by type name:
    /// "bool", "int", "float" or "trigger". Values are unboxed with exact casts, so each must
    /// already have that type. For "float", a second value of "movement" stores the absolute value,
    /// and a second value with any other text sets nothing.
    /// </summary>
    public void WeaponAnimation(string animType, string animKey, params object[] value)
    {
        Animator animator = gunSelection.GetGunIDFromCurrentSlot().GetComponent<Animator>();

        if (animType == "bool")
        {
            animator.SetBool(animKey, (bool)value[0]);
        }
        if (animType == "int")
        {
            animator.SetInteger(animKey, (int)value[0]);
        }
        if (animType == "float")
        {
            if (value.Length > 1)
            {
                if (value[1].ToString() == "movement")
                {
                    float forwardSpeed = (float)value[0];
                    if (forwardSpeed < 0)
                    {
                        animator.SetFloat(animKey, -forwardSpeed);
                    }
                    else
                    {
                        animator.SetFloat(animKey, forwardSpeed);
                    }
                }
            }
            else
            {
                animator.SetFloat(animKey, (float)value[0]);
            }
            
        }
        if (animType == "trigger")
        {
            animator.SetTrigger(animKey);
        }
    }

    public void SwitchCurrentGun(PlayerSlot slot)
    {
        gunSelection.SwitchWeaponSlot(slot);
    }

    public void PointsChange(int value)
    {
        points += value;
    }

    /// <summary>
    /// Loads and clones the HUD prefab, then caches text fields by exact child object name from its
    /// Contents list; any name that is not found leaves its field null.
    /// </summary>
    public void SpawnHUD()
    {
        GameObject hud = Resources.Load("HUD") as GameObject;
        HUDClone = Instantiate(hud) as GameObject;
        Contents contents = HUDClone.GetComponent<Contents>();

        foreach (GameObject o in contents.objects)
        {
            string objectName = o.name;
            if (objectName == "HealthText")
            {
                healthText = o.GetComponent<Text>();
            }
            if (objectName == "AmmoText")
            {
                ammoText = o.GetComponent<Text>();
            }
            if (objectName == "MagazineText")
            {
                magazineText = o.GetComponent<Text>();
            }
            if (objectName == "PointsText")
            {
                pointsText = o.GetComponent<Text>();
            }
            if (objectName == "ItemStats")
            {
                itemStats = o.GetComponent<Contents>();
            }
            if (objectName == "RoundNumberText")
            {
                roundNumberText = o.GetComponent<Text>();
            }
            if (objectName == "ZombieCountText")
            {
                zombieCountText = o.GetComponent<Text>();
            }
        }
    }

    /// <summary>
    /// Gives the reload time in seconds for each gun type; types without a case, such as Knife or
    /// None, give 0.
    /// </summary>
    public float GetReloadTime()
    {
        GunType type = gunSelection.GetGunTypeFromSlot(currentWeapon);
        float reloadTime = 0;
        switch (type)
        {
            case GunType.AK47:
                reloadTime = 3.167f;
                    break;
            case GunType.MP5:
                reloadTime = 3.333f;
                break;
            case GunType.M9:
                reloadTime = 2.5f;
                break;
            case GunType.M16:
                reloadTime = 3.333f;
                break;
            case GunType.MK11:
                reloadTime = 3.1f;
                break;
        }
        return reloadTime;
    }

    /// <summary>
    /// Returns the ItemStats panel that SpawnHUD cached, so it is set only after Awake.
    /// </summary>
    public Contents GetItemStatsHUD()
    {
        return itemStats;
    }

    /// <summary>
    /// One flag drives three components: the first-person controller, the character controller and
    /// the current gun's animator are all enabled when the cursor is locked and disabled when it is
    /// not.
    /// </summary>
    public void MouseSettings()
    {
        CursorLock cursorLock = HUDClone.GetComponent<CursorLock>();
        GunID gun = GetComponentInChildren<GunSelection>().GetGunIDFromCurrentSlot();
        Animator animator = gun.gameObject.GetComponent<Animator>();
        GetComponent<FirstPersonController>().enabled = cursorLock.lockCursor;
        GetComponent<CharacterController>().enabled = cursorLock.lockCursor;
        animator.enabled = cursorLock.lockCursor;
    }
}
