/*
 * Spawns obstacles at the last road segment's position on a DOTween timer that reschedules itself
 * while a level runs. OnPlay kills any pending timer and starts the chain. CreateObstacle picks an
 * obstacle kind with random rolls weighted by the current level, spawns it, and queues itself
 * again after a random delay. Each spawned obstacle goes into allObstacles, so game over, finish
 * and the second-chance pause can destroy, pause or resume them all. The chain ends once
 * LevelManager's startLevel is false or the sequence is killed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
public class ObstacleGenerator : MonoBehaviour
{	
	[Header(" ")]
	[SerializeField, Range(0, 100)]int obstacle_VS_pattern;
    public static ObstacleGenerator instance;

	[Header("Obstacles Types")]
	[SerializeField]private List<GameObject> patterns;

	/// <summary>
	/// One of these meshes is chosen per pattern and placed under each car of a car-type pattern.
	/// </summary>
	[SerializeField]List<GameObject> obsCarsObjPrefabs;
	[Header(" ")]
	[SerializeField]List<GameObject> obstaclePrefabs;
	[Header(" ")]
	[SerializeField]List<GameObject> obstacleCarPrefabs;
	[Header(" ")]
	[SerializeField]private List<GameObject> obstacleDronePrefab;
	/// <summary>
	/// Each drone in a group takes a different entry, so a group of three needs at least three
	/// angles.
	/// </summary>
	[SerializeField]private List<float> droneRotations;
	[Header(" ")]
	[SerializeField]private GameObject obstacleDroidPrefab;
	[Header(" ")]
	[SerializeField]private GameObject obstacleMinePrefab;
	[Header(" ")]
    [SerializeField] public GameObject destroyParticlePrefab;
	[SerializeField] public GameObject flipPrefab;

	/// <summary>
	/// Start replaces it with an empty list, and it grows with every spawn; destroyed objects
	/// compare equal to null, hence the null checks that read it.
	/// </summary>
	[SerializeField]List<GameObject>allObstacles;

	[Header("Car Obstacles Speed")]
    [SerializeField] public float slowCarSpeed;
    [SerializeField] public float mediumCarSpeed;
    [SerializeField] public float fastCarSpeed;
	/// <summary>
	/// The x value is the minimum and y the maximum; a single roll gives every car of one pattern
	/// the same speed.
	/// </summary>
	[SerializeField]private Vector2 patternCarsSpeedRange;


	[Header("Static Obstacle Grow Distance")]
	[SerializeField]
	public float staticObsFirstGrowDistanceFromPlayer;
	[SerializeField]
	public float staticGrowableObsGrowDistanceFromPlayer;
	[SerializeField]
	public float staticObsGrowSpeed;

	[Header("Droid shot position")]
	[SerializeField]
	public float droidObsShotPosition;

	[Header("Pattern")]
	[SerializeField]
	public float patternMovePosition;
	
	/// <summary>
	/// Holds only the newest delay-then-spawn step, and killing it stops the chain.
	/// </summary>
	Sequence createObsSeq;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		EventManager.OnPlay += OnPlay;
		EventManager.OnGameOver += OnGameOver;
		EventManager.OnFinish += OnGameOver;
		allObstacles = new List<GameObject>();
	}

	// The events outlive the scene, so a destroyed generator lets go of them and of its chain.
	void OnDestroy()
	{
		EventManager.OnPlay -= OnPlay;
		EventManager.OnGameOver -= OnGameOver;
		EventManager.OnFinish -= OnGameOver;
		createObsSeq.Kill();
	}

	void Update()
	{
	}

	/// <summary>
	/// Doesn't kill a pending step, so callers kill the old chain first to keep a single chain
	/// running.
	/// </summary>
	public void StartCreateObstacle()
	{
        CreateObstacle();
	}

	void CreateObstacle()
	{

        // When the level isn't running, the method returns before scheduling anything, which ends
        // the chain.
        if (!LevelManager.instance.startLevel)
            return;

        // The delay is a float between the level's x and y, for example 1 to 2 seconds.
        float timer = Random.Range(LevelManager.instance.currentObsGenIntence.x, LevelManager.instance.currentObsGenIntence.y);

        // Levels up to 3 give 30% cars and 70% drones (a roll of 0–29 spawns a car).
        if (LevelManager.instance.currentLevel <= 3)
        {
            int type = Random.Range(0, 100);

            if (type < 30)
            {
                CreateObstacleCar();
            }
            else
            {
                CreateObstacleDrone();
            }
        }
        else if (LevelManager.instance.currentLevel <= 6)
        {
            // For levels 4–6, 10% of spawns are patterns; otherwise a roll of 0–9 gives 0–1 a
            // single obstacle, 2–5 a car and 6–9 drones.
            int spawnPattern = Random.Range(0, 100);
            if (spawnPattern < 10)
            {
                CreatePattern();
                // A pattern spawns several cars, so the next spawn waits three times as long; a
                // 1.5 s delay becomes 4.5 s.
                timer = 3 * timer;
            }
            else
            {
                int type = Random.Range(0, 10);
                if (type < 2)
                {
                    CreateSingleObstacle();
                }
                else if (type < 6)
                {
                    CreateObstacleCar();
                }
                else
                {
                    CreateObstacleDrone();
                }
            }
        }
        else if (LevelManager.instance.currentLevel <= 9)
        {
            // For levels 7–9, 10% of spawns are patterns; otherwise 15% are single obstacles, 25%
            // drones and 60% cars.
            int spawnPattern = Random.Range(0, 100);
            if (spawnPattern < 10)
            {
                CreatePattern();
                timer = 3 * timer;

            }
            else
            {
                int type = Random.Range(0, 100);
                if (type < 15)
                {
                    CreateSingleObstacle();       
                }
                else if (type < 40)
                {
                    CreateObstacleDrone();
                }
                else
                {
                    CreateObstacleCar();                  
                }
            }
        }
        else if (LevelManager.instance.currentLevel <= 12)
        {
            // For levels 10–12, 15% of spawns are patterns; otherwise 60% are cars, 25% drones and
            // 15% mine-or-single, and within that 15% mines come 3 times in 10, about 3.8% of all
            // spawns.
            int spawnPattern = Random.Range(0, 100);
            if (spawnPattern < 15)
            {
                CreatePattern();
                timer = 3 * timer;
            }
            else
            {
                int type = Random.Range(0, 100);
                if (type < 60)
                {
                    CreateObstacleCar();
                }
                else if (type < 75)
                {
                    int mine = Random.Range(0, 10);

                    if (mine < 3)
                    {
                        CreateObstacleMine();
                    }
                    else
                    {
                        CreateSingleObstacle();
                    }                   
                }
                else
                {
                    CreateObstacleDrone();
                }
            }
        }
        else
        {
            // From level 13, 15% of spawns are patterns; otherwise 55% are cars, 5% droids, 15%
            // mine-or-single and 25% drones.
            int spawnPattern = Random.Range(0, 100);
            if (spawnPattern < 15)
            {
                CreatePattern();
                timer = 3 * timer;
            }
            else
            {
                int type = Random.Range(0, 100);
                if (type < 55)
                {
                    CreateObstacleCar();
                }
                else if (type < 60)
                {
                    CreateObstacleDroid();
                }
                else if (type < 75)
                {
                    int mine = Random.Range(0, 10);

                    if (mine < 3)
                    {
                        CreateObstacleMine();
                    }
                    else
                    {
                        CreateSingleObstacle();
                    }
                    
                }
                else
                {
                    CreateObstacleDrone();
                }
            }
        }


            

        // Each call builds a new sequence whose callback calls this method again, which makes the
        // loop.
        createObsSeq = DOTween.Sequence();
        createObsSeq.AppendInterval(timer);
        createObsSeq.AppendCallback(CreateObstacle);
		
    }
		

	private void CreateSingleObstacle()
	{
        GameObject obstacle = Instantiate(obstaclePrefabs[Random.Range(0, obstaclePrefabs.Count)]);
        allObstacles.Add(obstacle);

        // With no last road, the obstacle stays at the prefab's own position.
        if (RoadController.instance.lastRoad != null)
        {
            obstacle.transform.position = RoadController.instance.lastRoad.transform.position;
        }
    }

	void CreateObstacleCar()
	{		
		
		int random = UnityEngine.Random.Range(0, obstacleCarPrefabs.Count);
		GameObject car = Instantiate(obstacleCarPrefabs[random]);
		
		allObstacles.Add(car);

        if (RoadController.instance.lastRoad != null)
        {
            car.transform.position = RoadController.instance.lastRoad.transform.position;
        }
    }

	void CreateObstacleDroid()
	{
		GameObject droid = Instantiate(obstacleDroidPrefab);

		allObstacles.Add(droid);


		if (RoadController.instance.lastRoad != null)
		{
			droid.transform.position = RoadController.instance.lastRoad.transform.position;
		}
	}

    void CreateObstacleMine()
    {
        // Both mines share one road position. The first keeps rotateAngel.x, and the second uses
        // the prefab's y as its x, so (30, 150) gives (30, 0) and (150, 0).
        GameObject mine1 = Instantiate(obstacleMinePrefab);
        allObstacles.Add(mine1);
        GameObject mine2 = Instantiate(obstacleMinePrefab);
        allObstacles.Add(mine2);

        if (RoadController.instance.lastRoad != null)
        {
            mine1.transform.position = RoadController.instance.lastRoad.transform.position;
            mine2.transform.position = RoadController.instance.lastRoad.transform.position;


            ObstacleType obs1type = mine1.GetComponent<ObstacleType>();
            ObstacleType obs2type = mine2.GetComponent<ObstacleType>();

            obs1type.rotateAngel = new Vector2(obs1type.rotateAngel.x, 0);
            obs2type.rotateAngel = new Vector2(obs2type.rotateAngel.y, 0);
        }
    }
    void CreateObstacleDrone()
    {
		// Working on a copy lets angles be removed without touching the serialized list.
		List<float> droneRotationsLocal = new List<float>(droneRotations);
		// The integer upper bound is exclusive, so 1 to 3 drones spawn.
		int randomCount = UnityEngine.Random.Range(1, 4);

		for (int i = 0; i < randomCount; i++)
        {
            GameObject drone = Instantiate(obstacleDronePrefab[UnityEngine.Random.Range(0, obstacleDronePrefab.Count)]);
		
			if (RoadController.instance.lastRoad != null)
			{
				drone.transform.position = RoadController.instance.lastRoad.transform.position;
			}
			allObstacles.Add(drone);
		
			ObstacleType droneType = drone.GetComponent<ObstacleType>();
        
			int index = Random.Range(0, droneRotationsLocal.Count);
			float rotation = droneRotationsLocal[index];
			// The 0.001-second tween sets the angle almost at once, and currentRotationAngel
			// records the same angle for ObstacleType.
			drone.transform.DOLocalRotate(new Vector3(0, 0, rotation), 0.001f);
		
			droneType.currentRotationAngel = rotation;
		
			droneRotationsLocal.Remove(droneRotationsLocal[index]);
		}
	}
	
	private void CreatePattern()
	{
		float carSpeed = UnityEngine.Random.Range(patternCarsSpeedRange.x, patternCarsSpeedRange.y);
		
		
		int randomPattern = UnityEngine.Random.Range(0, patterns.Count);
		// Rolls again until the pattern's patternLevel is at or below the current level, so at
		// least one pattern has to qualify or the loop never ends.
		while(patterns[randomPattern].GetComponent<ObstacleType>().patternLevel > LevelManager.instance.currentLevel)
		{
			randomPattern = UnityEngine.Random.Range(0, patterns.Count);
		}
		GameObject obPattern = Instantiate(patterns[randomPattern]);
		
		
		List<GameObject> cars = new List<GameObject>();
		// Read before any child is detached.
		int carCount = obPattern.transform.childCount;
		
		
		if (RoadController.instance.lastRoad != null)
		{
			obPattern.transform.position = RoadController.instance.lastRoad.transform.position;
		}
		// One colour is chosen for the whole pattern.
		int carColorIndex = UnityEngine.Random.Range(0, obsCarsObjPrefabs.Count);
		for (int i = 0; i < carCount; i++)
		{

			if (obPattern.GetComponent<ObstacleType>().patternTypeCar)
			{
				GameObject colorCar = Instantiate(obsCarsObjPrefabs[carColorIndex]);
				// The mesh goes under the child's ObstacleType collider; the fixed local angles
				// (-90, 0, 180) orient it.
				colorCar.transform.SetParent(obPattern.transform.GetChild(i).GetComponent<ObstacleType>().collider.transform);
				colorCar.transform.localPosition = Vector3.zero;
				colorCar.transform.localEulerAngles = new Vector3(-90, 0, 180);
				
				obPattern.transform.GetChild(i).GetComponent<ObstacleType>().objMeshRenderer = colorCar.GetComponent<MeshRenderer>();
			}
			
			
			cars.Add(obPattern.transform.GetChild(i).gameObject);
		}
		
		
		
		// Children are collected first and unparented here, because unparenting inside the
		// GetChild(i) loop would shift the indices.
		for (int i = 0; i < cars.Count; i++)
		{
			allObstacles.Add(cars[i]);
			cars[i].GetComponent<ObstacleType>().carRotateSpeed = carSpeed;
			// Detaching keeps the cars alive when the pattern root is destroyed below.
			cars[i].transform.parent = null;
		}
		
		Destroy(obPattern);
	}
	

    void OnPlay()
    {
		print("PLAY");
        // Killing first means a replay doesn't leave two spawn chains running.
        createObsSeq.Kill();

        StartCreateObstacle();
    }

    /// <summary>
    /// Also runs on finish. The list isn't cleared, and the null check skips obstacles already
    /// destroyed.
    /// </summary>
    void OnGameOver()
	{
		createObsSeq.Kill();

		for (int i = 0; i < allObstacles.Count; i++)
		{
			if (allObstacles[i] != null)
			{
				allObstacles[i].GetComponent<ObstacleType>().DestroyObstacle();
			}			
		}
	}

    public void SecondChancePause()
    {
        
        createObsSeq.Kill();

        for (int i = 0; i < allObstacles.Count; i++)
        {
            if (allObstacles[i] != null)
            {
                // Obstacles with a rotateObj tween pause it; otherwise a Drone2Rotation stops when
                // its coefficient is set to 0.
                if(allObstacles[i].GetComponent<ObstacleType>().rotateObj != null)
                {
                   allObstacles[i].GetComponent<ObstacleType>().rotateObj.Pause();
                }
                else if(allObstacles[i].GetComponent<Drone2Rotation>())
                {
                    allObstacles[i].GetComponent<Drone2Rotation>().coefficient = 0;
                }
            }
        }
    }

    public void SecondChancePlay()
    {
        
       // Spawns at once rather than after a delay, because CreateObstacle spawns before it
       // schedules.
       StartCreateObstacle();

        for (int i = 0; i < allObstacles.Count; i++)
        {
            if (allObstacles[i] != null)
            {
                if (allObstacles[i].GetComponent<ObstacleType>().rotateObj != null)
                {
                    allObstacles[i].GetComponent<ObstacleType>().rotateObj.Play();
                }
                else if (allObstacles[i].GetComponent<Drone2Rotation>())
                {
                    // A coefficient of 1 resumes what SecondChancePause set to 0.
                    allObstacles[i].GetComponent<Drone2Rotation>().coefficient = 1;
                }
            }
        }

    }
}
