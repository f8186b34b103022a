/*
 * Spawns obstacles and pickups while the PlayerPrefs "DEAD" string is not "True". Every
 * MineSpawner seconds it spawns a random set of mine prefabs, choosing among more and larger
 * combinations as the mine count grows, plus a MovingCounter. Halfway through each interval it may
 * spawn pickups, and a Wave prefab spawns every 5 seconds on its own timer. Every spawn clones a
 * prefab at that prefab's own position.
 */
using UnityEngine;

public class MineController : MonoBehaviour
{
    public GameObject Mine1;
    public GameObject Mine2;
    public GameObject Mine3;
    public GameObject Mine4;
    public GameObject Pickup1;
    public GameObject Pickup2;
    public GameObject Pickup3;
    public GameObject Pickup4;
    public GameObject Wave;
    public GameObject MovingCounter;

    /// <summary>
    /// Number of mine intervals completed; it selects the tiers for both mines and pickups.
    /// </summary>
    private int SpawnedMines;
    private int count;
    private int pickupCount;
    private int pickupCount2;

    /// <summary>
    /// Seconds between mine spawns, set in the Inspector; half of it marks when the pickup roll
    /// happens.
    /// </summary>
    public float MineSpawner;
    private float time;
    /// <summary>
    /// Last SpawnedMines value for which the pickup roll ran, so the roll runs once per interval.
    /// </summary>
    private int SpawnedMines2;
    private float waveTimer;

    void Start()
    {
        PlayerPrefs.SetInt("SpeedOption", 1); //Used to set various obstacles speed by different values. 
    }


    void Update()
    {
        // After death both timers stop, so nothing spawns.
        if (PlayerPrefs.GetString("DEAD") == "True")
        {

        }
        
        else
        {
            time += Time.deltaTime;

            if (time >= MineSpawner)
            {

                // Random.Range with ints excludes the maximum. The first 5 spawns pick 1-4 (one
                // mine), spawns 5-14 pick 1-10 (adding pairs), and later spawns pick 1-14 (adding
                // triples).
                if (SpawnedMines < 5)
                    count = Random.Range(1, 5); //Used to determine which and how many mines to spawn.
                else if (SpawnedMines < 15 && SpawnedMines >= 5)
                    count = Random.Range(1, 11);
                else if (SpawnedMines >= 15)
                    count = Random.Range(1, 15);
                switch (count)
                {
                    case 1:
                        RandomMineSpawner(Mine1);
                        break;
                    case 2:
                        RandomMineSpawner(Mine2);
                        break;
                    case 3:
                        RandomMineSpawner(Mine3);
                        break;
                    case 4:
                        RandomMineSpawner(Mine4);
                        break;
                    case 5:
                        RandomMineSpawner(Mine1, Mine2);
                        break;
                    case 6:
                        RandomMineSpawner(Mine1, Mine3);
                        break;
                    case 7:
                        RandomMineSpawner(Mine1, Mine4);
                        break;
                    case 8:
                        RandomMineSpawner(Mine2, Mine3);
                        break;
                    case 9:
                        RandomMineSpawner(Mine2, Mine4);
                        break;
                    case 10:
                        RandomMineSpawner(Mine3, Mine4);
                        break;
                    case 11:
                        RandomMineSpawner(Mine1, Mine2, Mine3);
                        break;
                    case 12:
                        RandomMineSpawner(Mine1, Mine2, Mine4);
                        break;
                    case 13:
                        RandomMineSpawner(Mine2, Mine3, Mine4);
                        break;
                    case 14:
                        RandomMineSpawner(Mine1, Mine3, Mine4);
                        break;
                }

                SpawnMovingCounter();
                // The timer restarts only after a spawn, so any overshoot past MineSpawner is
                // dropped.
                time = 0;
                SpawnedMines += 1;
            }

            // Needs at least one mine spawned, and fires once per interval because SpawnedMines2
            // then catches up to SpawnedMines; with MineSpawner 2, for example, the roll happens
            // once time passes 1.
            if (time >= MineSpawner / 2 && SpawnedMines >= 1 && SpawnedMines > SpawnedMines2)
            {
                SpawnedMines2 = SpawnedMines;
                pickupCount = Random.Range(1, 6);
                // Range(1, 6) gives 1 to 5, and only 5 passes.
                if (pickupCount == 5) //20% Chance to spawn pickups
                {
                    if (SpawnedMines < 10)
                    {
                        // Values run 1-20: 15-20 (6 of 20, 30%) give two pickups, the rest give
                        // one.
                        pickupCount2 = Random.Range(1, 21); //Chance to spawn another after 1 spawns
                        if (pickupCount2 >= 15)
                        {
                            SpawnTwoPickup();
                        }

                        else
                        {
                            SpawnOnePickup();
                        }
                    }

                    else if (SpawnedMines >= 10 && SpawnedMines < 25)
                    {
                        // Values run 1-10: 10 gives three (10%), 7-9 give two (30%), 1-6 give one
                        // (60%).
                        pickupCount2 = Random.Range(1, 11);
                        if (pickupCount2 == 10)
                        {
                            SpawnThreePickup();
                        }

                        else if (pickupCount2 > 6)
                        {
                            SpawnTwoPickup();
                        }

                        else
                        {
                            SpawnOnePickup();
                        }
                    }

                    else if (SpawnedMines >= 25)
                    {
                        // Values run 1-10: 10 gives all four (10%), 8-9 give three (20%), 5-7 give
                        // two (30%), 1-4 give one (40%).
                        pickupCount2 = Random.Range(1, 11);
                        if (pickupCount2 == 10)
                        {
                            SpawnFourPickup();
                        }
                        else if (pickupCount2 >= 8)
                        {
                            SpawnThreePickup();
                        }
                        else if (pickupCount2 >= 5)
                        {
                            SpawnTwoPickup();
                        }
                        else
                            SpawnOnePickup();
                    }
                }
            }

            // Independent of MineSpawner and SpawnedMines; waves keep their own 5 second cycle.
            waveTimer += Time.deltaTime;

            if(waveTimer >= 5f)
            {
                RandomMineSpawner(Wave);
                waveTimer = 0;
            }
        }

    }

    /// <summary>
    /// The first prefab is required; later ones are optional and skipped when null. Each clone is
    /// placed at its prefab's transform position with no rotation.
    /// </summary>
    private void RandomMineSpawner(GameObject one, GameObject two = null, GameObject three = null, GameObject four = null)
    {
        Instantiate(one, one.transform.position, Quaternion.identity);
        if (two != null)
            Instantiate(two, two.transform.position, Quaternion.identity);
        if (three != null)
            Instantiate(three, three.transform.position, Quaternion.identity);
        if (four != null)
            Instantiate(four, four.transform.position, Quaternion.identity);
    }

    private void SpawnMovingCounter()
    {
        Instantiate(MovingCounter, MovingCounter.transform.position, Quaternion.identity);
    }

    private void SpawnOnePickup()
    {
        // pickupCount2 is reused here as scratch, since the tier roll that set it has already been
        // used.
        pickupCount2 = Random.Range(1, 5);
        switch (pickupCount2)
        {
            case 1:
                RandomMineSpawner(Pickup1);
                break;
            case 2:
                RandomMineSpawner(Pickup2);
                break;
            case 3:
                RandomMineSpawner(Pickup3);
                break;
            case 4:
                RandomMineSpawner(Pickup4);
                break;
        }
    }

    private void SpawnTwoPickup()
    {
        // Each of the 6 possible pairs of the four pickups is equally likely.
        pickupCount2 = Random.Range(1, 7);
        switch (pickupCount2)
        {
            case 1:
                RandomMineSpawner(Pickup1, Pickup2);
                break;
            case 2:
                RandomMineSpawner(Pickup1, Pickup3);
                break;
            case 3:
                RandomMineSpawner(Pickup1, Pickup4);
                break;
            case 4:
                RandomMineSpawner(Pickup2, Pickup3);
                break;
            case 5:
                RandomMineSpawner(Pickup2, Pickup4);
                break;
            case 6:
                RandomMineSpawner(Pickup3, Pickup4);
                break;
        }
    }

    private void SpawnThreePickup()
    {
        // Four triples, each leaving out a different pickup.
        pickupCount2 = Random.Range(1, 5);
        switch (pickupCount2)
        {
            case 1:
                RandomMineSpawner(Pickup1, Pickup2, Pickup3);
                break;
            case 2:
                RandomMineSpawner(Pickup1, Pickup2, Pickup4);
                break;
            case 3:
                RandomMineSpawner(Pickup1, Pickup3, Pickup4);
                break;
            case 4:
                RandomMineSpawner(Pickup2, Pickup3, Pickup4);
                break;
        }
    }

    private void SpawnFourPickup()
    {
        RandomMineSpawner(Pickup1, Pickup2, Pickup3, Pickup4);
    }
}
