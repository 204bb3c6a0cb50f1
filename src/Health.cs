/*
 * Tracks hit points for a player or a zombie and applies the effects of death every frame. Once
 * health falls below 1, it is clamped to 0 and the entity is marked dead. A living zombie is
 * tinted blue and allowed to move, a dead zombie is tinted red and stopped, and a dead player
 * loses control and their weapon.
 */
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;

public enum EntityType
{
    player,
    zombie
}

public class Health : MonoBehaviour {

    private static int  maxHealth = 100;
    /// <summary>
    /// Starts at the shared maximum of 100; AdjustHealth can push it above that, because only the
    /// lower end is clamped.
    /// </summary>
    public int          currentHealth = maxHealth;
    public bool         isAlive = true;
    public EntityType   entityType;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	    // Nothing in this class sets isAlive back to true, so death is final here.
	    if (currentHealth < 1)
        {
            currentHealth = 0;
            isAlive = false;
        }

        if (isAlive)
        {
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();

            if (entityType == EntityType.zombie)
            {
                Zombie zombie = GetComponent<Zombie>();
                // canMove is set here every frame, and Zombie copies it to its pathfinder, so this
                // is where a dead zombie gets stopped.
                meshRenderer.material.color = Color.blue;

                if (!zombie.canMove)
                {
                    zombie.canMove = true;
                }
            }
            
        }
        else if (!isAlive)
        {
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            
            if (entityType == EntityType.zombie)
            {
                Zombie zombie = GetComponent<Zombie>();
                meshRenderer.material.color = Color.red;

                if (zombie.canMove)
                {
                    zombie.canMove = false;
                }
            }
            
            if (entityType == EntityType.player)
            {
                // For a dead player, movement, the character controller and the weapon, if the
                // current slot holds one, are switched off again every frame.
                GunID gun = GetComponentInChildren<GunSelection>().GetGunIDFromCurrentSlot();
                GetComponent<FirstPersonController>().enabled = false;
                GetComponent<CharacterController>().enabled = false;

                if (gun != null)
                {
                    Animator animator = gun.gameObject.GetComponent<Animator>();
                    gun.gameObject.SetActive(false);
                    animator.enabled = false;
                }
            }
        }

	}

    /// <summary>
    /// Adds the signed value with no clamp, and Update clamps it on its next run. Four zombie hits
    /// of -25 take 100 to 0 and mark the entity dead.
    /// </summary>
    public void AdjustHealth(int value)
    {
        currentHealth += value;
    }
}
