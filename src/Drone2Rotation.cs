using UnityEngine;

/// <summary>
/// Spins its drone around the tube; a coefficient of 0 holds it still.
/// </summary>
public class Drone2Rotation : MonoBehaviour
{
    [SerializeField] private float speed;
    public float coefficient = 1;

    private void Update()
    {
        transform.Rotate(new Vector3(0, 0, speed * coefficient * Time.deltaTime));
    }
}
