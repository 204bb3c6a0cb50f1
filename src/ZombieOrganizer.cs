/*
 * Runs the rounds of zombies. Each round spawns roundNumber times 5 zombies, one by one, at free
 * spawn points. Living and dead zombies are kept in two lists, and the next round starts once the
 * whole round has appeared and none are alive. occupied holds the spawn point indices in use, and
 * each zombie stores its index so it can be freed when the zombie dies.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using System.Linq;

public class ZombieOrganizer : MonoBehaviour {

    public int roundNumber = 0;
    public int zombiesToBeSpawned;
    public int currentlyAlive = 0;
    public int currentlyDead = 0;

    public List<Zombie> zombiesAlive = new List<Zombie>();
    public List<Zombie> zombiesDead = new List<Zombie>();
    public List<int> occupied = new List<int>();

    public Contents zombieSpawner;
    public GameObject[] zombieSpawns;
    
    public bool canStartNewRound;

	// Use this for initialization
	void Awake () {
        zombieSpawns = zombieSpawner.objects;
        NewRound();
	}

    void Start()
    {
        zombiesAlive = GetComponentsInChildren<Zombie>().ToList();
    }

    void Update()
    {

        if (Input.GetKeyDown(KeyCode.F))
        {
            // Clears the dead zombies mid-round; with 10 to spawn and 3 dead, the target drops to
            // 7 and the dead count to 0.
            DeletePreviousRoundZombies();
        }

        currentlyAlive = zombiesAlive.Count;
        currentlyDead = zombiesDead.Count;

        // canStartNewRound turns true below once alive plus dead equals the target, that is, once
        // the whole round has spawned. Only then can an empty alive list start a new round, so the
        // pause before the first spawn does not trigger one.
        if (currentlyAlive == 0 && canStartNewRound)
        {
            canStartNewRound = false;
            NewRound();
        }

        if ((currentlyAlive + currentlyDead) == zombiesToBeSpawned && !canStartNewRound)
        {
            canStartNewRound = true;
        }

        for (int i = 0; i < zombiesAlive.Count; i++)
        {
            Zombie zombie = zombiesAlive[i];
            if (!zombie.GetComponent<Health>().isAlive)
            {
                zombiesAlive.Remove(zombie);
                zombiesDead.Add(zombie);
                occupied.Remove(zombie.GetRandNum());
            }
        }
    }

    public void NewRound()
    {
        // DeletePreviousRoundZombies adjusts the old target, but the next step replaces it with
        // the new round's count.
        roundNumber++;
        DeletePreviousRoundZombies();
        zombiesToBeSpawned = roundNumber * 5;
        StartCoroutine(SpawnZombies(zombiesToBeSpawned));
    }
	
    public IEnumerator SpawnZombies(int number)
    {
        yield return new WaitForSeconds(5);

        for (int i = 0; i < number; i++)
        {
            // Waits while every spawn point is taken, which keeps NewZombiePosition from looping
            // with no free index.
            while (occupied.Count == zombieSpawns.Length)
            {
                yield return null;
            }

            GameObject zombiePrefab = Resources.Load("Zombie") as GameObject;
            Vector3 spawnPosition = NewZombiePosition();
            GameObject zombieObject = Instantiate(zombiePrefab, spawnPosition, Quaternion.identity, this.gameObject.transform) as GameObject;
            Zombie zombie = zombieObject.GetComponent<Zombie>();
            // NewZombiePosition has just appended the chosen index, so the last entry in occupied
            // belongs to this zombie.
            zombie.SetRandNum(occupied[occupied.Count - 1]);
            zombieObject.name = "Zombie #" + (i + 1);
            zombiesAlive.Add(zombie);
            // Spawns are 3 seconds apart after an initial 5-second pause, so round 1's five
            // zombies appear at about 5, 8, 11, 14 and 17 seconds.
            yield return new WaitForSeconds(3);
        }
    }

    public Vector3 NewZombiePosition()
    {
        // Random.Range with ints excludes the upper bound, so indices run from 0 to
        // zombieSpawns.Length - 1; it keeps retrying until it finds one that is not in occupied.
        int index = Random.Range(0, zombieSpawns.Length);  

        while (occupied.Contains(index))
        {
            index = Random.Range(0, zombieSpawns.Length);
        }

        occupied.Add(index);   

        return zombieSpawns[index].transform.position;
    }

    public void DeletePreviousRoundZombies()
    {
        for (int i = 0; i < zombiesDead.Count; i++)
        {
            Zombie zombie = zombiesDead[i];
            Destroy(zombie.gameObject);
        }

        // Cleared zombies come off the round's count too, so alive plus dead still reaches it.
        zombiesToBeSpawned -= zombiesDead.Count;
        zombiesDead.RemoveRange(0, zombiesDead.Count);
        // Frees the spawn points that no living zombie holds.
        occupied.RemoveAll(i => !zombiesAlive.Exists(alive => alive.GetRandNum() == i));
    }
}
