/*
 * Drives one obstacle on the road. Each frame it slides toward negative z at the level's drive
 * speed, and it is destroyed once it passes z = 0. Start picks a tilt about the z axis and sets
 * lives from the level. For cars it may also start a chain of DOTween rotation legs whose
 * OnComplete callbacks call CarObstacleRotate again, with Flip spliced in; pattern cars start that
 * chain only when the player comes within range. Shot applies the bullet power, pays coins for it
 * and calls DestroyObstacle at zero lives, while walls may rise out of the road and droids fire
 * their first child near the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JalroTra;
using JalroTra.Haptic;

public class ObstacleType : MonoBehaviour
{
    /// <summary>
    /// pattern marks a pattern-placed obstacle: it gets no start rotation and no random car type,
    /// and its rotation chain waits for PatternStartMove.
    /// </summary>
    [Header("Pattern")]
    [SerializeField]
    private bool pattern;
    [SerializeField]
    public int patternLevel;
    [SerializeField]
    public bool patternTypeCar;

    [Header("if (repeat % 2 == 0) angel = rotateAngel.x, else angel = rotateAngel.y ")]
    [SerializeField]
    public int patternCarRotateRepeatCount;
    /// <summary>
    /// Set once PatternStartMove has launched the rotation chain, so the chain is started only
    /// once.
    /// </summary>
    private bool patternMoveing;

    [Header("Car")]
    [SerializeField]
    public bool car;

    [SerializeField]
    private Transform obsLivesBar;
    [SerializeField]
    private Transform obsLivesBarFill;
    /// <summary>
    /// Duration in seconds of each rotation leg, taken from ObstacleGenerator by car type; every
    /// timing in Flip is scaled by it.
    /// </summary>
    public float carRotateSpeed;
    /// <summary>
    /// flip lets CarObstacleRotate roll for a flip and is set only for non-pattern cars above level
    /// 3. fliping makes the next completed leg run Flip, and Flip clears it when it ends.
    /// </summary>
    private bool flip;
    [SerializeField]
    private bool fliping;

    [Header("Droid")]
    [SerializeField]
    private bool droid;
    /// <summary>
    /// Latches the droid shot so the bullet is fired once.
    /// </summary>
    private bool droidShot;

    [Header("Mine")]
    [SerializeField]
    private bool mine;
    
    [Header("Drone")]
    [SerializeField]
    private bool drone;

    [Header("Wall")]
    [SerializeField]
    private bool wall;
    [SerializeField]
    private bool growable;
    /// <summary>
    /// Set when the wall starts its first rise; after that, growable governs a single second
    /// sink-and-rise.
    /// </summary>
    private bool obstacleGrow;
    
    [Header(" ")]
    [SerializeField]
    public bool nondestructive;
    
    [SerializeField]
    public Collider collider;
    [SerializeField]
    public MeshRenderer objMeshRenderer;

    /// <summary>
    /// Range in degrees for the z rotation: random angles are drawn between x and y, and flips and
    /// pattern legs use the ends themselves.
    /// </summary>
    public Vector2 rotateAngel;
    /// <summary>
    /// Angular width of the obstacle; if it is left at 0, Start derives it from the collider.
    /// </summary>
    public float obstacleAngel;
    /// <summary>
    /// The z angle most recently targeted, read by CheckNearMiss; it is set when a rotation starts,
    /// not when it ends.
    /// </summary>
    public float currentRotationAngel;
    private float speed;
    public int lives;
    /// <summary>
    /// Lives at spawn, the denominator for shrinking the lives bar; only cars record it.
    /// </summary>
    private int startLives;
    public int coinFromShoot;
    private MaterialPropertyBlock materialPropBlock;
    /// <summary>
    /// Latched the first time the player is within 2 units on z, so the near-miss test runs once
    /// per obstacle.
    /// </summary>
    private bool nearMiss;
    private Color? startColor;
    public Sequence rotateObj;

    private void Start()
    {
        if(!pattern && !drone)
        {
            ObstacleStartRotate();
        }

        if(!nondestructive)
        {
            // ObstacleLives must run before GetCarType, because it sets flip, which
            // CarObstacleRotate reads on the first leg.
            ObstacleLives();
        }

        if (car)
        {
            GetCarType();
        }
        else if (wall && !pattern)
        {
            GetStaticObstacleType();
        }        

        if(collider != null && obstacleAngel == 0)
        {
            // Chord angle of a collider of width w on a circle of radius 1.7, 2·asin(w/2/1.7) in
            // degrees: for w = 1.7 that is 2·asin(0.5) = 60°. An inspector value other than 0 is
            // kept.
            obstacleAngel = Mathf.Rad2Deg * 2 * Mathf.Asin(collider.bounds.size.x / 2 / 1.7f);
        }

        // Created here for DroidShooting to use later.
        materialPropBlock = new MaterialPropertyBlock();
    }

    private void Update()
    {
        ObstacleMoveForword();

        if (wall)
        {
            ObstacleGrow();
        }
        else if (droid)
        {
            DroidShot();
        }

        // Obstacles past the z = 0 line are removed whatever their lives.
        if (transform.position.z < 0)
        {
            Destroy(gameObject);
        }

        // Pattern obstacles skip the near-miss sound and instead poll for the start of their
        // rotation chain.
        if(!pattern)
        {
            CheckNearMiss();
        }
        else
        {
            PatternStartMove();
        }
    }

    private void CheckNearMiss()
    {
        if(Mathf.Abs(transform.position.z - PlayerController.instance.cube.position.z) < 2)
        {
            if(nearMiss)
            {
                return;
            }

            nearMiss = true;
                        
            // Both angles are mapped from 0..360 to -180..180, and their gap is taken the short way
            // round, so that 350 and 10, or 175 and 185, are 20 and 10 apart.
            float playerAngle = PlayerController.instance.transform.eulerAngles.z;
            if(PlayerController.instance.transform.eulerAngles.z > 180)
            {
                playerAngle = PlayerController.instance.transform.eulerAngles.z - 360;
            }

            float obstacleAngle = currentRotationAngel;
            if(currentRotationAngel > 180)
            {
                obstacleAngle = currentRotationAngel - 360;
            }

            // Gap between the nearest edges: the angular distance minus half of each width. E.g.
            // player −10°, obstacle 20°, widths 20° and 30° give 30 − 10 − 15 = 5, which plays the
            // sound if nearMissCoefficient is above 5. Overlapping arcs give a negative value and
            // also pass.
            float checkAngel = Mathf.Abs(Mathf.DeltaAngle(playerAngle, obstacleAngle)) - PlayerController.instance.playerObjAngel / 2 - obstacleAngel / 2;
            if (checkAngel < PerfectMode.instance.nearMissCoefficient)
            {
                SFXManager.instance.avoiding_car_enemies.Play();
            }
        }
    }

    public void Shot()
    {
        // Outside perfect mode, nondestructive obstacles ignore hits.
        if(nondestructive && !PerfectMode.instance.perfect)
        {
            return;
        }

        // Perfect mode pays all remaining lives as coins and destroys the obstacle at once,
        // whatever the bullet power.
        if (PerfectMode.instance.perfect)
        {
            coinFromShoot = lives;

            GameManager.instance.GetCoin(coinFromShoot);
            SFXManager.instance.CreateEnemiesExplosions();
            DestroyObstacle();

            return;
        }

        // The colour from before the first flash is kept and restored after each one, so a hit
        // during an earlier flash does not leave the obstacle white.
        Color currentColor = startColor ??= objMeshRenderer.material.color;
        objMeshRenderer.material.DOColor(Color.white, 0.05f).OnComplete(() =>
        {
            objMeshRenderer.material.DOColor(currentColor, 0.05f);
        });

        if (car)
        {
            // The fill shrinks by power over startLives on each hit: power 2 against 10 starting
            // lives takes 0.2 off the x scale.
            obsLivesBarFill.DOScaleX(obsLivesBarFill.localScale.x - PowerManager.instance.currentBulletPower / startLives, 0.01f);
        }

        // Coins equal the damage done, capped at the remaining lives. Lives 3 with power 5 gives 3
        // coins and lives 0; lives 10 with power 5.7 gives 5 coins and lives 5, since the power is
        // truncated.
        if (lives - PowerManager.instance.currentBulletPower <= 0)
        {
            coinFromShoot = lives;
            lives = 0;
        }
        else
        {
            coinFromShoot = (int)PowerManager.instance.currentBulletPower;
            lives -= (int)PowerManager.instance.currentBulletPower;
        }
        GameManager.instance.GetCoin(coinFromShoot);

        if (lives < 1)
        {
            // Only cars spawn the perfect icon, placed at the obstacle's screen position and then
            // parented under the perfect bar.
            if (car)
            {
                GameObject perfectIcon = Instantiate(PerfectMode.instance.perfectIconPrefab);
                RectTransform perfectIconRect = perfectIcon.GetComponent<RectTransform>();

                perfectIconRect.anchoredPosition = Camera.main.WorldToScreenPoint(transform.position);
                perfectIconRect.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                perfectIconRect.SetParent(PerfectMode.instance.perfectBarPivot);
                perfectIcon.GetComponent<CardsMove>().Move();
            }

            // After the shake the camera is put back at the origin, so repeated shakes do not
            // drift it.
            Camera.main.transform.DOShakePosition(0.1f, 0.05f, 30, 90).OnComplete(() =>
            {
                Camera.main.transform.position = new Vector3(0, 0, 0);
            });

            SFXManager.instance.CreateEnemiesExplosions();
            DestroyObstacle();
        }
    }

    private void ObstacleLives()
    {
        // Cars draw lives from the level's range in three weighted bands, drones get lives by
        // level, and other obstacles keep their serialized lives. Random.Range on floats includes
        // both ends, and the int cast truncates.
        if (car)
        {
            int rand = UnityEngine.Random.Range(0, 10);
            // rand 0–5 (60%) uses the lower third, 6–7 (20%) the middle third and 8–9 (20%) the
            // top band. With x = 10 and y = 40 the bands are 10–20, 20–30 and 30–50.
            if (rand < 6)
            {
                lives = (int)UnityEngine.Random.Range(LevelManager.instance.currentObstacleLives.x, LevelManager.instance.currentObstacleLives.x + (LevelManager.instance.currentObstacleLives.y - LevelManager.instance.currentObstacleLives.x) / 3);
            }
            else if (rand < 8)
            {
                lives = (int)UnityEngine.Random.Range(LevelManager.instance.currentObstacleLives.x + (LevelManager.instance.currentObstacleLives.y - LevelManager.instance.currentObstacleLives.x) / 3, LevelManager.instance.currentObstacleLives.x + (LevelManager.instance.currentObstacleLives.y - LevelManager.instance.currentObstacleLives.x) * 2 / 3);
            }
            else
            {
                lives = (int)UnityEngine.Random.Range(LevelManager.instance.currentObstacleLives.x + (LevelManager.instance.currentObstacleLives.y - LevelManager.instance.currentObstacleLives.x) * 2 / 3, LevelManager.instance.currentObstacleLives.x + LevelManager.instance.currentObstacleLives.y);
            }

            if (LevelManager.instance.currentLevel > 3 && !pattern)
            {
                flip = true;
            }

            // Pattern cars replace the banded value with the pattern lives range.
            if(pattern)
            {
                lives = (int)UnityEngine.Random.Range(LevelManager.instance.currentPatternObstacleLives.x, LevelManager.instance.currentPatternObstacleLives.y);
            }
            // Recorded after any pattern override, so the lives bar scales from the final value.
            startLives = lives;
        }
        else if (drone)
        {
            // Levels 1 to 5 give that many lives; any other level gives 1.
            if (LevelManager.instance.currentLevel == 1)
            {
                lives = 1;
            }
            else if(LevelManager.instance.currentLevel == 2)
            {
                lives = 2;
            }
            else if(LevelManager.instance.currentLevel == 3)
            {
                lives = 3;
            }
            else if(LevelManager.instance.currentLevel == 4)
            {
                lives = 4;
            }
            else if(LevelManager.instance.currentLevel == 5)
            {
                lives = 5;
            }
            else
            {
                lives = 1;
            }
        }
    }

    private void GetCarType()
    {
        // Rolls 0–9 to pick a type. The coefficient becomes CarObstacleRotate's repeat: 1 runs a
        // single leg, while −1 never counts down, so the car keeps rotating.
        int currentType = UnityEngine.Random.Range(0, 10);
        int coefficient = 0;

        //type: 0-30% not rotate
        if(currentType < 3 || pattern)
        {
            return;
        }

        //type: 30-60% slow
        if(currentType < 6)
        {
            coefficient = 1;
            carRotateSpeed = ObstacleGenerator.instance.slowCarSpeed;
        }
        //type: 60-90% medium
        else if(currentType < 9)
        {
            coefficient = -1;
            carRotateSpeed = ObstacleGenerator.instance.mediumCarSpeed;
        }
        //type: 90-100% fast
        else
        {
            coefficient = -1;
            carRotateSpeed = ObstacleGenerator.instance.fastCarSpeed;
        }

        CarObstacleRotate(coefficient);
    }

    /// <summary>
    /// Runs one rotation leg to a chosen z angle. The tween's OnComplete then either runs Flip or
    /// starts the next leg, so the chain continues through callbacks. repeat counts the remaining
    /// legs: 0 stops, a positive value counts down and −1 repeats forever.
    /// </summary>
    private void CarObstacleRotate(int repeat)
    {
        if(repeat == 0)
        {
            return;
        }

        int rotateCoefficient;

        int flipCoefficient = 1;
        float angel = UnityEngine.Random.Range(rotateAngel.x, rotateAngel.y);
        
        // When flip is on there is a 40% chance to rotate to one end of rotateAngel and flip from
        // it, with coefficient 1 at rotateAngel.y and −1 at rotateAngel.x.
        if(flip && UnityEngine.Random.Range(0, 10) < 4)
        {
            fliping = true;
            if(UnityEngine.Random.Range(0, 2) == 0)
            {
                angel = rotateAngel.y;
                flipCoefficient = 1;
            }
            else
            {
                angel = rotateAngel.x;
                flipCoefficient = -1;
            }
        }

        // Pattern legs alternate ends by the parity of repeat, checked before the decrement. With
        // patternCarRotateRepeatCount 3 the legs go to y, x, y, and then repeat reaches 0 and the
        // chain stops.
        if(pattern)
        {
            if(repeat % 2 == 0)
            {
                angel = rotateAngel.x;
            }
            else
            {
                angel = rotateAngel.y;
            }
        }

        if (repeat > -1)
        {
            repeat--;
        }

        // The current z is mapped to −180..180 for comparison. rotateCoefficient is +1 when the
        // target lies above it and −1 below, with ties split by sign, and pattern cars flip in
        // that direction.
        float zAngel = transform.eulerAngles.z;
        if(zAngel > 180)
        {
            zAngel -= 360;
        }

        if (zAngel > angel)
        {
            rotateCoefficient = -1;
        }
        else if (zAngel == angel)
        {
            if (zAngel < 0)
            {
                rotateCoefficient = -1;
            }
            else
            {
                rotateCoefficient = 1;
            }
        }
        else
        {
            rotateCoefficient = 1;
        }

        // rotateObj holds the current leg's sequence and is replaced on every leg.
        rotateObj = DOTween.Sequence();
        rotateObj.Append(transform.DOLocalRotate(new Vector3(0, 0, angel), carRotateSpeed))
                .OnComplete(() =>
                {
                    if (fliping)
                    {
                        if (pattern)
                        {
                            Flip(rotateCoefficient, repeat);
                        }
                        else
                        {
                            Flip(flipCoefficient, repeat);
                        }
                    }
                    else
                    {
                        // The collider child is levelled before the next leg.
                        collider.transform.DOLocalRotate(new Vector3(0, 0, 0), carRotateSpeed / 10);

                        CarObstacleRotate(repeat);
                    }
                });

        currentRotationAngel = angel;
    }

    private void PatternStartMove()
    {
        if(patternMoveing)
        {
            return;
        }

        // Triggers once the z gap to the player is within patternMovePosition.
        if(Mathf.Abs(transform.position.z - PlayerController.instance.transform.position.z) <= ObstacleGenerator.instance.patternMovePosition)
        {
            patternMoveing = true;

            CarObstacleRotate(patternCarRotateRepeatCount);
        }
    }

    private void ObstacleStartRotate()
    {
        float angel = UnityEngine.Random.Range(rotateAngel.x, rotateAngel.y);
        // A near-zero duration applies the random angle almost at once, through a tween rather
        // than directly.
        transform.DOLocalRotate(new Vector3(0, 0, angel), 0.001f);

        currentRotationAngel = angel;
    }

    /// <summary>
    /// Both body targets come from the z angle at build time, so the body turns 70° in
    /// coefficient's direction and then settles back to 50°. Meanwhile it slides to x =
    /// 0.5·coefficient and back to 0, and the collider child spins a full turn, tilts 5° on y and
    /// is reset. The last callback clears fliping and resumes the chain with the same repeat.
    /// </summary>
    public void Flip(int coefficient, int repeat)
    {
        collider.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), carRotateSpeed / 10);

        float speed = carRotateSpeed;
        Sequence flip = DOTween.Sequence();
        flip.Append(transform.DOLocalRotate(new Vector3(0f, 0f, transform.localEulerAngles.z + 70 * coefficient), 1f * speed).SetEase(Ease.Linear));
        flip.Append(transform.DOLocalRotate(new Vector3(0f, 0f, transform.localEulerAngles.z + 50 * coefficient), 1f * speed).SetEase(Ease.OutQuad));
        flip.Insert(0.4f * speed, transform.DOMoveX(0.5f * coefficient, 0.6f * speed));
        flip.Insert(1f * speed, transform.DOMoveX(0f, 0.8f * speed));
        flip.Insert(0.5f * speed, collider.transform.DOLocalRotate(new Vector3(0f, 0f, collider.transform.localEulerAngles.z + 360 * coefficient), 1f * speed, RotateMode.FastBeyond360).SetEase(Ease.Linear));

        flip.Insert(1.5f * speed, collider.transform.DOLocalRotate(new Vector3(0f, collider.transform.localEulerAngles.y - 5 * coefficient, 0f), 0.2f * speed));

        flip.Append(collider.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.15f * speed).OnComplete(() =>
        {
            fliping = false;
            CarObstacleRotate(repeat);
        }));
    }

    private void ObstacleMoveForword()
    {
        // The speed is read fresh each frame, so level speed changes apply at once.
        speed = LevelManager.instance.currentDriveSpeed;


        transform.position -= Vector3.forward * Time.deltaTime * speed;
    }

    private void GetStaticObstacleType()
    {
        // At level 7 and above, half of walls become growable.
        if(LevelManager.instance.currentLevel >= 7 && UnityEngine.Random.Range(0, 2) == 0)
        {
            growable = true;
        }
    }

    private void ObstacleGrow()
    {
        // A duration that scales inversely with drive speed: staticObsGrowSpeed 0.5 at start speed
        // 10 and drive speed 20 gives 0.25 s.
        float growSpeed = ObstacleGenerator.instance.staticObsGrowSpeed * LevelManager.instance.levels[0].startSpeed / LevelManager.instance.currentDriveSpeed;
        
        if(!obstacleGrow)
        {
            // Trigger distances grow with drive speed: a distance of 15 at start speed 10 becomes
            // 30 at speed 20.
            float dist = ObstacleGenerator.instance.staticObsFirstGrowDistanceFromPlayer * LevelManager.instance.currentDriveSpeed / LevelManager.instance.levels[0].startSpeed;
            if (Mathf.Abs(transform.position.z - PlayerController.instance.transform.position.z) <= dist && !obstacleGrow)
            {
                obstacleGrow = true;
                // The wall rises to local y 0 from wherever it was placed.
                transform.DOLocalMoveY(0, growSpeed);
            }
        }
        else if(growable)
        {
            float dist = ObstacleGenerator.instance.staticGrowableObsGrowDistanceFromPlayer * LevelManager.instance.currentDriveSpeed / LevelManager.instance.levels[0].startSpeed;
            if (Mathf.Abs(transform.position.z - PlayerController.instance.transform.position.z) <= dist)
            {
                // The 50% chance is rolled once, when the wall comes within reach; either way
                // growable is cleared for good.
                growable = false;
                // When this fires, the wall sinks to −2, is hidden, snaps up and turns to a new
                // random angle, drops to −2 again, is shown and rises. The near-zero tweens order
                // these steps through their callbacks.
                if (LevelManager.instance.currentLevel >= 7 && UnityEngine.Random.Range(0, 2) == 0)
                {
                    transform.DOLocalMoveY(-2, growSpeed).OnComplete(() =>
                    {
                        objMeshRenderer.gameObject.SetActive(false);
                        transform.DOLocalMoveY(0, 0.0001f).OnComplete(() =>
                        {
                            float angel = UnityEngine.Random.Range(rotateAngel.x, rotateAngel.y);
                            transform.DOLocalRotate(new Vector3(0, 0, angel), 0.0001f).OnComplete(() =>
                            {
                                transform.DOLocalMoveY(-2, 0.0001f).OnComplete(() =>
                                {
                                    objMeshRenderer.gameObject.SetActive(true);
                                    transform.DOLocalMoveY(0, growSpeed);
                                });
                            });
                        });
                    });
                }
            }
        }
    }

    private void DroidShot()
    {
        print(transform.GetChild(0).name);

        if(droidShot)
        {
            return;
        }

        // Fires once the droid is within a distance scaled by drive speed. The bullet is the
        // droid's first child, scaled to 2 before the coroutine moves it.
        float minDist = ObstacleGenerator.instance.droidObsShotPosition * LevelManager.instance.currentDriveSpeed / LevelManager.instance.levels[0].startSpeed;
        if (Mathf.Abs(transform.position.z - PlayerController.instance.transform.position.z) <= minDist)
        {
            droidShot = true;
            Transform droidBullet = transform.GetChild(0);

            droidBullet.DOScale(2, 0.01f);
            // Starting the coroutine by name passes droidBullet as DroidShooting's single
            // argument.
            StartCoroutine("DroidShooting", droidBullet);
        }
    }

    /// <summary>
    /// Lights the droid's emission, then waits a delay that shrinks as drive speed rises (0.5 s at
    /// start speed) before moving the bullet toward z = 0 at twice the drive speed. The wait uses
    /// real time, so Time.timeScale does not affect it, while the movement uses Time.deltaTime.
    /// </summary>
    private IEnumerator DroidShooting(Transform droidBullet)
    {
        materialPropBlock.SetFloat("_Emission", 1f);
        objMeshRenderer.SetPropertyBlock(materialPropBlock);

        yield return new WaitForSecondsRealtime(0.5f * LevelManager.instance.levels[0].startSpeed / LevelManager.instance.currentDriveSpeed);
        while(droidBullet.transform.position.z > 0)
        {
            droidBullet.transform.position = Vector3.MoveTowards(droidBullet.transform.position, new Vector3(droidBullet.transform.position.x, droidBullet.transform.position.y, 0), LevelManager.instance.currentDriveSpeed * 2 * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Kill effects: a light haptic pulse if vibration is on, and a destroy particle at the mesh
    /// position, doubled in size in perfect mode.
    /// </summary>
    public void DestroyObstacle()
    {
        if (MenuManager.instance.vibration)
        {
            HapticManager.Impact(ImpactFeedback.Light);
        }

        GameObject destroyParticle = Instantiate(ObstacleGenerator.instance.destroyParticlePrefab);
        destroyParticle.transform.position = objMeshRenderer.transform.position;

        if(PerfectMode.instance.perfect)
        {
            destroyParticle.transform.localScale *= 2;
        }

        Destroy(gameObject);
    }
}
