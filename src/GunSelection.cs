/*
 * Manages a player's three weapon slots and the buying of priced items. Each frame a ray from the
 * main camera through the mouse looks for items in reach and shows their name and price on the
 * player's HUD panel. On E, with enough points, it charges the player and hands this object to the
 * item, which calls back into SetWeaponsToInventory. Weapons are prefabs loaded by gun type,
 * parented here and placed at per-type offsets. currentSlot decides which slot weapon the other
 * methods act on, and settings arrive as flat key and value string pairs written onto the slot
 * weapons after spawning.
 */
using UnityEngine;

using System.Collections.Generic;

using UnityEngine.UI;

public class GunSelection : MonoBehaviour {

    /// <summary>
    /// Maximum ray length in world units for item detection; the miss line drawn in ItemRaycast
    /// uses the same length.
    /// </summary>
    public float itemPickupRange = 2;

    //Reworking item pickup system.
    public PlayerSlot  currentSlot;
    public GunID       primaryWeapon;
    public GunID       secondaryWeapon;
    public GunID       meleeWeapon;
    /// <summary>
    /// Measured from the hit object's position to this object's position, not from the ray's hit
    /// point; it is reset to 0 when the ray hits nothing.
    /// </summary>
    public float       distance;
    /// <summary>
    /// The last collider object hit by the ray, whether or not it is an item.
    /// </summary>
    public GameObject currentHitObject;
    private Player     player;
    private Contents   itemStats;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        ItemRaycast();
    }

    void Awake()
    {
        // The Player sits on this object or on a parent; ItemRaycast and ShowItemStats use its
        // points and its HUD panel.
        player = GetComponentInParent<Player>();
    }

    /// <summary>
    /// Builds the starting inventory: it spawns the primary and secondary weapons unless their type
    /// is None, then applies the settings. The melee argument is not read here, so meleeWeapon
    /// keeps whatever it already references.
    /// </summary>
    public void AddWeaponsToInventory(GunType primary, GunType secondary, GunType melee, params string[] values)
    {
        if (primary != GunType.None)
        {
            primaryWeapon = SpawnNewWeapon(primary).GetComponent<GunID>();
        }

        if (secondary != GunType.None)
        {
            secondaryWeapon = SpawnNewWeapon(secondary).GetComponent<GunID>();
        }

        // This must run after spawning, because GunSettings writes straight into the slot fields
        // and needs the new GunIDs to be in them.
        GunSettings(values);
    }

    /// <summary>
    /// Replaces the weapon in one slot with a newly spawned gun, destroys the old one, switches to
    /// that slot, then applies the bought settings. A gun with no prefab changes nothing.
    /// </summary>
    public void SetWeaponsToInventory(GunType gun, PlayerSlot slot, params string[] values)
    {
        GameObject spawned = SpawnNewWeapon(gun);

        if (spawned == null)
        {
            return;
        }

        GunID newGun = spawned.GetComponent<GunID>();
        // Hides the weapon that is showing before the swap, if the current slot holds one.
        if (GetGunIDFromCurrentSlot() != null)
        {
            GetGunIDFromCurrentSlot().gameObject.SetActive(false);
        }
        // The new gun starts hidden, so SwitchWeaponSlot below is the only step that makes a
        // weapon visible.
        newGun.gameObject.SetActive(false);

        switch (slot)
        {
            case PlayerSlot.primary:
                if (primaryWeapon != null)
                {
                    // Replacing a slot frees the previous gun object, and the slot field then
                    // points at the new gun.
                    Destroy(primaryWeapon.gameObject);
                }

                primaryWeapon = newGun;
                break;
            case PlayerSlot.secondary:
                if (secondaryWeapon != null)
                {
                    Destroy(secondaryWeapon.gameObject);
                }

                secondaryWeapon = newGun;
                break;
            case PlayerSlot.melee:
                if (meleeWeapon != null)
                {
                    Destroy(meleeWeapon.gameObject);
                }

                meleeWeapon = newGun;
                break;
        }

        // Switching to the slot that was just filled makes the new gun current and visible.
        // GunSettings then writes to the slot fields, so keys with this slot's prefix reach the
        // new gun.
        SwitchWeaponSlot(slot);
        GunSettings(values);
    }

    /// <summary>
    /// Shows one slot's weapon. If the requested slot is empty, currentSlot stays as it was and
    /// that slot's weapon is shown again; for example, pressing 2 with only a primary leaves the
    /// primary showing.
    /// </summary>
    public void SwitchWeaponSlot(PlayerSlot slot)
    {
        // Every active GunID child is hidden first, so only the one weapon activated below stays
        // visible.
        ShutOffAllWeapons();

        switch (slot)
        {
            case PlayerSlot.primary:
                if (primaryWeapon != null)
                {
                    currentSlot = PlayerSlot.primary;
                    primaryWeapon.gameObject.SetActive(true);
                }
                else
                {
                    GetGunIDFromCurrentSlot().gameObject.SetActive(true);
                }
                
                break;
            case PlayerSlot.secondary:
                if (secondaryWeapon != null)
                {
                    currentSlot = PlayerSlot.secondary;
                    secondaryWeapon.gameObject.SetActive(true);
                }
                else
                {
                    GetGunIDFromCurrentSlot().gameObject.SetActive(true);
                }

                break;
            case PlayerSlot.melee:
                if (meleeWeapon != null)
                {
                    currentSlot = PlayerSlot.melee;
                    meleeWeapon.gameObject.SetActive(true);
                }
                else
                {
                    GetGunIDFromCurrentSlot().gameObject.SetActive(true);
                }

                break;
        }
    }

    /// <summary>
    /// Returns null when the current slot holds no weapon; not every caller checks.
    /// </summary>
    public GunID GetGunIDFromCurrentSlot()
    {
        GunID gun = null;

        switch (currentSlot)
        {
            case PlayerSlot.primary:
                gun = primaryWeapon;
                break;
            case PlayerSlot.secondary:
                gun = secondaryWeapon;
                break;
            case PlayerSlot.melee:
                gun = meleeWeapon;
                break;
        }

        return gun;
    }

    /// <summary>
    /// Returns the gun type held in a slot, or None when the slot is empty; Player polls this every
    /// frame to mirror the inventory.
    /// </summary>
    public GunType GetGunTypeFromSlot(PlayerSlot slot)
    {
        GunType type = GunType.None;

        switch (slot)
        {
            case PlayerSlot.primary:
                if (primaryWeapon != null)
                {
                    type = primaryWeapon.type;
                }
                break;
            case PlayerSlot.secondary:
                if (secondaryWeapon != null)
                {
                    type = secondaryWeapon.type;
                }
                break;
            case PlayerSlot.melee:
                if (meleeWeapon != null)
                {
                    type = meleeWeapon.type;
                }
                break;
        }

        return type;
    }

    /// <summary>
    /// Reads the array as pairs, where each even index is a key and the next entry is its integer
    /// value. For {"primary_damage","40","primary_startAmmo","90"} it sets damage to 40 and
    /// startAmmo to 90 on primaryWeapon and logs "primary_damage:40, primary_startAmmo:90.".
    /// Unknown keys are skipped.
    /// </summary>
    public void GunSettings(string[] keys)
    {
        if (keys.Length > 0)
        {
            List<string> applied = new List<string>();

            for (int i = 0; i < keys.Length; i++)
            { 
                //Even values are the odd index numbers.
                //Odd values are the even index numbers.
                if ((i & 1) == 0)
                {
                    string key = keys[i];
                    // The value is parsed before the key is matched, so every key needs an integer
                    // partner; a non-integer makes int.Parse throw, and an odd count leaves the
                    // last key with nothing to read.
                    int value = int.Parse(keys[i + 1]);

                    // Keys carry the slot prefix that Items adds. Each key writes the field on the
                    // matching slot's GunID, which must not be null when its key appears.
                    if (key == "primary_startAmmo")
                    {
                        primaryWeapon.startAmmo = value;
                        applied.Add(key + ":" + value);
                    }

                    if (key == "secondary_startAmmo")
                    {
                        secondaryWeapon.startAmmo = value;
                        applied.Add(key + ":" + value);
                    }
                    
                    if (key == "primary_startMagazine")
                    {
                        primaryWeapon.startMagazine = value;
                        applied.Add(key + ":" + value);
                    }

                    if (key == "secondary_startMagazine")
                    {
                        secondaryWeapon.startMagazine = value;
                        applied.Add(key + ":" + value);
                    }

                    if (key == "primary_damage")
                    {
                        primaryWeapon.damage = value;
                        applied.Add(key + ":" + value);
                    }

                    if (key == "secondary_damage")
                    {
                        secondaryWeapon.damage = value;
                        applied.Add(key + ":" + value);
                    }

                    if (key == "melee_damage")
                    {
                        meleeWeapon.damage = value;
                        applied.Add(key + ":" + value);
                    }

                    if (key == "primary_weaponHitRange")
                    {
                        primaryWeapon.weaponHitRange = value;
                        applied.Add(key + ":" + value);
                    }

                    if (key == "secondary_weaponHitRange")
                    {
                        secondaryWeapon.weaponHitRange = value;
                        applied.Add(key + ":" + value);
                    }

                    if (key == "melee_weaponHitRange")
                    {
                        meleeWeapon.weaponHitRange = value;
                        applied.Add(key + ":" + value);
                    }
                }
            }

            // The message starts as null; string concatenation treats null as empty, so the first
            // setting begins the text.
            string message = null;

            foreach (string setting in applied)
            {
                // The last applied entry ends with a full stop, and every other entry with a comma
                // and a space.
                if (setting != applied[applied.Count - 1])
                {
                    message += setting + ", ";
                }
                else
                {
                    message += setting + ".";
                }
            }

            // If keys were given but none matched, message stays null and the log shows nothing
            // after the colon.
            Debug.Log("Custom Gun Settings: " + message);
        }
        else
        {
            Debug.Log("Custom Gun Settings: None.");
        }

    }

    public void ShutOffAllWeapons()
    {
        // Without the include-inactive flag, GetComponentsInChildren returns only active objects,
        // and those are the only ones that need hiding.
        GunID[] guns = GetComponentsInChildren<GunID>();

        foreach (GunID gun in guns)
        {
            gun.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Loads the prefab named for the gun type from Resources and parents it to this object. Knife
    /// and None have no path, so nothing is spawned and null is returned.
    /// </summary>
    public GameObject SpawnNewWeapon(GunType type)
    {
        string path = null;

        if (type == GunType.AK47)
        {
            path = "a_AK47_anim";
        }
        if (type == GunType.MP5)
        {
            path = "a_HK_MP5_anim";
        }
        if (type == GunType.M16)
        {
            path = "a_M16_anim";
        }
        if (type == GunType.MK11)
        {
            path = "a_MK11_anim";
        }
        if (type == GunType.M9)
        {
            path = "b_M9_anim";
        }

        if (path == null)
        {
            Debug.Log("No prefab for gun " + type.ToString() + ". Nothing spawned.");
            return null;
        }

        // Instantiate with a parent puts the clone under this transform, so the local position and
        // rotation set below place it relative to this object.
        GameObject clone = Instantiate(Resources.Load(path) as GameObject, gameObject.transform) as GameObject;
        // The offset depends on the gun type and is the zero vector where none is defined.
        clone.transform.localPosition = CustomWeaponPositions(type);
        clone.transform.localRotation = Quaternion.identity;

        return clone;
    }

    public void ItemRaycast()
    { 
        Ray raycast = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit raycastHit;

        // Only colliders within itemPickupRange count; with the default of 2, an item 3 units away
        // is ignored and the panel is hidden.
        if (Physics.Raycast(raycast, out raycastHit, itemPickupRange))
        {
            currentHitObject = raycastHit.collider.gameObject;
            distance = Vector3.Distance(currentHitObject.transform.position, gameObject.transform.position);
            Debug.DrawLine(raycast.origin, raycastHit.point, Color.red);
            if (raycastHit.collider.gameObject.GetComponent<Items>() != null)
            {
                Items items = raycastHit.collider.gameObject.GetComponent<Items>();
                ShowItemStats(items);

                // GetKeyDown is true only on the frame E is pressed, so one press buys at most
                // once. The price is taken off before ObtainItem runs, and the item then replaces
                // the gun in its own slot on this object.
                if (Input.GetKeyDown(KeyCode.E) && player.points >= items.price)
                {
                    player.PointsChange(-items.price);
                    items.ObtainItem(gameObject);
                }
            }        
            else
            {
                // A hit on a collider that is not an item hides the panel, but the hit object and
                // distance are still recorded.
                player.GetItemStatsHUD().gameObject.SetActive(false);
            }
        }
        else
        {
            // The stats panel is hidden when the ray hits nothing or a collider that is not an item.
            player.GetItemStatsHUD().gameObject.SetActive(false);
            Debug.DrawLine(raycast.origin, raycast.origin + raycast.direction * itemPickupRange, Color.red);
            currentHitObject = null;
            distance = 0;
        }
    }

    /// <summary>
    /// Colours the panel background by whether the player can afford the item and fills its name
    /// and price texts, matched by child object name; the 0.4 alpha keeps both tints translucent.
    /// </summary>
    public void ShowItemStats(Items item)
    {
        itemStats = player.GetItemStatsHUD();

        Image itemStatsImage = itemStats.gameObject.GetComponent<Image>();

        // The tint is red when points are below the price and blue otherwise. Equal points count
        // as affordable, which matches the purchase check in ItemRaycast.
        if (player.points < item.price)
        {
            itemStatsImage.color = new Color(1, 0, 0, 0.4f);
        }
        else
        {
            itemStatsImage.color = new Color(0,0,1,0.4f);
        }
        
        foreach(GameObject o in itemStats.objects)
        {
            Text text = o.GetComponent<Text>();

            // Only objects named exactly ItemNameText or ItemPriceText are written; any other
            // object in the list keeps its text.
            switch (o.name)
            {
                case "ItemNameText":
                    text.text = item.gunType.ToString();
                    break;
                case "ItemPriceText":
                    text.text = item.price.ToString();
                    break;
            }
            itemStats.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the local offset for a newly spawned weapon of the given type. AK47 sits at the
    /// parent's origin, and types without a case, such as Knife, get the zero vector and a log
    /// message.
    /// </summary>
    public Vector3 CustomWeaponPositions(GunType type)
    {
        Vector3 customPosition = new Vector3();

        switch (type)
        {
            case GunType.AK47:
                customPosition = new Vector3();
                break;
            case GunType.MP5:
                customPosition = new Vector3(0.0065f, 0.032f, -0.09f);
                break;
            case GunType.M16:
                customPosition = new Vector3(0, -0.0065f, -0.06f);
                break;
            case GunType.MK11:
                customPosition = new Vector3(0.0075f, -0.0280f, -0.075f);
                break;
            case GunType.M9:
                customPosition = new Vector3(0, 0.005f, 0);
                break;
            default:
                Debug.Log("Position not set for new gun " + type.ToString() + ". Using default values...");
                break;
        }
        return customPosition;
    }
}
