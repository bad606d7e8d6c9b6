using UnityEngine;

/// <summary>
/// The game's sounds. Each enemy explosion gets a source of its own, so explosions can overlap.
/// </summary>
public class SFXManager : MonoBehaviour
{
    public static SFXManager instance;

    [SerializeField] public AudioSource ui_click;
    [SerializeField] public AudioSource perfect_engine;
    [SerializeField] public AudioSource laser_gun;
    [SerializeField] public AudioSource laser_gun_perfect;
    [SerializeField] public AudioSource player_explosions;
    [SerializeField] public AudioSource avoiding_car_enemies;
    [SerializeField] private GameObject enemiesExplosionPrefab;

    private void Awake()
    {
        instance = this;
    }

    public void CreateEnemiesExplosions()
    {
        GameObject explosion = Instantiate(enemiesExplosionPrefab);
        AudioSource source = explosion.GetComponent<AudioSource>();
        source.Play();

        Destroy(explosion, source.clip.length);
    }
}
