/*
 * Moves a zombie toward a player through its AIPath component and deals contact damage on a
 * cooldown. Each frame it refreshes the player list by tag and picks a target. It copies canMove,
 * which Health sets, to the pathfinder, and attacks when it is within 2 units.
 */
using UnityEngine;

public class Zombie : MonoBehaviour {

    private bool startAttackCooldown;
    /// <summary>
    /// The spawn point index that ZombieOrganizer assigns; it is released from the occupied list
    /// when this zombie dies.
    /// </summary>
    private int personalRandNum;
    public GameObject[] targets;
    public GameObject closestTarget;
    public float distance;
    public int damage = 25;

    private AIPath ai;
    public bool canMove;

    /// <summary>
    /// Initialised from the static value of 2 seconds; static fields are set before instance
    /// fields, so the cooldown starts at 2.0.
    /// </summary>
    public float attackCooldown = attackCooldownTime;
    private static float attackCooldownTime = 2.0f;
    public bool canAttack = true;

	// Use this for initialization
	void Awake () {
        ai = GetComponent<AIPath>();
    }

    void Start()
    {

    }
	
	// Update is called once per frame
	void Update () {
        SetClosestPlayer();
        ai.canMove = canMove;

        if (closestTarget != null)
        {
            ai.target = closestTarget.transform;
        }
    }

    public void SetClosestPlayer()
    {
        targets = GameObject.FindGameObjectsWithTag("Player");

        // Targeting and attacks run only while canMove is true, so a dead zombie stops doing both.
        if (targets.Length > 0 && canMove)
        {
            SetTarget(targets);
            distance = Vector3.Distance(this.gameObject.transform.position, closestTarget.transform.position);
                
            if (distance < 2)
            {
                AttackTarget();
            }  
        }

        // The cooldown is armed only when AttackTarget runs again while canAttack is false, which
        // means on a later frame while still within 2 units. attackCooldown then counts down by
        // frame time; once it drops below zero, attacks are allowed again and the timer resets to
        // 2. A zombie in contact therefore hits for 25 about every 2 seconds.
        if (startAttackCooldown && attackCooldown > 0.0f)
        {
            canAttack = false;
            attackCooldown -= Time.deltaTime;
        }
        else if (startAttackCooldown && attackCooldown < 0.0f)
        {
            startAttackCooldown = false;
            canAttack = true;
            attackCooldown = attackCooldownTime;
        }
    }

    /// <summary>
    /// The first call picks players[0] even if that player is dead. Later calls switch only to a
    /// strictly closer living player, so a target that dies is kept until someone is closer.
    /// </summary>
    public void SetTarget(GameObject[] players)
    {
        if (closestTarget != null)
        {
            for (int i = 0; i < players.Length; i++)
            {
                GameObject player = players[i];

                if (player.GetComponent<Health>().isAlive)
                {
                    float playerDistance = Vector3.Distance(transform.position, player.transform.position);
                    float currentDistance = Vector3.Distance(transform.position, closestTarget.transform.position);

                    if (playerDistance < currentDistance)
                    {
                        ai.target = player.transform;
                        closestTarget = player;
                    }
                }
            }
        }
        else
        {
            closestTarget = players[0];
        }
    }

    /// <summary>
    /// Deals damage once and then blocks further hits; the next in-range call, made while canAttack
    /// is false, is what arms the cooldown in SetClosestPlayer.
    /// </summary>
    public void AttackTarget()
    {
        if (canAttack && closestTarget != null)
        {
            canAttack = false;
            Health health = closestTarget.GetComponent<Health>();
            health.AdjustHealth(-damage);
        }
        else if (!canAttack && closestTarget != null)
        {
            startAttackCooldown = true;
        }
    }

    public int GetRandNum()
    {
        return personalRandNum;
    }

    public void SetRandNum(int i)
    {
        personalRandNum  = i;
    }
}
