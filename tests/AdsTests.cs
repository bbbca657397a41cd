/*
 * Checks the ad calls the game makes by reading what Play.Shown captures from the console while
 * games start, panels open and close, and the menu restarts the game. Each NewGame call gets its
 * own prefs file.
 */
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The ads, through the ad SDK's stand-in, which writes what it would show.</summary>
public class AdsTests
{
    [Fact]
    public void StartUpInitializesTheAdsWithTheProductionAppId()
    {
        Assert.Contains("ads initialized: YOUR_ADMOB_APP_ID\n", Shown(() => NewGame()));
    }

    [Fact]
    public void DialogsAndTheTradePanelShowABannerAtTheTopWhileOpen()
    {
        GameManager game = null;
        // Building the game opens the news dialog, and the banner must appear with it; OK closes
        // the dialog and hides the banner.
        Assert.Contains("banner shown: YOUR_ADMOB_BANNER_AD_UNIT_ID at Top", Shown(() => game = NewGame()));
        Assert.Contains("banner hidden", Shown(() => Click(game.dialog, "OK")));
        var row = game.marketContent.transform.GetChild(0).gameObject;
        // Clicking a market row opens the trade panel, and the banner must show again until
        // Cancel.
        Assert.Contains("banner shown", Shown(() => Click(row)));
        Assert.Contains("banner hidden", Shown(() => Click(game.tradePanel, "Cancel")));

        // Day 34 makes the next day the last one, which ends the game with the summary dialog
        // after any news.
        game.player.currentDay = 34;
        Assert.Contains("banner shown", Shown(NextDay));
        while (game.dialog.activeSelf) Click(game.dialog, "OK");
        Assert.Contains("banner hidden", Shown(() => Click(game.summaryDialog, "No")));
    }

    [Fact]
    public void AnInterstitialShowsEveryThirdGameButNotOnTheFirstAfterLaunch()
    {
        // Opens the menu, presses Restart and returns what the console showed meanwhile.
        static string Restart() => Shown(() =>
        {
            Click(GameObject.Find("Menu Button"));
            Click(GameObject.Find("Restart"));
        });

        Assert.DoesNotContain("interstitial shown", Shown(() => NewGame()));
        Assert.DoesNotContain("interstitial shown", Restart());
        Assert.Contains("interstitial shown", Restart());
        Assert.DoesNotContain("interstitial shown", Restart());
        Assert.DoesNotContain("interstitial shown", Restart());
        Assert.Contains("interstitial shown", Restart());

        // Game 9 is the first after a new launch.
        Restart();
        Restart();
        // Build is called without NewGame, so the prefs file stays in place; game 9 is a multiple
        // of three, yet as the first game of a new launch it must show no interstitial.
        Assert.DoesNotContain("interstitial shown", Shown(() => GameScene.Build()));
    }
}
