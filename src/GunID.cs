using UnityEngine;

/// <summary>
/// GunID has all values for each gun that needs to be used.
/// </summary>
public class GunID : MonoBehaviour
{
    public GunType type;
    public PlayerSlot slot;
    public int startAmmo;
    public int startMagazine;

    public int currentAmmo;
    public int currentMagazine;
    public int weaponHitRange;
    public int damage;
    public int pointIncrement = 50;

    public AudioClip sound;

    Player player;

    private void Awake()
    {
        // The gun must sit under a Player in the hierarchy to award points.
        player = GetComponentInParent<Player>();

        currentAmmo = startAmmo;
        currentMagazine = startMagazine;
    }

    // Use this for initialization
    void Start ()
    {

    }

    // Update is called once per frame
    void Update () {
		
	}

    /// <summary>
    /// Uses GunID's values to referance the weapon's shooting mechanics.
    /// </summary>
    public void ShootRaycast()
    {
        // Every call plays the sound and costs one round, hit or miss; currentAmmo is not checked
        // here.
        Sounds();

        AdjustCountOf("ammo", -1);

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, HitRange()))
        {
            Debug.DrawLine(ray.origin, hit.point, Color.green, 10);
            
            //if hitting a living zombie, award points and apply damage
            if(hit.collider.gameObject.GetComponent<Health>() != null)
            {
                Health health = hit.collider.gameObject.GetComponent<Health>();

                // Points come per hit on a living zombie, before damage, so the killing shot also
                // scores (50 each by default).
                if (health.entityType == EntityType.zombie && health.isAlive)
                {
                    player.PointsChange(pointIncrement);
                    health.AdjustHealth(-damage);
                }
            }
        }
        else
        {
            // A miss draws the full range; debug lines last 10 seconds.
            Debug.DrawLine(ray.origin, ray.origin + ray.direction * HitRange(), Color.green, 10);
        }
    }
    
    /// <summary>
    /// Cycles to the next magazine and refills the total magazine size.
    /// </summary>
    public void ReloadWeapon()
    {
        // Rounds left are dropped, not carried over: startAmmo 30, currentAmmo 12, currentMagazine
        // 3 gives 30 and 2.
        AdjustCountOf("ammo_max");
        AdjustCountOf("magazine", -1);
    }

    public void MaxAmmo()
    {
        AdjustCountOf("ammo_max");
        AdjustCountOf("magazine_max");
    }

    /// <summary>
    /// An array that adjusts the attribute needed for "magazine" or "ammo".
    /// </summary>
    /// <param name="str">Takes string object to adjust attributes.</param>
    /// <param name="param">Needs: magazine or ammo with an int adjustment; ammo_max and magazine_max need none.</param>
    public void AdjustCountOf(string str, params int[] param)
    {
        // "ammo" and "magazine" read param[0] and throw if no int is passed; unknown strings
        // change nothing.
        if(str == "ammo")
        {
            currentAmmo += param[0];
        }

        if(str == "ammo_max")
        {
            currentAmmo = startAmmo;
        }

        if(str == "magazine")
        {
            currentMagazine += param[0];
        }

        if (str == "magazine_max")
        {
            currentMagazine = startMagazine;
        }
    }

    /// <summary>
    /// Returns an acceptable hit range. Uses 100 if parameterized -1.
    /// </summary>
    /// <returns>Acceptable int for ray</returns>
    public int HitRange()
    {
        int range;

        // Only -1 maps to 100; any other value, zero or negative included, is used unchanged.
        if(weaponHitRange == -1)
        {
            range = 100;
        }
        else
        {
            range = weaponHitRange;
        }

        return range;
    }

    public void Sounds()
    {
        // The prefab is loaded from a Resources folder on every shot and spawned at the gun's
        // position.
        GameObject prefab = Resources.Load("InstantiatedSound") as GameObject;
        GameObject soundObj = Instantiate(prefab, gameObject.transform.position, Quaternion.identity) as GameObject;
        InstantiatedSoundController iSound = soundObj.GetComponent<InstantiatedSoundController>();
        iSound.InstantiateSound(sound);
    }
}
