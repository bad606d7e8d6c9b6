using UnityEngine;

/// <summary>
/// A flip trigger on a road piece: the side the craft flips to when it runs into it.
/// </summary>
public class Flip : MonoBehaviour
{
    [SerializeField] public int coefficient;
}
