/*
 * Steers and fires the player. A horizontal drag, from the mouse in the editor or the first touch
 * on mobile, rotates the player about z, with flips at two angle limits. ShotBullet fires from one
 * to four spawn points and reschedules itself through the shot sequence after PowerManager's
 * currentShotIntens seconds; StopShootingBullet clears that sequence and the bullets list and
 * precedes each restart. EventManager events drive the rest: play starts control and firing, game
 * over explodes and rebuilds the roads behind a fade, finish drives forward, and PerfectMode swaps
 * bullet prefabs.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;

    [SerializeField] public List<GameObject> bulletPrefabs;
    public GameObject bulletPrefab;
    public Material bulletHitParticleMaterial;
    [SerializeField] public Transform cube;
    [SerializeField] private Transform gunLeft;
    [SerializeField] private Transform gunRight;
    [SerializeField] private ParticleSystem gameOverParticle;
    [SerializeField] public Image fade;
    [SerializeField] public Button tapToPlay;
    [SerializeField] private GameObject FinishObjPrefab;
    [SerializeField] public GameObject shotScorePrefab;
    [SerializeField] public GameObject bulletHitEffect;
    [SerializeField] private ParticleSystem shotParticle;

    private Vector2 mouseCurrentPosition;
    private Vector2 mouseStartPosition;
    private List<GameObject> bullets;
    /// <summary>
    /// True while a flip sequence runs; blocks new flips and drag rotation.
    /// </summary>
    private bool fliped;
    private bool enableControl;
    public float playerObjAngel;
    public int bulletCollisionCount;
    private Sequence shot;



    void Awake()
    {
        // Only one touch is reported, matching Update's use of touch 0.
        Input.multiTouchEnabled = false;
        instance = this;
    }

    void Start()
    {
        EventManager.OnPlay += OnPlay;
        EventManager.OnGameOver += OnGameOver;
        EventManager.OnLevelComplete += OnLevelComplete;
        EventManager.OnFinish += OnFinish;
        bullets = new List<GameObject>();
        // 2·asin(width/3.4) in degrees from the cube collider's x size: a width of 1 gives about
        // 34.2°; widths above 3.4 give NaN.
        playerObjAngel = 2 * Mathf.Rad2Deg * Mathf.Asin(cube.GetComponent<Collider>().bounds.size.x / 2 / 1.7f);
    }

    void Update()
    {
        if (Application.isEditor)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // The press position is the baseline for the first drag frame; PlayerControl then
                // moves it every frame.
                mouseStartPosition = Input.mousePosition;
            }
            if (Input.GetMouseButton(0) && enableControl)
            {
                PlayerControl();
            }
        }
        else if (Application.isMobilePlatform)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    mouseStartPosition = touch.position;
                }
                if (touch.phase == TouchPhase.Moved && enableControl)
                {
                    PlayerControl();
                }
            }
        }
    }


    private void PlayerControl()
    {
        mouseCurrentPosition = Input.mousePosition;
        // Horizontal drag since the baseline, clamped to ±160 pixels.
        float dQ = mouseCurrentPosition.x - mouseStartPosition.x;
        if (dQ > 160)
        {
            dQ = 160;
        }
        else if (dQ < -160)
        {
            dQ = -160;
        }
        // Within 1° of the 260° or 100° limit the player flips away from it automatically.
        if (Mathf.Abs(transform.localEulerAngles.z - 260) < 1)
        {
            Flip(-1);
        }
        if (Mathf.Abs(transform.localEulerAngles.z - 100) < 1)
        {
            Flip(1);
        }
        if (!fliped)
        {
            // If the step would land inside the 100°–260° band, dQ becomes the distance to the
            // near edge: at z 270 a drag of −20 becomes −10, at z 90 a drag of +20 becomes +10.
            if (transform.localEulerAngles.z + dQ < 260 && transform.localEulerAngles.z + dQ > 100)
            {
                if (dQ < 0)
                {
                    dQ = 260 - transform.eulerAngles.z;
                }
                else
                {
                    dQ = 100 - transform.eulerAngles.z;
                }
            }
            if (enableControl)
            {
                // dQ acts as a rate: rotation is dQ·deltaTime·20 degrees, so a full 160 at 60 fps
                // turns about 53°.
                transform.Rotate(new Vector3(0, 0, dQ) * Time.deltaTime * 20f);
            }
            // Resetting the baseline makes the next dQ a per-frame delta. While a flip runs it is
            // not moved, so drag made meanwhile counts on the first frame after.
            mouseStartPosition = mouseCurrentPosition;
        }
    }



    public void Flip(int coefficient)
    {
        // Ignored while a flip is already running; PlayerCollision also calls this with a
        // trigger's coefficient.
        if (!fliped)
        {
            SkinManager.instance.FlipCount();
            fliped = true;
            // All times are scaled by 0.3: the player swings 30·c degrees over 0.3 s, then to 10·c
            // degrees past its start angle the other way by 0.6 s, when fliped clears; meanwhile
            // it slides to x 0.5·c and back while the cube spins a full turn.
            float speedCoefficient = 0.3f;
            Sequence flipSequence = DOTween.Sequence();
            flipSequence.Append(transform.DOLocalRotate(new Vector3(0, 0, transform.localEulerAngles.z + 30 * coefficient), 1 * speedCoefficient).SetEase(Ease.Linear));
            flipSequence.Append(transform.DOLocalRotate(new Vector3(0, 0, transform.localEulerAngles.z - 10 * coefficient), 1 * speedCoefficient).SetEase(Ease.OutQuad).OnComplete(delegate
            {
                fliped = false;
            }));
            flipSequence.Insert(0.4f * speedCoefficient, transform.DOMoveX(0.5f * coefficient, 0.6f * speedCoefficient));
            flipSequence.Insert(1f * speedCoefficient, transform.DOMoveX(0f, 0.8f * speedCoefficient));
            flipSequence.Insert(0.5f * speedCoefficient, cube.DOLocalRotate(new Vector3(0, 0, cube.localEulerAngles.z + 360 * coefficient), 1 * speedCoefficient, RotateMode.FastBeyond360).SetEase(Ease.Linear));
            flipSequence.Insert(1.5f * speedCoefficient, cube.transform.DOLocalRotate(new Vector3(0, cube.transform.localEulerAngles.y - 5 * coefficient, 0), 0.2f * speedCoefficient));
            // Appended after the longest part, at 0.6 s; if control has been lost by then the
            // player turns back to zero rotation.
            flipSequence.Append(cube.transform.DOLocalRotate(Vector3.zero, 0.15f * speedCoefficient).OnComplete(delegate
            {
                if (!enableControl)
                {
                    transform.DORotate(new Vector3(0, 0, 0), 0.1f);
                }
            }));
        }
    }

    public void ChangeBulletPrefab(int bulletId)
    {
        // An invalid bulletId throws. The first child MeshRenderer's material also sets the hit
        // particles, the building light colour and the shot particle.
        bulletPrefab = bulletPrefabs[bulletId];
        bulletHitParticleMaterial = bulletPrefab.GetComponentInChildren<MeshRenderer>().sharedMaterial;
        ColorController.instance.buildingLightBlowColor = bulletPrefab.GetComponentInChildren<MeshRenderer>().sharedMaterial.color;
        shotParticle.GetComponent<Renderer>().material = bulletPrefab.GetComponentInChildren<MeshRenderer>().sharedMaterial;
    }


    public void ChangeBulletInPerfectMode()
    {
        // Takes the saved ID's successor with wrap: with 4 prefabs ID 3 gives 0. Hit-particle
        // material and building colour stay as they were.
        int id = PlayerPrefs.GetInt("bulletID");
        id += 1;
        if (id == bulletPrefabs.Count)
        {
            id = 0;
        }
        bulletPrefab = bulletPrefabs[id];
        shotParticle.GetComponent<Renderer>().material = bulletPrefab.GetComponentInChildren<MeshRenderer>().sharedMaterial;
    }

    private void ShotBullet()
    {
        if (PerfectMode.instance.perfect == true)
        {
            SFXManager.instance.laser_gun_perfect.Play();
        }
        else
        {
        SFXManager.instance.laser_gun.Play();
        }
        // Spawn layout: 1 gun fires from the cube, 2 from left and right, 3 from all three, 4 from
        // left and right twice with one pair yawed ±0.7°. Other counts spawn nothing, yet the loop
        // goes on.
        if (PowerManager.instance.currentGunCount == 1)
        {
            GameObject gun = Instantiate(bulletPrefab);
            gun.transform.position = cube.transform.position;
            bullets.Add(gun);
        }
        else if (PowerManager.instance.currentGunCount == 2)
        {
            for (int i = 0; i < 2; i++)
            {
                GameObject gun = Instantiate(bulletPrefab);
                if (i == 0)
                {
                    gun.transform.position = gunLeft.position;
                }
                else if (i == 1)
                {
                    gun.transform.position = gunRight.position;
                }
                bullets.Add(gun);
            }
        }
        else if (PowerManager.instance.currentGunCount == 3)
        {
            for (int i = 0; i < 3; i++)
            {
                GameObject gun = Instantiate(bulletPrefab);
                if (i == 0)
                {
                    gun.transform.position = gunLeft.position;
                }
                else if (i == 1)
                {
                    gun.transform.position = gunRight.position;
                }
                else if (i == 2)
                {
                    gun.transform.position = cube.transform.position;
                }
                bullets.Add(gun);
            }
        }
        else if (PowerManager.instance.currentGunCount == 4)
        {
            for (int i = 0; i < 4; i++)
            {
                GameObject gun = Instantiate(bulletPrefab);
                if (i == 0)
                {
                    gun.transform.position = gunLeft.position;
                    gun.transform.localEulerAngles = new Vector3(0, -0.7f, transform.eulerAngles.z);
                }
                else if (i == 1)
                {
                    gun.transform.position = gunRight.position;
                    gun.transform.localEulerAngles = new Vector3(0, 0.7f, transform.eulerAngles.z);
                }
                else if (i == 2)
                {
                    gun.transform.position = gunLeft.position;
                }
                else if (i == 3)
                {
                    gun.transform.position = gunRight.position;
                }
                bullets.Add(gun);
            }
        }
        shot = DOTween.Sequence();
        // The interval is read at each shot, so a change to currentShotIntens, such as PerfectMode
        // halving it, applies from the next shot.
        shot.AppendInterval(PowerManager.instance.currentShotIntens);
        shot.AppendCallback(ShotBullet);
        shotParticle.Play();
    }


    private void StopShootingBullet()
    {
        // Killing shot ends the loop; bullets are destroyed and the list emptied so a restart
        // begins with no leftovers.
        shot.Kill();
        for (int i = 0; i < bullets.Count; i++)
        {
            Destroy(bullets[i]);
        }
        bullets.Clear();
        bulletCollisionCount = 0;
    }

    private void OnPlay()
    {
        enableControl = true;
        // Stopping first keeps a single firing loop, since ShotBullet starts a new sequence on
        // every call.
        StopShootingBullet();
        ShotBullet();
    }

    private void OnGameOver()
    {
        SFXManager.instance.player_explosions.Play();
        enableControl = false;
        gameOverParticle.Play();
        cube.gameObject.SetActive(false);
        StopShootingBullet();
        shotParticle.Stop();
        tapToPlay.interactable = false;
        // Timeline: 1 s pause, 0.3 s fade to opaque while the player turns to zero, then roads are
        // rebuilt and the cube and tap button restored behind the fade, then a 0.3 s fade back.
        Sequence fadeOutSequence = DOTween.Sequence();
        fadeOutSequence.AppendInterval(1f);
        fadeOutSequence.Append(fade.DOFade(1, 0.3f));
        fadeOutSequence.Join(transform.DORotate(new Vector3(0, 0, 0), 0.1f));
        fadeOutSequence.AppendCallback(delegate
        {
            RoadController.instance.DeleteAllRoads();
            RoadController.instance.CreateFirstRoads();
            cube.gameObject.SetActive(true);
            MenuManager.instance.OnGameOver();
            SkinManager.instance.OnGameOver();
            tapToPlay.interactable = true;
        });
        fadeOutSequence.Append(fade.DOFade(0, 0.3f));
    }

    private void OnLevelComplete()
    {
        GameObject finishObj = Instantiate(FinishObjPrefab);
        finishObj.transform.SetParent(RoadController.instance.lastRoad.transform);
        finishObj.transform.localPosition = Vector3.zero;
    }

    private void OnFinish()
    {
        enableControl = false;
        StopShootingBullet();
        // Moves 100 units forward over 5 s with control and firing already off.
        transform.DOMoveZ(transform.position.z + 100f, 5f);
    }



    /// <summary>
    /// Paired with SecondChancePlay: pausing stops firing, so resuming starts a fresh loop.
    /// </summary>
    public void SecondChancePause()
    {
        enableControl = false;
        StopShootingBullet();
    }

    public void SecondChancePlay()
    {
        enableControl = true;
        ShotBullet();
    }
}
