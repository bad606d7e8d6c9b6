using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays road pieces end to end ahead of the player and moves them toward it at the drive speed; a
/// piece that has passed the camera is replaced by a new one after the last.
/// </summary>
public class RoadController : MonoBehaviour
{
    public static RoadController instance;

    [SerializeField] private List<GameObject> roadPrefabs;
    [SerializeField] private int roadCount;
    [SerializeField] private float roadLength;

    public GameObject lastRoad;
    private List<GameObject> roads = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        CreateFirstRoads();
    }

    private void Update()
    {
        for (int i = 0; i < roads.Count; i++)
        {
            roads[i].transform.position -= Vector3.forward * Time.deltaTime * LevelManager.instance.currentDriveSpeed;
        }

        // The camera sits at z = 0, so the first piece is out of sight once its far end is behind it.
        if (roads.Count > 0 && roads[0].transform.position.z < -roadLength)
        {
            Destroy(roads[0]);
            roads.RemoveAt(0);
            CreateRoad();
        }
    }

    public void CreateFirstRoads()
    {
        DeleteAllRoads();

        for (int i = 0; i < roadCount; i++)
        {
            CreateRoad();
        }
    }

    private void CreateRoad()
    {
        GameObject road = Instantiate(roadPrefabs[Random.Range(0, roadPrefabs.Count)]);
        road.transform.position = lastRoad == null ? Vector3.zero : lastRoad.transform.position + Vector3.forward * roadLength;

        roads.Add(road);
        lastRoad = road;
    }

    public void DeleteAllRoads()
    {
        for (int i = 0; i < roads.Count; i++)
        {
            Destroy(roads[i]);
        }
        roads.Clear();
        lastRoad = null;
    }
}
