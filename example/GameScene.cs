// The engine's part for a terminal: builds in code the objects that the game's scene holds, wires
// them as the scene would, and clicks them as a player's mouse would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Build must run first. Active, Clickables and Click then work on whatever the scene roots hold at
/// the moment of each call, so they also see objects that the game activates or copies after Build.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Empties the scene, builds the game's objects and activates them, so that Awake and OnEnable
    /// run as in Unity. The score server setting points at this machine.
    /// </summary>
    public static GameManager Build(string scoreServerUrl = "http://127.0.0.1:3000")
    {
        // GetRootGameObjects hands back an array, so destroying roots inside the loop is allowed.
        // Clearing them lets Build run again without a second game showing up in Active and
        // Clickables.
        foreach (var old in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            Object.Destroy(old);
        }
        var canvas = new GameObject("Canvas");
        // The canvas stays off until every field is wired. Otherwise each AddComponent below would
        // run Awake and OnEnable at once, while fields such as game.player are still null. Being
        // off, it also keeps all its children off through activeInHierarchy.
        canvas.SetActive(false);

        var game = Child(canvas, "GameManager").AddComponent<GameManager>();
        game.scoreServerUrl = scoreServerUrl;
        var banner = Child(canvas, "BannerAds").AddComponent<BannerAds>();
        game.bannerAds = banner;
        Child(canvas, "AdsScript").AddComponent<AdsScript>();
        game.interstitialAds = Child(canvas, "InterstitialAds").AddComponent<InterstitialAds>();

        var player = Child(canvas, "Player").AddComponent<PlayerState>();
        player.game = game;
        game.player = player;
        var hud = Child(canvas, "HUD");
        player.cashText = Label(hud, "Cash");
        player.debtText = Label(hud, "Debt");
        player.healthText = Label(hud, "Health");
        player.fameText = Label(hud, "Fame");
        player.repoText = Label(hud, "Repo");
        game.currentDayText = Label(hud, "Day");

        // AddButton names the label child "Text", which Find relies on. With a null onClick,
        // AddButton adds no listener, so clicking these buttons invokes only listeners that other
        // code puts on onClick.
        game.nextDayText = AddButton(canvas, "Next Day Button", "", null).transform.Find("Text").gameObject;
        game.healthButton = AddButton(canvas, "Health Button", "医院", null);
        game.fameButton = AddButton(canvas, "Fame Button", "捐款", null);
        game.borrowButton = AddButton(canvas, "Borrow Button", "借钱", null);
        game.repayButton = AddButton(canvas, "Repay Button", "还钱", null);
        game.repoButton = AddButton(canvas, "Repo Button", "仓库", null);
        AddButton(canvas, "Menu Button", "菜单", game.ToggleMenu);
        game.marketContent = Child(Child(canvas, "Market"), "Content");
        game.depotContent = Child(Child(canvas, "Depot"), "Content");

        // The row prefabs, inactive templates that the game copies.
        var templates = Child(canvas, "Templates");
        // Inactive keeps each template out of Active and Clickables, and keeps its messages from
        // running after the canvas turns on.
        var marketRow = Inactive(Child(templates, "MarketCommodity")).AddComponent<MarketCommodity>();
        marketRow.game = game;
        marketRow.nameText = Label(marketRow.gameObject, "Name");
        marketRow.priceText = Label(marketRow.gameObject, "Price");
        marketRow.changeText = Label(marketRow.gameObject, "Change");
        // The PressDownEffect is what lets Clickables list a row, since rows have no Button.
        marketRow.gameObject.AddComponent<PressDownEffect>().text = marketRow.nameText;
        game.marketCommodityPrefab = marketRow.gameObject;

        var repoRow = Inactive(Child(templates, "RepoCommodity")).AddComponent<RepoCommodity>();
        repoRow.game = game;
        repoRow.nameText = Label(repoRow.gameObject, "Name");
        repoRow.countText = Label(repoRow.gameObject, "Count");
        repoRow.priceText = Label(repoRow.gameObject, "Price");
        repoRow.gameObject.AddComponent<PressDownEffect>().text = repoRow.nameText;
        game.repoCommodityPrefab = repoRow.gameObject;

        // rect is true so that the cast to RectTransform below succeeds; a plain Transform would
        // throw an InvalidCastException.
        var rankRow = Inactive(Child(templates, "RankInfo", true));
        ((RectTransform)rankRow.transform).sizeDelta = new Vector2(600, 80);
        var rankContent = Child(rankRow, "Content");
        Label(rankContent, "Rank");
        Label(rankContent, "Name");
        Label(rankContent, "Assets");
        Child(rankRow, "Background").AddComponent<Image>();
        game.rankInfoPrefab = rankRow;

        var news = AddDialog(canvas, "Dialog", banner);
        news.titleText = Label(news.gameObject, "Title");
        news.okBtn = AddButton(news.gameObject, "OK", "确定", null);
        game.dialog = news.gameObject;

        var summary = AddDialog(canvas, "Summary", banner);
        // Only the No button is stored as okBtn; Yes is reached only through its listener.
        AddButton(summary.gameObject, "Yes", "看看", game.SubmitMyScore);
        summary.okBtn = AddButton(summary.gameObject, "No", "不看", game.DismissSummaryDialog);
        game.summaryDialog = summary.gameObject;

        var trade = Inactive(Child(canvas, "TradePanel")).AddComponent<TradePanel>();
        trade.game = game;
        trade.bannerAds = banner;
        trade.title = Label(trade.gameObject, "Title");
        trade.message = Label(trade.gameObject, "Message");
        trade.value = Label(trade.gameObject, "Value");
        trade.okButton = AddButton(trade.gameObject, "OK", "确定", null);
        trade.cancelButton = AddButton(trade.gameObject, "Cancel", "取消", null);
        var keypad = Child(trade.gameObject, "Keypad");
        // Each character becomes one button, named and labelled by itself. Because foreach gives
        // the lambda a fresh key on each pass, the "7" button calls trade.OnButtonClick('7').
        foreach (var key in "0123456789c<")
        {
            AddButton(keypad, key.ToString(), key.ToString(), () => trade.OnButtonClick(key));
        }
        game.tradePanel = trade.gameObject;

        // Unlike the other dialogs and panels, NameDialog is not made inactive here, so it is on
        // as soon as the canvas turns on.
        game.inputNameDialog = Child(canvas, "NameDialog");
        Label(game.inputNameDialog, "Title").text = "请输入你的名字";
        Child(game.inputNameDialog, "InputField").AddComponent<InputField>();
        AddButton(game.inputNameDialog, "OK", "确定", game.CommitPlayerName);

        game.menu = Inactive(Child(canvas, "Menu"));
        AddButton(game.menu, "Restart", "重新开始", game.Restart);
        AddButton(game.menu, "LeaderBoard", "富豪榜", () => game.LeaderBoard(false));
        AddButton(game.menu, "ChangeName", "改名", game.ChangeName);
        AddButton(game.menu, "Help", "帮助", game.Help);
        AddButton(game.menu, "Close", "关闭", game.DismissMenu);

        game.helpMenu = Inactive(Child(canvas, "Help"));
        Label(game.helpMenu, "Title").text = "帮助";
        AddButton(game.helpMenu, "Close", "关闭", game.DismissHelpMenu);

        game.leaderboard = Inactive(Child(canvas, "Leaderboard"));
        game.leaderboardContent = Child(Child(Child(game.leaderboard, "Scroll View"), "Viewport"), "Content", true);
        var myBest = Child(Child(game.leaderboard, "MyBestRecord"), "Content");
        Label(myBest, "Name");
        Label(myBest, "Rank");
        Label(myBest, "Assets");
        AddButton(game.leaderboard, "Close", "关闭", game.DismissLearderBoard);

        // Turning the canvas on walks its tree parents first. Each MonoBehaviour whose object is
        // now active in hierarchy gets Awake and then OnEnable, and Start waits for the first
        // EngineLoop.RunFrame.
        canvas.SetActive(true);
        return game;
    }

    static GameObject Child(GameObject parent, string name, bool rect = false)
    {
        // The new object first lands among the scene roots, and SetParent then moves it under
        // parent.
        var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static Text Label(GameObject parent, string name) => Child(parent, name).AddComponent<Text>();

    static GameObject AddButton(GameObject parent, string name, string label, UnityAction onClick)
    {
        var go = Child(parent, name);
        var button = go.AddComponent<Button>();
        // Click drives this ButtonPress with pointer down and up.
        go.AddComponent<ButtonPress>();
        Label(go, "Text").text = label;
        if (onClick != null) button.onClick.AddListener(onClick);
        return go;
    }

    static Dialog AddDialog(GameObject parent, string name, BannerAds banner)
    {
        // Dialogs start inactive, with only a Message label, and callers add the rest.
        var dialog = Inactive(Child(parent, name)).AddComponent<Dialog>();
        dialog.bannerAds = banner;
        dialog.messageText = Label(dialog.gameObject, "Message");
        return dialog;
    }

    /// <summary>Every active object of the scene, parents before their children.</summary>
    public static List<GameObject> Active() =>
        SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(Walk).Where(go => go.activeInHierarchy).ToList();

    /// <summary>
    /// The walk is depth first: each object comes before its children, and children come in the
    /// order they were parented. Active keeps this order, so the numbers that Program prints follow
    /// it.
    /// </summary>
    static IEnumerable<GameObject> Walk(GameObject go)
    {
        yield return go;
        for (int i = 0; i < go.transform.childCount; i++)
        {
            foreach (var child in Walk(go.transform.GetChild(i).gameObject)) yield return child;
        }
    }

    /// <summary>What can be clicked now: the active buttons and market and depot rows.</summary>
    public static List<GameObject> Clickables() =>
        Active().Where(go => go.GetComponent<Button>() != null || go.GetComponent<PressDownEffect>() != null).ToList();

    /// <summary>
    /// For the "7" key of the keypad this gives "Canvas/TradePanel/Keypad/7".
    /// </summary>
    public static string Path(GameObject go) =>
        go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;

    /// <summary>A click as the mouse and the EventTrigger on a button make it: down, up, then onClick.</summary>
    public static void Click(GameObject go)
    {
        var press = go.GetComponent<ButtonPress>();
        var data = new BaseEventData { selectedObject = go };
        // Rows have no ButtonPress or Button, so for them only the two messages are sent.
        // OnMouseDown must come before OnMouseUp, because MarketCommodity acts on OnMouseUp only
        // when its down flag, set by OnMouseDown, is true.
        press?.OnPointerDown(data);
        go.SendMessage("OnMouseDown");
        press?.OnPointerUp(data);
        go.SendMessage("OnMouseUp");
        go.GetComponent<Button>()?.onClick.Invoke();
    }
}
