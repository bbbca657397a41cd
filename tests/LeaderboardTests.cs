/*
 * Each test starts a score server on a free loopback port and stops it through Dispose. It plays
 * games to their end against that server and checks the rich list and the player's best record.
 * Finish puts a game on day 34 so that one click ends it, and it returns net worth as cash minus
 * debt. Each game gets its own prefs file, so only the server links the games.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>Scores sent to the score server's stand-in and the rich list, through the game.</summary>
public class LeaderboardTests : IDisposable
{
    readonly ScoreServer server;
    readonly string url;

    public LeaderboardTests()
    {
        // Port 0 lets the system pick a free port, which is released at once so that the server
        // can bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = ScoreServer.Start(port);
        url = "http://127.0.0.1:" + port;
    }

    public void Dispose() => server.Stop();

    static string Best(GameManager game, string field) => Text(game.leaderboard, "MyBestRecord/Content/" + field);

    static void OpenLeaderboard()
    {
        Click(GameObject.Find("Menu Button"));
        Click(GameObject.Find("LeaderBoard"));
    }

    /// <summary>A game ended on the last day with the given cash; the last day's events may add debt.</summary>
    int Finish(string name, int cash)
    {
        var game = NewGame(name, url);
        game.player.currentDay = 34;
        game.player.cash = cash;
        NextDay();
        return game.player.cash - game.player.debt;
    }

    [Fact]
    public void ASurvivorsGameOverSendsNetWorthAndADeadPlayersSendsNothing()
    {
        var networth = Finish("活人", 4000);
        // Finish keeps its game in a local variable, so the scene's GameManager is looked up by
        // name.
        var game = GameObject.Find("GameManager").GetComponent<GameManager>();
        OpenLeaderboard();
        Assert.Equal(networth.ToString(), Best(game, "Assets"));

        game = NewGame("死人", url);
        PlayUntilDeath(game.player);
        OpenLeaderboard();
        // A dead player's game sends nothing, so the record shows ? and no score.
        Assert.Equal("?", Best(game, "Rank"));
        Assert.Equal("没有成绩", Best(game, "Assets"));
    }

    [Fact]
    public void TheListShowsTheBestScoresFirstAndThePlayersOwnRecord()
    {
        Finish("甲", 3000);
        Finish("乙", 1000);
        var score = Finish("测试员", 2000).ToString();
        var game = NewGame("测试员", url);
        OpenLeaderboard();
        var rows = game.leaderboardContent.transform;
        // Three finished games give three rows, with 甲 first and 测试员 second; the content is 600
        // wide and 80 × 4 = 320 high.
        Assert.Equal(3, rows.childCount);
        Assert.Equal(new Vector2(600, 80 * 4), ((RectTransform)rows).sizeDelta);
        var second = rows.GetChild(1).gameObject;
        Assert.Equal("2", Text(second, "Content/Rank"));
        Assert.Equal("测试员", Text(second, "Content/Name"));
        Assert.Equal(score, Text(second, "Content/Assets"));
        Assert.Equal("甲", Text(rows.GetChild(0).gameObject, "Content/Name"));
        // The player's own row gets a tinted background and the other rows get white, both at
        // alpha 100 of 255.
        Assert.Equal((Color)new Color32(0xE0, 0xD5, 0xA2, 100), second.transform.Find("Background").GetComponent<Image>().color);
        Assert.Equal((Color)new Color32(0xFF, 0xFF, 0xFF, 100), rows.GetChild(2).Find("Background").GetComponent<Image>().color);
        Assert.Equal("测试员", Best(game, "Name"));
        Assert.Equal("2", Best(game, "Rank"));
        Assert.Equal(score, Best(game, "Assets"));
        Click(game.leaderboard, "Close");
        Assert.False(game.leaderboard.activeSelf);

        // Below the bounded list, the server's rank is shown.
        for (int i = 0; i < 20; i++) Finish("富豪" + i, 10000 + i);
        game = NewGame("测试员", url);
        OpenLeaderboard();
        Assert.Equal("22", Best(game, "Rank"));
        Assert.Equal(score, Best(game, "Assets"));
    }

    [Fact]
    public void TheSummarysAnswerSendsTheScoreAndShowsTheList()
    {
        var score = Finish("测试员", 5000).ToString();
        var game = GameObject.Find("GameManager").GetComponent<GameManager>();
        // Yes closes the summary and opens the list.
        Click(game.summaryDialog, "Yes");
        Assert.False(game.summaryDialog.activeSelf);
        Assert.True(game.leaderboard.activeSelf);
        // Game over sent the score, so the answer only shows the list.
        Assert.Equal(1, game.leaderboardContent.transform.childCount);
        Assert.Equal("测试员", Text(game.leaderboardContent.transform.GetChild(0).gameObject, "Content/Name"));
        Assert.Equal(score, Best(game, "Assets"));
    }

    [Fact]
    public void WithTheServerDownTheListKeepsLoadingAndTheGameGoesOn()
    {
        // The server stops before the game starts, so loading the list fails.
        server.Stop();
        var game = NewGame("测试员", url);
        Assert.Contains("high scores error : ", Shown(OpenLeaderboard));
        // The record keeps its loading placeholders, and closing the list still lets the next day
        // run.
        Assert.Equal("...", Best(game, "Rank"));
        Assert.Equal("加载中...", Best(game, "Assets"));
        Click(game.leaderboard, "Close");
        NextDay();
        Assert.Equal(2, game.player.currentDay);
    }
}
