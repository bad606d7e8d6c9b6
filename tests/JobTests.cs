/*
 * Plays each of the game's jobs end to end through the base class's Start and Run commands, then
 * checks the screen text, the log and the live singletons such as PlayerController.instance,
 * LevelManager.instance and PowerManager.instance. Each test seeds Random and writes its saved
 * prefs before Start, so spawns and menus repeat from run to run. Calling Start again inside a
 * test builds a new game over the same prefs file, which is how saved state is checked. Three
 * helpers read the craft's signed roll, the cars still alive and a colour scheme by object name.
 */
using System;
using System.Linq;
using Assets.Scripts.GameAssets;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>One test a job, played through the start's commands.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Mathf.DeltaAngle maps the z rotation into the range -180 to 180 before rounding, so a roll
    /// of 340 degrees reads as -20.
    /// </summary>
    static int CraftAngle => (int)Math.Round(Mathf.DeltaAngle(0, PlayerController.instance.transform.eulerAngles.z));
    /// <summary>
    /// Cars shot down to zero lives are left out, so loops over this list stop shooting a car once
    /// it is spent.
    /// </summary>
    static ObstacleType[] Cars => Object.FindObjectsOfType<ObstacleType>().Where(o => o.car && o.lives > 0).ToArray();
    /// <summary>
    /// Looks a scheme up by object name, so Scheme(3) is the object named ColorScheme3; First
    /// throws if there is none.
    /// </summary>
    static ColorScheme Scheme(int i) => Object.FindObjectsOfType<ColorScheme>().First(c => c.name == "ColorScheme" + i);

    [Fact]
    public void StartOpensTheMenuWithWhatWasSaved()
    {
        // Sound is off, 22 coins are held and skin 3 is both selected and unlocked before the menu
        // is built.
        Start(1, "sound=0", "coins=22", "selected=3", "skinUnlocked3=1");

        Assert.Contains("Start: [PlayGame]", screen);
        Assert.Contains("sound off", screen);
        // With 22 coins the speed card at 20 is open and the power card at 25 is locked, so
        // availability is judged against the coins held.
        Assert.Contains("Cards: [OnSpeedButton] \"20\" [OnPowerButton, locked] \"25\"", screen);
        // Selected skin 3 picks bulletPrefabs[2], as skin 2 picks index 1 in the skin-menu test.
        Assert.Same(PlayerController.instance.bulletPrefabs[2], PlayerController.instance.bulletPrefab);
        Assert.Contains("Banner: shown at the Top", Log());
    }

    [Fact]
    public void PlayingSpawnsFiresVolleysByGunCountAndScrollsTheRoad()
    {
        // Saved specLevel 2 is expected to give three guns, so the volley fired on PlayGame holds
        // three bullets.
        Start(1, "specLevel=2");
        float lastRoad = RoadController.instance.lastRoad.transform.position.z;

        Run("tap PlayGame");
        Assert.Contains("Gameplay: [StartPerfect]", screen);
        Assert.Equal(3, Object.FindObjectsOfType<Bullet>().Length);

        Run("wait 1");
        Assert.Matches("ahead: (Car|Drone)", screen);
        // After one second the last road piece must have moved about 10 units back, between 9 and
        // 11 below its starting z.
        Assert.InRange(RoadController.instance.lastRoad.transform.position.z, lastRoad - 11, lastRoad - 9);
    }

    [Fact]
    public void SwipesSteerAndTheCraftFlipsAtTheEdgeAndOnTriggers()
    {
        Start(3);
        Run("tap PlayGame", "swipe 60");
        // A swipe of 60 turns the craft by a third of the distance: 60 / 3 = 20 degrees, and after
        // a further 180 the total 240 / 3 gives 80.
        Assert.Equal(20, CraftAngle);

        Run("swipe 180");
        Assert.Equal(80, CraftAngle);
        // At 80 degrees the craft is expected to flip; the test allows 20 seconds for SkinManager
        // to count it and for the log to name it.
        WaitUntil(() => SkinManager.instance.flipCount == 1, 20);
        Assert.Contains("flip", Log());

        // After a second's pause, two large swipes add exactly one more flip, bringing the count
        // to 2.
        Run("wait 1", "swipe 600", "swipe 600");
        Assert.Equal(2, SkinManager.instance.flipCount);
    }

    [Fact]
    public void ShotsTakeLivesPayCoinsAndDestroyObstacles()
    {
        Start();
        Run("tap PlayGame");

        WaitUntil(() => GameManager.instance.coins > 2, 20);
        // Each hit pays one coin, so coins equal the hit count; waiting for more than 2 coins
        // makes sure several shots have landed.
        Assert.Equal(SkinManager.instance.hitsCount, GameManager.instance.coins);
        // A destroyed obstacle shows enemies_explosion on screen within the next tenth of a
        // second.
        Assert.Contains("enemies_explosion", Run("wait 0.1"));
    }

    [Fact]
    public void ALevelRunsToTheFinishAndOnToTheNext()
    {
        Start(2);
        Run("tap PlayGame");

        // The level gets up to 60 seconds to complete; the drive speed is read at that moment.
        WaitUntil(() => LevelManager.instance.onLevelComplete, 60);
        float speed = LevelManager.instance.currentDriveSpeed;
        // The finish piece must hang under the last road segment.
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Finish(Clone)" && t.parent == RoadController.instance.lastRoad.transform);
        WaitUntil(() => Shown("LevelComplete"), 20);
        // The speed is unchanged by the time LevelComplete shows, so the craft keeps driving at
        // the finish.
        Assert.Equal(speed, LevelManager.instance.currentDriveSpeed);
        Assert.Contains("progress 100%", Run("wait 0.1"));

        // PlayNextLevel goes straight into gameplay on level 2 with startLevel set again.
        Run("tap PlayNextLevel", "wait 1");
        Assert.Contains("Gameplay:", screen);
        Assert.Contains("level 2", screen);
        Assert.True(LevelManager.instance.startLevel);
    }

    [Fact]
    public void ACrashEndsTheRunOrPastHalfwayGivesASecondChance()
    {
        Start();
        Run("tap PlayGame");
        // No coins were collected, so the crash leads back to the start menu after 1.5 s and the
        // road is rebuilt with its last piece at z 100.
        Crash();
        Run("wait 1.5");
        Assert.Contains("Start: [PlayGame]", screen);
        Assert.Equal(100, RoadController.instance.lastRoad.transform.position.z);

        Run("tap PlayGame");
        // Eight coins carry the run past halfway, so this crash opens the second chance with a
        // countdown at 3; the no-thanks button appears about a second later.
        GameManager.instance.GetCoin(8);
        Run("wait 0.1");
        Crash();
        Assert.Contains("SecondChance: [ShowSecondChanceVideo] \"3\"", Run("wait 0.1"));
        Assert.Contains("[StopSecondChance]", Run("wait 1"));

        // Watching the video and waiting past 3 seconds closes the panel and resumes gameplay at a
        // non-zero drive speed.
        Run("tap ShowSecondChanceVideo", "wait 3.2");
        Assert.DoesNotContain("SecondChance", screen);
        Assert.Contains("Gameplay:", screen);
        Assert.True(LevelManager.instance.startLevel);
        Assert.NotEqual(0, LevelManager.instance.currentDriveSpeed);
    }

    [Fact]
    public void FourDestroyedCarsArmThePerfectBoostForThreeSeconds()
    {
        Start(1, "currentLevel=7");
        Run("tap PlayGame");
        // Shoots every living car until the boost arms; Shot is called directly, and perfect is
        // checked after each shot so no car is hit once it is armed. WaitUntil covers the gaps
        // when no car is on the road.
        while (!PerfectMode.instance.perfect)
        {
            WaitUntil(() => Cars.Length > 0 || PerfectMode.instance.perfect, 30);
            foreach (ObstacleType car in Cars)
                while (car.lives > 0 && !PerfectMode.instance.perfect)
                    car.Shot();
        }
        Assert.Contains("perfect_engine", Run("wait 0.1"));
        // The buildings' shared material takes scheme 3's colour while the boost is armed and
        // scheme 0's once it ends.
        Material buildings = Object.FindObjectsOfType<MeshRenderer>().First(r => r.name == "Buildings").sharedMaterial;
        Assert.Equal(Scheme(3).buildingsColor, buildings.color);

        float interval = PowerManager.instance.currentShotIntens, speed = LevelManager.instance.currentDriveSpeed;
        // StartPerfect halves the shot interval, triples the drive speed and switches to bullet
        // prefab 1.
        Run("tap StartPerfect");
        Assert.Equal(interval / 2, PowerManager.instance.currentShotIntens);
        Assert.Equal(speed * 3, LevelManager.instance.currentDriveSpeed, 0.1f);
        Assert.Same(PlayerController.instance.bulletPrefabs[1], PlayerController.instance.bulletPrefab);

        // After 3.1 seconds the boost is over and interval, speed (within 0.5) and building colour
        // are back.
        Run("wait 3.1");
        Assert.False(PerfectMode.instance.perfect);
        Assert.Equal(interval, PowerManager.instance.currentShotIntens);
        Assert.Equal(speed, LevelManager.instance.currentDriveSpeed, 0.5f);
        Assert.Equal(Scheme(0).buildingsColor, buildings.color);

        // Declines the second chance, buys a speed card and starts again; the interval read after
        // the upgrade must survive the next crash unchanged.
        Crash();
        Run("wait 1.1", "tap StopSecondChance", "wait 1.5", "tap OnSpeedButton", "tap PlayGame");
        interval = PowerManager.instance.currentShotIntens;
        Crash();
        Assert.Equal(interval, PowerManager.instance.currentShotIntens);
    }

    [Fact]
    public void CardsTakeTheirCostAndRaiseTheirLevel()
    {
        // Speed costs 20 then 40: 70 - 20 = 50, then 50 - 40 = 10, too little for the 25 power
        // card, so speedLevel is 2, powerLevel 0 and the interval 0.25 s.
        Start(1, "coins=70");
        Run("tap OnSpeedButton");
        Assert.Equal(50, GameManager.instance.coins);
        Assert.Contains("[OnSpeedButton] \"40\"", screen);
        Run("tap OnSpeedButton", "tap OnPowerButton");
        Assert.Equal(10, GameManager.instance.coins);
        Assert.Equal(2, PowerManager.instance.speedLevel);
        Assert.Equal(0, PowerManager.instance.powerLevel);
        Assert.Equal(0.25f, PowerManager.instance.currentShotIntens, 0.001f);

        // The specs card takes no coins here: coins stay 10, guns become 2, weaponsCount 1, and
        // the card locks again.
        Run("tap OnSpecsButton");
        Assert.Equal(10, GameManager.instance.coins);
        Assert.Equal(2, PowerManager.instance.currentGunCount);
        Assert.Equal(1, SkinManager.instance.weaponsCount);
        Assert.Contains("[OnSpecsButton, locked]", screen);

        Run("tap PlayGame");
        // Coins rising above 10 show the upgraded craft still earns in play.
        WaitUntil(() => GameManager.instance.coins > 10, 20);
    }

    [Fact]
    public void OfflineEarningsAreClaimedOrTripledByAVideo()
    {
        // Last play ten minutes and five seconds ago, split into the six per-field keys; at one
        // coin per whole minute this pays 10.
        DateTime last = DateTime.Now.AddMinutes(-10).AddSeconds(-5);
        string[] saved = { "lastPlayYear=" + last.Year, "lastPlayMonth=" + last.Month, "lastPlayDay=" + last.Day,
            "lastPlayHour=" + last.Hour, "lastPlayMinute=" + last.Minute, "lastPlaySecond=" + last.Second };
        Start(1, saved);
        Assert.Contains("EarnedMoney: \"10\" [ShowVideoOfflineEarning] [ClaimEarnedMoneyPopup]", screen);
        Run("tap ClaimEarnedMoneyPopup");
        Assert.Equal(10, GameManager.instance.coins);
        Assert.DoesNotContain("EarnedMoney", screen);

        // A new game over the same prefs tries the video path: the ad triples 10 to 30 and only
        // the claim button is left.
        Start(1, saved);
        Run("tap ShowVideoOfflineEarning", "wait 1");
        Assert.Contains("EarnedMoney: \"30\" [ClaimEarnedMoneyPopup]", screen);
        Run("tap ClaimEarnedMoneyPopup");
        Assert.Equal(30, GameManager.instance.coins);
    }

    [Fact]
    public void SkinsAreSelectedOrUnlockedByVideosInTheSkinMenu()
    {
        Start();
        // The skin menu's 4 second transition clears the road, so lastRoad is null.
        Run("tap OnSkinButton", "wait 4");
        Assert.Contains("Skin menu: Skin1 (selected), Skin2 (locked, 3 videos)", screen);
        Assert.Null(RoadController.instance.lastRoad);

        // Skin2 asks for 3 videos; three ShowRewardVideo taps unlock and select it and close the
        // popup.
        Run("touch Skin2");
        Assert.Contains("SkinPopup: \"Play 10 games\" \"0/10\" \"3\"", screen);
        Run("tap ShowRewardVideo", "tap ShowRewardVideo", "tap ShowRewardVideo");
        Assert.DoesNotContain("SkinPopup", screen);
        Assert.Contains("Skin2 (selected)", screen);
        Assert.Same(PlayerController.instance.bulletPrefabs[1], PlayerController.instance.bulletPrefab);

        // A bare touch leaves the skin menu and rebuilds the road.
        Run("touch", "wait 1");
        Assert.Contains("Start: [PlayGame]", screen);
        Assert.NotNull(RoadController.instance.lastRoad);

        // A new game still uses skin 2's bullets, so the selection is saved.
        Start();
        Assert.Same(PlayerController.instance.bulletPrefabs[1], PlayerController.instance.bulletPrefab);
    }

    [Fact]
    public void AMetChallengeUnlocksItsSkinWithAStickerAndANewSkinPopup()
    {
        // Nine saved games plus this one meet skin 2's challenge of 10 as play starts, so the
        // sticker shows and the skin unlocks at once.
        Start(1, "playedGamesCount=9");
        Run("tap PlayGame");
        Assert.Contains("NewSkinSticker:", screen);
        Assert.True(Object.FindObjectsOfType<SkinID>().First(s => s.ID == 2).unlocked);

        Crash();
        // The new-skin popup comes 2.5 s after the crash and takes the sticker's place.
        Assert.Contains("NewSkinPopup: \"Play 10 games\" [CloseNewSkinPopup]", Run("wait 2.5"));
        Assert.DoesNotContain("NewSkinSticker", screen);
        Run("tap CloseNewSkinPopup");
        Assert.DoesNotContain("NewSkinPopup", screen);
    }

    [Fact]
    public void SettingsSwitchSoundAndVibrationAndOpenTheLinks()
    {
        Start();
        Run("tap OnSettingsButton", "tap OnSoundButton");
        Assert.Contains("sound off", screen);
        Log();
        // Two taps turn vibration off and back on; only turning it on logs a light haptic, so the
        // count is one.
        Run("tap OnVibrationButton", "tap OnVibrationButton");
        Assert.Equal(1, Count(Log(), "Haptic: Light"));
        Assert.True(MenuManager.instance.vibration);

        // The privacy page opens once while the first social link's address is logged twice.
        Run("tap OnPrivacyPolicy", "tap OnFacebookButton", "wait 1.1");
        string opened = Log();
        Assert.Contains("privacy_policy", opened);
        Assert.Equal(2, Count(opened, "https://facebook.com"));
        // The second social link is logged once even with a pause and resume before the wait.
        Run("tap OnTwetterButton", "pause", "resume", "wait 1.1");
        Assert.Equal(1, Count(Log(), "https://twitter.com"));
        Run("tap OnSettingsButton");
        Assert.DoesNotContain("Settings:", screen);
    }

    [Fact]
    public void TheShopCountsItsOffersFromTheLevel()
    {
        Start(1, "currentLevel=2");
        // At level 2 the three offers read 30, 90 and 300; a second tap closes the shop.
        Assert.Contains("Shop: \"30\" \"90\" \"300\"", Run("tap OnShopButton"));
        Assert.DoesNotContain("Shop:", Run("tap OnShopButton"));
    }

    [Fact]
    public void NoAdsIsBoughtOnlyWhenTheStorePaysAndIsKept()
    {
        Start();
        // Without a paid purchase the store logs the failure and the no-ads panel stays open.
        Run("tap OnNoAdsButton", "tap StartLoader");
        Assert.Contains("Store: no_ads not paid", Log());
        Assert.Contains("NoAds: [StartLoader]", screen);

        // PayNextPurchase lets the next purchase succeed: the banner is destroyed, the activity
        // indicator goes off and the panel and button go away.
        IAPButton.PayNextPurchase();
        Run("tap StartLoader");
        string log = Log();
        Assert.Contains("Banner: destroyed", log);
        Assert.Contains("Activity indicator: off", log);
        Assert.DoesNotContain("NoAds", screen);
        Assert.DoesNotContain("OnNoAdsButton", screen);

        // A new game shows no banner and no no-ads button, so the purchase is kept.
        Start();
        Assert.DoesNotContain("Banner", Log());
        Assert.DoesNotContain("OnNoAdsButton", screen);
    }

    [Fact]
    public void RateUsOpensTheDialogAndYesTheStorePage()
    {
        Start();
        // The rate-us dialog offers Yes and No; Yes opens the store page and closes the dialog.
        Assert.Contains("Dialog: Do you like the game? Rate us! [Yes] [No]", Run("tap OnRateUsButton"));
        Run("tap Yes");
        Assert.Contains("Open URL: https://play.google.com/store/apps/details", Log());
        Assert.DoesNotContain("Dialog", screen);
    }

    [Fact]
    public void TheFpsCounterShowsTheFrameTime()
    {
        Start();
        // The counter reads 16.7 ms, one sixtieth of a second, the same frame step WaitUntil
        // counts by.
        Assert.Contains("\"16.7 ms (60 fps)\"", Run("wait 2"));
    }

    [Fact]
    public void ALevelTakesItsPaletteWhenItStarts()
    {
        // Level 2 is expected to take ColorScheme1 for the camera background and the level bar
        // fill.
        Start(1, "currentLevel=2");
        Run("tap PlayGame");
        Assert.Equal(Scheme(1).cameraBackgroundColor, Camera.main.backgroundColor);
        Assert.Equal(Scheme(1).levelBarFillColor, Object.FindObjectsOfType<UnityEngine.UI.Image>().First(i => i.name == "LevelBarFill").color);
    }

    [Fact]
    public void AnalyticsHearOfALevelsStartAndLoss()
    {
        // Analytics log a start for Level_1 on PlayGame and a fail on the crash.
        Start();
        Run("tap PlayGame");
        Assert.Contains("GameAnalytics: Start Level_1", Log());
        Crash();
        Assert.Contains("GameAnalytics: Fail Level_1", Log());
    }
}
