/*
 * Stores per-level tuning values set in the Inspector: a level id, obstacle spawn intensity, start
 * speed, speed-up coefficient, obstacle and pattern-obstacle lives, and coin target.
 */
using UnityEngine;

public class Level : MonoBehaviour
{
    [SerializeField]
    public int LevelID;
    
    [Header("Values")]
    [SerializeField]
    public Vector2 obstacleGenerateIntence;
    [SerializeField]
    public float startSpeed;
    [SerializeField]
    public float speedUpCoefficient;
    [SerializeField]
    public Vector2 obstacleLives;
    [SerializeField]
    public Vector2 patternObstaclesLives;
    [SerializeField]
    public int levelTargetCoins;
}
