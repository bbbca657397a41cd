using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scene and PlayerPrefs are one per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game through the example's scene and clicks as a player would.</summary>
static class Play
{
    /// <summary>A new game with its own prefs file; with a name, as a returning player.</summary>
    public static GameManager NewGame(string name = "测试员", string scoreServerUrl = "http://127.0.0.1:9")
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
        if (name != null) PlayerPrefs.SetString("playerName", name);
        var game = GameScene.Build(scoreServerUrl);
        EngineLoop.RunFrame();
        return game;
    }

    public static GameObject Find(GameObject parent, string path) => parent.transform.Find(path).gameObject;

    public static string Text(GameObject parent, string path) => Find(parent, path).GetComponent<Text>().text;

    public static void Click(GameObject target)
    {
        GameScene.Click(target);
        EngineLoop.RunFrame();
    }

    public static void Click(GameObject parent, string path) => Click(Find(parent, path));

    public static void NextDay() => Click(GameObject.Find("Next Day Button"));

    /// <summary>Presses keypad keys on the open trade panel.</summary>
    public static void Keys(GameManager game, string keys)
    {
        foreach (var key in keys) Click(game.tradePanel, "Keypad/" + key);
    }

    /// <summary>Today's market row of the named good, or null when it is not listed.</summary>
    public static GameObject MarketRow(GameManager game, string label) =>
        Enumerable.Range(0, game.marketContent.transform.childCount)
            .Select(i => game.marketContent.transform.GetChild(i).gameObject)
            .FirstOrDefault(row => row.GetComponent<MarketCommodity>().item.label == label);

    /// <summary>Goes to the next day until the condition holds.</summary>
    public static void NextDayUntil(Func<bool> condition)
    {
        for (int i = 0; i < 25 && !condition(); i++) NextDay();
        Assert.True(condition());
    }

    /// <summary>What the console shows while the action runs.</summary>
    public static string Shown(Action action)
    {
        var shown = new StringWriter();
        var console = Console.Out;
        Console.SetOut(shown);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return shown.ToString();
    }

    /// <summary>
    /// Plays from day 4 with fame so low that a fame event fires every day, keeping health at 1,
    /// until an event kills the player.
    /// </summary>
    public static void PlayUntilDeath(PlayerState player)
    {
        player.currentDay = 4;
        player.fame = -1000000;
        NextDayUntil(() =>
        {
            if (player.health > 0) player.health = 1;
            return player.health == 0;
        });
    }

    /// <summary>Buys the most that the panel offers of a market row.</summary>
    public static void BuyAll(GameManager game, GameObject row)
    {
        Click(row);
        Click(game.tradePanel, "OK");
    }
}
