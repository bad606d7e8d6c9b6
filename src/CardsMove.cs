using DG.Tweening;
using UnityEngine;

/// <summary>
/// Flies a bought card, or a perfect icon, to its parent's pivot and removes it there; an icon that
/// lands on the perfect bar adds to it.
/// </summary>
public class CardsMove : MonoBehaviour
{
    [SerializeField] private float moveTime;

    public void Move()
    {
        transform.DOLocalMove(Vector3.zero, moveTime).OnComplete(() =>
        {
            if (transform.parent == PerfectMode.instance.perfectBarPivot)
            {
                PerfectMode.instance.AddPerfect();
            }

            Destroy(gameObject);
        });
    }
}
