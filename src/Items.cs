/*
 * Describes a weapon pickup that can be bought: its gun type, target slot, price and settings. At
 * Start the setting keys get the slot's prefix, so GunSelection.GunSettings recognises them.
 * Buying the item calls SetWeaponsToInventory on the buyer's GunSelection.
 */
using UnityEngine;

public enum ItemType
{
    Weapon
}

public class Items : MonoBehaviour {

    public ItemType type;
    public GunType gunType;
    public PlayerSlot slot;
    public int price;

    public string[] gunSettingsWithoutPrefixes;

	// Use this for initialization
	void Start () {
        gunSettingsWithoutPrefixes = SetGunSettingsByPlayerSlot(gunSettingsWithoutPrefixes, slot);
    }
	
	// Update is called once per frame
	void Update () {
	}

    public void ObtainItem(GameObject go)
    {
        if (type == ItemType.Weapon)
        {
            GunSelection gunSelection = go.GetComponent<GunSelection>();
            gunSelection.SetWeaponsToInventory(gunType, slot, gunSettingsWithoutPrefixes);
        }
    }

    /// <summary>
    /// Prefixes every even-index entry in place and returns the same array. For the secondary slot,
    /// {"damage","30"} becomes {"secondary_damage","30"}. Keys that already contain the prefix are
    /// left alone, so a second call adds nothing.
    /// </summary>
    public string[] SetGunSettingsByPlayerSlot(string[] keys, PlayerSlot ps)
    {
        string prefix = null;

        if (ps == PlayerSlot.primary)
        {
            prefix = "primary_";
        }
        if (ps == PlayerSlot.secondary)
        {
            prefix = "secondary_";
        }
        if (ps == PlayerSlot.melee)
        {
            prefix = "melee_";
        }

        for (int i = 0; i < keys.Length; i++)
        {
            if ((i & 1) == 0)
            {
                if (!keys[i].Contains(prefix))
                {
                    keys[i] = prefix + keys[i];
                }
            } 
        }

        return keys;
    }
}
