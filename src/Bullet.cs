using UnityEngine;

/// <summary>
/// Flies forward at the current shot speed and shoots the first obstacle it meets; it goes once it
/// has left the road ahead.
/// </summary>
public class Bullet : MonoBehaviour
{
    private void Update()
    {
        transform.position += transform.forward * PowerManager.instance.currentShotSpeed * Time.deltaTime;

        if (RoadController.instance.lastRoad == null || transform.position.z > RoadController.instance.lastRoad.transform.position.z)
        {
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Obstacle")
        {
            return;
        }

        other.GetComponentInParent<ObstacleType>().Shot();
        SkinManager.instance.HitsCount();
        Destroy(gameObject);
    }
}
