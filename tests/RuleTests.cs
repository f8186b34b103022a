/*
 * Checks the limits behind the jobs: a skin that costs too much, a run worse than the highscore,
 * save files holding the wrong record type, a banner that fails to load and purchases that fail.
 * Each test seeds files or flags before or between commands, then asserts on the UI, saved records
 * or console output.
 */
using UnityEngine;
using Xunit;

// The rules and error paths that the jobs rest on.
public class RuleTests : GameTest
{
    [Fact]
    public void ASkinThatCostsMoreThanThePearlsBuysNothing()
    {
        // 149 pearls fall short of the grey skin, so the count, the selected standard skin and
        // greyOwned all stay unchanged.
        Save("pearls", new PearlData { currentPearls = 149 });
        Start("wait 3", "click shopButton", "click greySubButton");
        Assert.Equal("149", Text("currentPearls"));
        Assert.Equal("Selected", Label("standardSubButton"));
        Assert.False(Saved<SubmarineData>("skins").greyOwned);
    }

    [Fact]
    public void AWorseRunKeepsTheHighscoreAndCountsTheFailure()
    {
        // A saved highscore of 1000 outlasts the run, while the failure count goes from 4 to 5.
        Save("highscore", new PlayerData { highscore = 1000 });
        Save("failurerate", new Failure { failureRate = 4 });
        StartToMenu();
        RunUntilGameOver();
        Assert.Equal(1000, Saved<PlayerData>("highscore").highscore);
        Assert.Equal("Highscore: 1000", Text("HighscoreText"));
        Assert.Equal(5, Saved<Failure>("failurerate").failureRate);
    }

    [Fact]
    public void ShopRefusesAPearlsFileOfAnotherRecord()
    {
        StartToMenu();
        // The file is written after the menu has loaded, so only the shop reads the wrong record,
        // and its pearl text stays empty.
        Save("pearls", new BananPung { bananflugor = true });
        Run("click shopButton");
        Assert.Contains("SerializationException: Unexpected type in save file: BananPung", Printed);
        Assert.Equal("", Text("currentPearls"));
    }

    [Theory]
    [InlineData("highscore")]
    [InlineData("sound")]
    public void ARunRefusesASaveFileOfAnotherRecord(string file)
    {
        StartToMenu();
        Save(file, new BananPung { bananflugor = true });
        Run("click playButton");
        Assert.Contains("SerializationException: Unexpected type in save file: BananPung", Printed);
    }

    [Fact]
    public void ABannerThatFailsToLoadIsDestroyedBeforeTheNextRequest()
    {
        // Each failed banner is destroyed before the next request, so destroyed lines number one
        // fewer than requests.
        GoogleMobileAds.Api.BannerView.offline = true;
        Start("wait 3", "click acceptButton", "wait 0.5");
        int requested = Printed.Split("at the Bottom").Length - 1;
        Assert.True(requested > 1);
        Assert.Equal(requested - 1, Printed.Split("Banner ad destroyed").Length - 1);
    }

    [Theory]
    [InlineData(false, null)]
    [InlineData(true, "not a receipt")]
    public void AFailedPurchaseSaysSoAndGivesTheButtonBack(bool pays, string receipt)
    {
        // the menu of a second visit
        Start("wait 3", "click shopButton", "click backButton");
        // Whether unpaid or paid with a bad receipt, the purchase fails and no bananpung file is
        // written.
        if (pays) UnityEngine.Purchasing.StandInStore.PayNextPurchase(receipt);
        Run("click removeAdsButton");
        Assert.Equal("Something went wrong with your purchase.\nPlease try again later!", Text("purchaseText"));
        Assert.False(Exists("bananpung"));
        Run("click okButton", "click removeAdsButton");
        // Two BUY PRESSED lines show that the button worked again after okButton, and the purchase
        // text returns for the second failure.
        Assert.Equal(2, Printed.Split("BUY PRESSED").Length - 1);
        Assert.NotNull(GameObject.Find("purchaseText"));
    }
}
