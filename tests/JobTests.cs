/*
 * Drives each job of the game through the host's commands: splash timing, menu state, a run, game
 * over, the shop, consent, ads, purchases, the leaderboard and the back key. Each test starts from
 * the base class's cleared state and its own save folder. It seeds save files where needed, then
 * checks scene names, UI texts, sprite names, saved records and printed console lines. Most tests
 * begin with wait 3 because the menu only loads once the splash's two seconds have passed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// One test a job of the game (see the jobs list), in its order.
public class JobTests : GameTest
{
    [Fact]
    public void SplashLoadsTheMenuAfterTwoSeconds()
    {
        // The splash is still shown at 1.9 seconds; the extra 0.2 brings the total to 2.1, past
        // the two-second switch.
        Start("wait 1.9");
        Assert.Equal("Splash_Scene", Engine.scene);
        Run("wait 0.2");
        Assert.Equal("Menu_Scene", Engine.scene);
    }

    [Fact]
    public void MenuShowsTheSavedState()
    {
        // Records are written before Start so that the menu loads them instead of defaults.
        Save("highscore", new PlayerData { highscore = 7 });
        Save("pearls", new PearlData { currentPearls = 20 });
        Save("skins", new SubmarineData { currentSubmarine = "green", greenOwned = true, standardOwned = true });
        StartToMenu();
        Assert.Equal("Highscore: 7", Text("HighscoreText"));
        Assert.Equal("20", Text("PearlText"));
        Assert.Equal("subGreen", Sprite("shopButton"));
    }

    [Fact]
    public void FirstStartCreatesTheSoundAndSkinsFiles()
    {
        StartToMenu();
        // With no saves, the highscore label has nothing after its colon and the pearl count reads
        // zero.
        Assert.Equal("Highscore: ", Text("HighscoreText"));
        Assert.Equal("0", Text("PearlText"));
        Assert.Equal("subStandard", Sprite("shopButton"));
        Assert.True(Saved<SoundData>("sound").soundOn);
        SubmarineData skins = Saved<SubmarineData>("skins");
        Assert.True(skins.standardOwned);
        Assert.Equal("standard", skins.currentSubmarine);
    }

    /// <summary>
    /// A button click and a mouse event on menuPlay both start a run; the shop button opens the
    /// shop scene.
    /// </summary>
    [Theory]
    [InlineData("click playButton", "Play_Scene")]
    [InlineData("mouse menuPlay", "Play_Scene")]
    [InlineData("click shopButton", "Shop_Scene")]
    public void MenuNavigation(string command, string scene)
    {
        Start("wait 3", command);
        Assert.Equal(scene, Engine.scene);
    }

    [Fact]
    public void SoundButtonMutesTheRun()
    {
        Start("wait 3", "click soundButton");
        Assert.Equal("muteSound", Sprite("soundButton"));
        Assert.False(Saved<SoundData>("sound").soundOn);
        // The mute carries into the run: after a tap, audio stays paused and no movement sound is
        // printed.
        Run("click playButton", "tap");
        Assert.True(AudioListener.pause);
        Assert.DoesNotContain("Sound: movementSound", Printed);
    }

    [Fact]
    public void ARun()
    {
        Start("wait 3", "click playButton");
        MineController spawner = GameObject.Find("MineController").GetComponent<MineController>();
        // Adds a copy of the spawner's first pickup at its prefab position, which pearlText later
        // counts as one pearl.
        Object.Instantiate(spawner.Pickup1, spawner.Pickup1.transform.position, Quaternion.identity);
        Transform player = GameObject.Find("Player").transform;
        // Each tap moves the player up 1.5 units; from the top lane at 3.17, the fourth tap wraps
        // to -1.33, checked to two decimals.
        foreach (float lane in new[] { 0.17f, 1.67f, 3.17f, -1.33f })
        {
            Run("tap");
            Assert.Equal(lane, player.position.y, 2);
        }
        Assert.Contains("Sound: movementSound", Printed);
        HashSet<string> propeller = new HashSet<string>();
        // Twenty frames of 0.02 seconds cover 0.4 seconds of animation. The set is sorted before
        // comparing because a HashSet keeps no order, and all three propeller frames must appear.
        for (int frame = 0; frame < 20; frame++)
        {
            Run("wait 0.02");
            propeller.Add(player.GetComponent<SpriteRenderer>().sprite.name);
        }
        Assert.Equal(new[] { "subStandardFirst", "subStandardLast", "subStandardMiddle" }, propeller.OrderBy(s => s));

        Run("wait 1");
        Assert.Equal("1", Text("pearlText"));

        // the first spawn is one mine and a counter, moving left; the player leaves the mine's lane
        Run("wait 0.2");
        // Single fails unless exactly one mine and one counter exist at this point, and both must
        // already be left of x = 4.
        GameObject mine = Engine.objects.Single(o => o.CompareTag("Mine"));
        GameObject counter = Engine.objects.Single(o => o.CompareTag("Point"));
        Assert.True(mine.transform.position.x < 4 && counter.transform.position.x < 4);
        // Leaving the mine's lane keeps the run alive, so the counter can pass and score.
        if (mine.transform.position.y == player.position.y) Run("tap");

        // After 2.1 more seconds, the counter has scored and both objects are destroyed; destroyed
        // Unity objects compare equal to null.
        Run("wait 2.1");
        Assert.Equal("1", Text("ScoreText"));
        Assert.True(mine == null && counter == null);
    }

    [Fact]
    public void GameOverSavesTheRunAndLoadsTheMenu()
    {
        StartToMenu();
        RunUntilGameOver();
        Assert.Contains("Vibrate", Printed);
        // The first run's score becomes the saved highscore, shown as the latest score, and the
        // failure count starts at 1.
        int highscore = Saved<PlayerData>("highscore").highscore;
        Assert.Equal(highscore.ToString(), Text("LatestScoreText"));
        Assert.Equal(1, Saved<Failure>("failurerate").failureRate);
        Assert.True(Exists("pearls"));
        Run("click leaderBoardButton");
        Assert.Contains("Leaderboard YOUR_LEADERBOARD_ID: " + highscore, Printed);
    }

    [Fact]
    public void ShopBuysAndSelectsSkins()
    {
        // 400 pearls are enough for the blue skin, which costs 150 (400 down to 250).
        Save("pearls", new PearlData { currentPearls = 400 });
        Start("wait 3", "click shopButton");
        Assert.Equal("400", Text("currentPearls"));
        Assert.Equal("Selected", Label("standardSubButton"));

        Run("click blueSubButton");
        Assert.Equal("250", Text("currentPearls"));
        Assert.Equal("Selected", Label("blueSubButton"));
        Assert.Equal("", Label("standardSubButton"));

        // Selecting a skin that is already owned costs nothing, so switching back and forth leaves
        // 250.
        Run("click standardSubButton");
        Assert.Equal("Selected", Label("standardSubButton"));
        Assert.Equal("", Label("blueSubButton"));
        Run("click blueSubButton");
        Assert.Equal("250", Text("currentPearls"));
        Assert.Equal("Selected", Label("blueSubButton"));

        // The chosen skin carries over to the menu's shop button and to the player's first
        // propeller frame in a run.
        Run("click backButton");
        Assert.Equal("subBlue", Sprite("shopButton"));
        Run("click playButton");
        Assert.Equal("subBlueFirst", GameObject.Find("Player").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void ConsentIsAskedOnceAndSaved()
    {
        StartToMenu();
        // Declining saves personalizedAds as false, writes consentfile and passes npa 1 to the ad
        // request.
        Run("click declineButton", "wait 0.1");
        Assert.Null(GameObject.Find("acceptButton"));
        Assert.False(Saved<UserSettings>("usersettings").personalizedAds);
        Assert.True(Exists("consentfile"));
        Assert.Contains("npa 1, AppLovin consent False", Printed);
    }

    [Fact]
    public void SettingsShowAndChangeTheConsent()
    {
        // Accepting first makes the toggle start on; toggling it off saves personalizedAds as
        // false at once.
        Start("wait 3", "click acceptButton", "click settingsButton");
        Assert.True(GameObject.Find("consentToggle").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Run("toggle consentToggle");
        Assert.False(Saved<UserSettings>("usersettings").personalizedAds);
        // closeButton removes the settings panel, so the toggle can no longer be found.
        Run("click privacyButton", "click tcButton", "click closeButton");
        Assert.Contains("Open URL: http://studio.example/privacy-policy.html", Printed);
        Assert.Contains("Open URL: http://studio.example/terms-and-conditions.html", Printed);
        Assert.Null(GameObject.Find("consentToggle"));
    }

    [Fact]
    public void BannerIsRequestedOnceWithTheConsent()
    {
        Start("wait 3", "click acceptButton", "wait 1", "click playButton", "wait 0.5");
        // Exactly one banner request carries the accepted consent, even though the play scene
        // loads after it.
        Assert.Single(Printed.Split('\n'), line => line.EndsWith("at the Bottom: npa 0, AppLovin consent True"));
    }

    [Fact]
    public void InterstitialShowsFromTheSeventhRun()
    {
        Start("wait 3", "click acceptButton");
        // Six finished runs show no interstitial; the seventh requests and shows one with npa 0
        // and resets AdCounter to 0.
        for (int run = 1; run <= 6; run++) RunUntilGameOver();
        Assert.DoesNotContain("Interstitial", Printed);
        RunUntilGameOver();
        Assert.Contains("Interstitial ad ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX: npa 0", Printed);
        Assert.Contains("Interstitial ad shown", Printed);
        Assert.Equal(0, PlayerPrefs.GetInt("AdCounter"));
    }

    [Fact]
    public void RemoveAdsPurchaseEndsTheBanner()
    {
        Start("wait 3", "click acceptButton");
        // restoreAdsButton is absent on Android, the platform the base class sets.
        Assert.Null(GameObject.Find("restoreAdsButton"));
        // With the next purchase paid, removeAdsButton succeeds, saves bananflugor as true and
        // destroys the banner; buying again reports the product as already purchased.
        StandInStore.PayNextPurchase();
        Run("click removeAdsButton", "wait 0.1");
        Assert.Equal("Thank you for your purchase!", Text("purchaseText"));
        Assert.True(Saved<BananPung>("bananpung").bananflugor);
        Assert.Contains("Banner ad destroyed", Printed);
        Run("click okButton");
        Assert.Null(GameObject.Find("purchaseText"));
        Run("click removeAdsButton");
        Assert.Equal("You already purchased this product!", Text("purchaseText"));
    }

    [Fact]
    public void RestorePurchasesOnIPhone()
    {
        // Set before Start so that the menu is built with the iPhone restore button.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Start("wait 3", "click restoreAdsButton");
        Assert.Contains("RestorePurchases continuing: True", Printed);
    }

    [Fact]
    public void LeaderboardGetsTheSavedHighscore()
    {
        // The leaderboard authenticates first, then posts the highscore read from the saved file.
        Save("highscore", new PlayerData { highscore = 9 });
        Start("wait 3", "click leaderBoardButton");
        Assert.Contains("-------Authenticate------> SUCCESS", Printed);
        Assert.Contains("Leaderboard YOUR_LEADERBOARD_ID: 9", Printed);
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, true)]
    [InlineData(RuntimePlatform.IPhonePlayer, false)]
    public void BackKeyQuitsOnAndroid(RuntimePlatform platform, bool quits)
    {
        // Back sets Engine.quit only on Android.
        Application.platform = platform;
        Start("wait 3", "back");
        Assert.Equal(quits, Engine.quit);
    }
}
