/*
 * Checks single rules apart from full play by reaching into the game's singletons. Private methods
 * and fields are invoked or read through reflection, prefabs are instantiated straight from
 * ObstacleGenerator's private lists, and Engine.Frame steps one frame where an effect must be seen
 * at once. Theories cover each level band and each way a second chance can end. SavedTime builds
 * the last-play keys relative to now, so offline earnings and played days can be dated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Reads one of ObstacleGenerator's private prefab lists by field name; index 1 of
    /// obstaclePrefabs is used as the steel wall below.
    /// </summary>
    static GameObject Prefab(string list, int index = 0) => Field<List<GameObject>>(ObstacleGenerator.instance, list)[index];
    /// <summary>
    /// activeSelf reads the panel's own flag, whatever its parents' state.
    /// </summary>
    static bool SecondChanceOpen => MenuManager.instance.secondChancePanel.activeSelf;

    /// <summary>
    /// Only the day's key can be changed; the other five fields always use their fixed keys.
    /// </summary>
    static string[] SavedTime(DateTime t, string dayKey = "lastPlayDay") =>
        new[] { "lastPlayYear=" + t.Year, "lastPlayMonth=" + t.Month, dayKey + "=" + t.Day, "lastPlayHour=" + t.Hour, "lastPlayMinute=" + t.Minute, "lastPlaySecond=" + t.Second };

    /// <summary>
    /// Requires the start menu within 2 seconds, so it can follow the return from an earlier crash;
    /// coins are granted a tenth of a second before the crash.
    /// </summary>
    void CrashWith(int coins)
    {
        WaitUntil(() => Shown("Start"), 2);
        Run("tap PlayGame");
        GameManager.instance.GetCoin(coins);
        Run("wait 0.1");
        Crash();
    }

    [Theory]
    [InlineData(3, "Car Drone Drone2")]
    [InlineData(4, "Car Drone Drone2 PatternCar SteelWall Wall")]
    [InlineData(10, "Car Drone Drone2 Mine PatternCar SteelWall Wall")]
    [InlineData(13, "Car Droid Drone Drone2 Mine PatternCar SteelWall Wall")]
    public void EachLevelBandSpawnsItsOwnObstacles(int level, string obstacles)
    {
        // The level and startLevel are forced, then the private CreateObstacle runs 400 times so
        // every prefab of the band is almost surely drawn.
        Start();
        LevelManager.instance.currentLevel = level;
        LevelManager.instance.startLevel = true;
        MethodInfo create = typeof(ObstacleGenerator).GetMethod("CreateObstacle", BindingFlags.Instance | BindingFlags.NonPublic);
        for (int i = 0; i < 400; i++)
            create.Invoke(ObstacleGenerator.instance, null);

        IEnumerable<string> spawned = Field<List<GameObject>>(ObstacleGenerator.instance, "allObstacles").Select(o => o.name.Replace("(Clone)", ""));
        // The sorted distinct names must match exactly: level 3 gives only Car, Drone and Drone2,
        // level 4 adds PatternCar, SteelWall and Wall.
        Assert.Equal(obstacles, string.Join(" ", spawned.Distinct().OrderBy(n => n)));
    }

    [Fact]
    public void CarLivesFallInThirdsOfTheLevelsRangeAndPatternCarsTakeTheirOwn()
    {
        Start();
        // Three hundred cars with lives range (10, 40) are sampled on their first frame; all must
        // hold 10 to 49 lives.
        LevelManager.instance.currentObstacleLives = new Vector2(10, 40);
        LevelManager.instance.currentPatternObstacleLives = new Vector2(2, 5);
        List<ObstacleType> cars = Enumerable.Range(0, 300).Select(_ => Object.Instantiate(Prefab("obstacleCarPrefabs")).GetComponent<ObstacleType>()).ToList();
        GameObject pattern = Object.Instantiate(Prefab("patterns"));
        Engine.Frame();

        Assert.All(cars, c => Assert.InRange(c.lives, 10, 49));
        // Between 150 and 210 cars fall below 20, and 35 to 85 in each of 20 to 29 and 30 upward.
        Assert.InRange(cars.Count(c => c.lives < 20), 150, 210);
        Assert.InRange(cars.Count(c => c.lives >= 20 && c.lives < 30), 35, 85);
        Assert.InRange(cars.Count(c => c.lives >= 30), 35, 85);
        // Pattern children with range (2, 5) hold 2 to 4 lives, so the upper bound is never
        // reached.
        Assert.All(Enumerable.Range(0, pattern.transform.childCount), i => Assert.InRange(pattern.transform.GetChild(i).GetComponent<ObstacleType>().lives, 2, 4));
    }

    [Fact]
    public void AFlippingCarSettlesFiftyDegreesOut()
    {
        Start(1, "currentLevel=4");
        ObstacleType car = Object.Instantiate(Prefab("obstacleCarPrefabs")).GetComponent<ObstacleType>();
        Engine.Frame();
        // The car's own rotate tween and any tweens on its transform are killed, so only Flip
        // moves it.
        car.rotateObj.Kill();
        car.transform.DOKill();
        car.carRotateSpeed = 0.5f;
        float start = car.transform.localEulerAngles.z;

        // After Flip(-1, 0) and 1.5 s the car must sit 50 degrees below its start, within half a
        // degree.
        car.Flip(-1, 0);
        Run("wait 1.5");
        Assert.Equal(0, Mathf.DeltaAngle(start - 50, car.transform.localEulerAngles.z), 0.5f);
    }

    [Fact]
    public void AGrowableWallRollsOnceAsItNearsToRegrowAtANewAngle()
    {
        Start(1, "currentLevel=7");
        LevelManager.instance.currentDriveSpeed = LevelManager.instance.levels[0].startSpeed;
        // Sixty walls start at z 40 at the level's start speed; only growable ones are kept after
        // the first tenth second.
        List<ObstacleType> walls = Enumerable.Range(0, 60).Select(_ => Object.Instantiate(Prefab("obstaclePrefabs")).GetComponent<ObstacleType>()).ToList();
        walls.ForEach(w => w.transform.position = new Vector3(0, 0, 40));
        Run("wait 0.1");
        walls = walls.Where(w => Field<bool>(w, "growable")).ToList();
        Dictionary<ObstacleType, float> angles = walls.ToDictionary(w => w, w => w.transform.eulerAngles.z);

        // After 2.8 s more every wall lies between z 0 and 15, and a quarter to three quarters
        // have rolled: with 20 growable walls, 5 to 15.
        Run("wait 2.8");
        Assert.All(walls, w => Assert.InRange(w.transform.position.z, 0, 15));
        Assert.InRange(walls.Count(w => w.transform.eulerAngles.z != angles[w]), walls.Count / 4, walls.Count * 3 / 4);
    }

    [Fact]
    public void ADestroyedGeneratorLetsGoOfTheEvents()
    {
        Start();
        // Destroying the generator component before play must leave no obstacles after three
        // seconds of a run.
        Object.Destroy(ObstacleGenerator.instance);
        Run("wait 0.1", "tap PlayGame", "wait 3");
        Assert.Empty(Object.FindObjectsOfType<ObstacleType>());
    }

    [Fact]
    public void AShotPaysAtMostTheLivesLeftAndSteelTakesShotsOnlyInPerfectMode()
    {
        Start();
        ObstacleType car = Object.Instantiate(Prefab("obstacleCarPrefabs")).GetComponent<ObstacleType>();
        ObstacleType steel = Object.Instantiate(Prefab("obstaclePrefabs", 1)).GetComponent<ObstacleType>();
        Engine.Frame();
        car.lives = 3;
        // Power 5 against 3 lives pays only 3 coins and zeroes the lives.
        PowerManager.instance.currentBulletPower = 5;

        car.Shot();
        Assert.Equal(3, GameManager.instance.coins);
        Assert.Equal(0, car.lives);
        // Outside perfect mode steel ignores the shot, while the spent car is gone after the next
        // frame.
        steel.Shot();
        Assert.Equal(3, GameManager.instance.coins);
        Engine.Frame();
        Assert.True(car == null);

        PerfectMode.instance.perfect = true;
        // In perfect mode one shot on steel pays 50 coins, taking 3 to 53, and destroys it.
        steel.Shot();
        Assert.Equal(53, GameManager.instance.coins);
        Engine.Frame();
        Assert.True(steel == null);
    }

    [Fact]
    public void AnObstacleABulletMeetsOnItsFirstFrameLosesALifeAndPaysACoin()
    {
        Start();
        // A range of (2, 6) gives at least 2 lives, so the car survives one hit and its lives can
        // be compared.
        LevelManager.instance.currentObstacleLives = new Vector2(2, 6);
        ObstacleType car = Object.Instantiate(Prefab("obstacleCarPrefabs")).GetComponent<ObstacleType>();
        // The bullet is placed on the car's collider before any frame, so the hit must register on
        // the car's first frame.
        Object.Instantiate(PlayerController.instance.bulletPrefab).transform.position = car.collider.transform.position;
        Engine.Frame();

        Assert.Equal(1, GameManager.instance.coins);
        Assert.Equal(Field<int>(car, "startLives") - 1, car.lives);
    }

    [Fact]
    public void ASecondChanceComesFromHalfwayAndOnlyOnce()
    {
        Start(1, "currentLevel=2");
        // At level 2, 14 coins do not open the second chance but 15 do.
        CrashWith(14);
        Assert.False(SecondChanceOpen);

        CrashWith(15);
        Assert.True(SecondChanceOpen);
        // Once the second chance is used, the next crash ends the run and returns to the start
        // menu.
        Run("wait 1.1", "tap ShowSecondChanceVideo", "wait 3.1");
        Crash();
        Assert.False(SecondChanceOpen);
        Assert.Contains("Start: [PlayGame]", Run("wait 1.5"));
    }

    [Theory]
    [InlineData("StopSecondChance")]
    [InlineData("Skipped")]
    [InlineData("Failed")]
    [InlineData(null)]
    public void ASecondChanceEndsTheRunOnNoThanksTimeOutOrAnUnwatchedAd(string how)
    {
        Start(1, "currentLevel=2");
        CrashWith(15);
        // Waits 1.1 s for the buttons, then declines, sets a Skipped or Failed ad result before
        // watching, or with null lets the countdown run out.
        Run("wait 1.1");
        if (how == "StopSecondChance")
            Run("tap StopSecondChance");
        else if (how != null)
        {
            Advertisement.nextResult = Enum.Parse<ShowResult>(how);
            Run("tap ShowSecondChanceVideo");
        }

        Run("wait 3.5");
        Assert.False(SecondChanceOpen);
        Assert.Contains("Start: [PlayGame]", screen);
    }

    [Fact]
    public void ACardIsAvailableAtItsCostWhileSpecAndTheLastLevelsFollowThePowerLevels()
    {
        Start(1, "coins=25");
        // With 25 coins speed (20), power (25) and money (15) are open but specs stays locked.
        Assert.Contains("Cards: [OnSpeedButton] \"20\" [OnPowerButton] \"25\" [OnMoneyButton] \"15\" [OnSpecsButton, locked]", screen);

        Start(1, "coins=1000", "speedLevel=7");
        // At speedLevel 7 the speed card locks with cost 0 and specs opens.
        Assert.Contains("Cards: [OnSpeedButton, locked] \"0\" [OnPowerButton] \"25\" [OnMoneyButton] \"15\" [OnSpecsButton]", screen);
    }

    [Fact]
    public void OfflineEarningsPayWholeMinutesAtTheMoneyRate()
    {
        // 230 seconds hold 3 whole minutes, and at moneyLevel 2 that pays 3 × 2 = 6.
        Start(1, SavedTime(DateTime.Now.AddSeconds(-230)).Append("moneyLevel=2").ToArray());
        Assert.Contains("EarnedMoney: \"6\"", screen);

        // 50 seconds is under a minute, so no popup shows.
        Start(1, SavedTime(DateTime.Now.AddSeconds(-50)));
        Assert.DoesNotContain("EarnedMoney", screen);
    }

    [Fact]
    public void PlayedDaysAreKeptAndUnlockTheirSkins()
    {
        // Yesterday's date with 2 played days unlocks skin 5 but not skin 9.
        Start(1, SavedTime(DateTime.Now.AddDays(-1), "lastPlayday").Append("days=2").ToArray());
        SkinID[] skins = Object.FindObjectsOfType<SkinID>();
        Assert.True(skins.First(s => s.ID == 5).unlocked);
        Assert.False(skins.First(s => s.ID == 9).unlocked);

        Start();
        // The next game reads the played days as 3.
        Assert.Equal(3, SkinManager.instance.playedDaysCount);
    }

    [Fact]
    public void TheBackKeyClosesOneLayerAPressInItsOrder()
    {
        Start(1, "playedGamesCount=9");
        // Back closes the top layer each press: settings, then shop, then the no-ads panel.
        Run("tap OnNoAdsButton", "tap OnShopButton", "tap OnSettingsButton", "back");
        Assert.DoesNotContain("Settings:", screen);
        Assert.Contains("Shop:", screen);
        Run("back");
        Assert.DoesNotContain("Shop:", screen);
        Assert.Contains("NoAds:", screen);
        Assert.DoesNotContain("NoAds:", Run("back"));

        // In the skin menu, back first closes the skin popup and then the menu itself.
        Run("tap OnSkinButton", "wait 4", "touch Skin3", "back");
        Assert.DoesNotContain("SkinPopup", screen);
        Assert.Contains("Skins:", screen);
        Assert.Contains("Start:", Run("back", "wait 1"));

        Run("tap PlayGame");
        // Nine saved games make this crash raise the new-skin popup, which back also closes.
        Crash();
        Assert.Contains("NewSkinPopup:", Run("wait 2.5"));
        Assert.DoesNotContain("NewSkinPopup:", Run("back"));
    }

    [Fact]
    public void TheSoundSettingIsKept()
    {
        Start();
        // Sound turned off is read back as volume 0 by the next game, and turned on again as
        // volume 1.
        Run("tap OnSettingsButton", "tap OnSoundButton");
        Start();
        Assert.Equal(0, AudioListener.volume);
        Run("tap OnSettingsButton", "tap OnSoundButton");
        Start();
        Assert.Equal(1, AudioListener.volume);
    }
}
