/*
 * Plays each job of the game through the built scene with Play's helpers, which click a
 * GameObject, run one frame, and read a Text child by its path. Tests set PlayerState fields such
 * as cash, fame, debt and currentDay directly to reach a case. They then check the trade panel's
 * title, message and value, the HUD, the depot and the player's numbers. Market goods and events
 * are random, so prices are read from the rows, and loops go day by day until a good shows or
 * leaves.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Play;

/// <summary>Each job of the game, played through the example's scene.</summary>
public class JobTests
{
    [Fact]
    public void FirstLaunchAsksForANameAndAnEmptyOneGetsARandomName()
    {
        // A null name skips setting playerName in the fresh prefs file, so the game starts as a
        // first launch.
        var game = NewGame(name: null);
        Assert.True(game.inputNameDialog.activeSelf);
        // The day stays at 0 while the name dialog waits.
        Assert.Equal(0, game.player.currentDay);

        // OK is pressed with the field still empty (the field's text defaults to ""), which must
        // yield a random name.
        Click(game.inputNameDialog, "OK");
        var saved = PlayerPrefs.GetString("playerName");
        // The pattern is one or more non-digits followed by one to three digits.
        Assert.Matches(@"^\D+\d{1,3}$", saved);
        Assert.False(game.inputNameDialog.activeSelf);
        // The HUD is the parent of currentDayText; a new game starts on day 1 of 35 with 2000
        // cash.
        Assert.Equal("第1/35天", Text(game.currentDayText.transform.parent.gameObject, "Day"));
        Assert.Equal("2000", Text(game.currentDayText.transform.parent.gameObject, "Cash"));
        Assert.Contains("'" + saved + "'", Text(game.dialog, "Message"));
        Assert.Equal("北京早报", Text(game.dialog, "Title"));

        // Built again without NewGame, the scene reads the same prefs file, so it finds the saved
        // name, skips the dialog and starts on day 1.
        var again = GameScene.Build();
        Assert.False(again.inputNameDialog.activeSelf);
        Assert.Equal(saved, again.player.playerName);
        Assert.Equal(1, again.player.currentDay);
    }

    [Fact]
    public void NextDayChargesInterestListsNewPricesAndHoldsEventsBackUntilDayFour()
    {
        var game = NewGame();
        game.player.debt = 1000;
        game.player.health = 100;
        // With fame this low a fame event fires on every day that allows events.
        game.player.fame = -1000000;
        NextDay();
        Assert.Equal("第2/35天", game.currentDayText.text);
        // One day's interest turns a debt of 1000 into 1100, which is 10 percent here.
        Assert.Equal(1100, game.player.debt);
        // Day 2 shows no news, even though fame this low would fire an event.
        Assert.False(game.dialog.activeSelf);
        var market = game.marketContent.transform;
        // Between 4 and 8 goods are listed each day, and each row's Price text must match its
        // item's price.
        Assert.InRange(market.childCount, 4, 8);
        for (int i = 0; i < market.childCount; i++)
        {
            var row = market.GetChild(i).gameObject;
            Assert.Equal(row.GetComponent<MarketCommodity>().item.price.ToString(), Text(row, "Price"));
        }

        NextDay();
        Assert.False(game.dialog.activeSelf);
        NextDay();
        // Day 4 is the first day that opens the news dialog.
        Assert.True(game.dialog.activeSelf);
    }

    [Fact]
    public void BuyingIsLimitedByCashAndStorageAndFillsTheDepot()
    {
        var game = NewGame();
        var row = game.marketContent.transform.GetChild(0).gameObject;
        var item = row.GetComponent<MarketCommodity>().item;
        // Three units cost price × 3, and the extra 1 cannot pay for a fourth, so the cap is 3;
        // the cap also fills the Value field.
        game.player.cash = item.price * 3 + 1;
        Click(row);
        Assert.Equal("俺要买一点" + item.label, Text(game.tradePanel, "Title"));
        Assert.Equal("最多可以买3个", Text(game.tradePanel, "Message"));
        Assert.Equal("3", Text(game.tradePanel, "Value"));
        Click(game.tradePanel, "Cancel");

        // With this much cash, only storage limits the purchase, and the empty depot holds 100.
        game.player.cash = 100000000;
        Click(row);
        Assert.Equal("最多可以买100个（仓库要满了，是不是扩大一下容量）", Text(game.tradePanel, "Message"));
        Click(game.tradePanel, "OK");
        Assert.False(game.tradePanel.activeSelf);
        // OK buys the offered 100 and takes price × 100 from cash; the depot row shows the label,
        // the count and the buying price.
        Assert.Equal(100000000 - item.price * 100, game.player.cash);
        var depotRow = game.depotContent.transform.GetChild(0).gameObject;
        Assert.Equal(item.label, Text(depotRow, "Name"));
        Assert.Equal("100", Text(depotRow, "Count"));
        Assert.Equal(item.price.ToString(), Text(depotRow, "Price"));

        Click(row);
        // A full depot offers 0 and says that it cannot take more.
        Assert.Equal("最多可以买0个（仓库满了，塞不下更多东西了）", Text(game.tradePanel, "Message"));
        Assert.Equal("0", Text(game.tradePanel, "Value"));
    }

    [Fact]
    public void SellingPaysTodaysPriceOrHalfTheAverageAndCostsFameForBadGoods()
    {
        var game = NewGame();
        game.player.health = 100;
        // NextDayUntil tries at most 25 days, then fails if the good was never listed.
        NextDayUntil(() => MarketRow(game, "假发票") != null);
        game.player.cash = 100000000;
        var item = MarketRow(game, "假发票").GetComponent<MarketCommodity>().item;
        // BuyAll takes the 100 that storage allows, and the news from the days that passed is then
        // dismissed.
        BuyAll(game, MarketRow(game, "假发票"));
        while (game.dialog.activeSelf) Click(game.dialog, "OK");
        var depotRow = game.depotContent.transform.GetChild(0).gameObject;

        int cash = game.player.cash, fame = game.player.fame;
        Click(depotRow);
        Assert.Equal("是时候卖假发票了", Text(game.tradePanel, "Title"));
        Assert.Equal("手里一共100个可以卖", Text(game.tradePanel, "Message"));
        // c clears the value, and 4 then 0 type 40.
        Keys(game, "c40");
        Click(game.tradePanel, "OK");
        // The 40 are sold on the same day they were bought, so they earn the price captured above;
        // selling 40 of this good costs 4 fame, as the dialog reports.
        Assert.Equal(cash + item.price * 40, game.player.cash);
        Assert.Equal(fame - 4, game.player.fame);
        Assert.Equal("倒卖假发票危害社会，俺的名声降低了4点", Text(game.dialog, "Message"));

        // The days go on until the good leaves the market, so the next sale has no price of the
        // day to use.
        NextDayUntil(() => MarketRow(game, "假发票") == null);
        var average = depotRow.GetComponent<RepoCommodity>().averagePrice;
        cash = game.player.cash;
        Click(depotRow);
        Assert.Equal("好像没人做假发票的生意，只能半价甩卖了", Text(game.tradePanel, "Title"));
        Click(game.tradePanel, "OK");
        // The other 60 sell at half the average, truncated: an average of 51 would give (int)(60 ×
        // 51 / 2) = 1530. Selling the last unit removes the depot row.
        Assert.Equal(cash + (int)(average * 60 / 2f), game.player.cash);
        Assert.Equal(0, game.depotContent.transform.childCount);
    }

    [Fact]
    public void KeypadAppendsCapsClearsAndDeletesAndCancelOrZeroTradesNothing()
    {
        var game = NewGame();
        var row = game.marketContent.transform.GetChild(0).gameObject;
        game.player.cash = 100000000;
        int cash = game.player.cash;
        Click(row);
        // With ample cash, the default value is the 100 that storage allows.
        Assert.Equal("100", Text(game.tradePanel, "Value"));
        Keys(game, "c");
        Assert.Equal("0", Text(game.tradePanel, "Value"));
        Keys(game, "47");
        Assert.Equal("47", Text(game.tradePanel, "Value"));
        // Typing 1 after 47 would make 471, which is above the cap, so the value becomes 100.
        Keys(game, "1");
        Assert.Equal("100", Text(game.tradePanel, "Value"));
        // The < key drops the last digit, so 100 becomes 10.
        Keys(game, "<");
        Assert.Equal("10", Text(game.tradePanel, "Value"));
        Click(game.tradePanel, "Cancel");
        Assert.False(game.tradePanel.activeSelf);

        Click(row);
        Keys(game, "c");
        // OK with 0 closes the panel, leaves cash unchanged and adds no depot row.
        Click(game.tradePanel, "OK");
        Assert.False(game.tradePanel.activeSelf);
        Assert.Equal(cash, game.player.cash);
        Assert.Equal(0, game.depotContent.transform.childCount);
    }

    [Fact]
    public void HospitalDonationAndStorageOfferWhatCashAllowsUpToTheirCaps()
    {
        var game = NewGame();
        var player = game.player;
        player.cash = 1000000;
        Click(game.healthButton);
        // A new game's health is 50, so up to 50 points can be healed at 300 each; this much cash
        // brings the VIP greeting.
        Assert.Equal("欢迎老板来光临本院做VIP医疗服务，您最多可以治疗50健康值，只需要300元就可以治疗一点", Text(game.tradePanel, "Message"));
        int cash = player.cash;
        Click(game.tradePanel, "OK");
        Assert.Equal(100, player.health);
        // Healing 50 points at 300 each costs 15000, and health reaches 100.
        Assert.Equal(cash - 300 * 50, player.cash);

        player.cash = 3000;
        player.health = 95;
        Click(game.healthButton);
        // Health 95 caps treatment at 5 points, even though 3000 cash would pay for 10.
        Assert.Equal("最多可以治疗5健康值，300块钱一点", Text(game.tradePanel, "Message"));
        Click(game.tradePanel, "Cancel");

        Click(game.fameButton);
        // 3000 cash buys 15 fame at 200 each; fame ends at 25, so a new game starts with 10.
        Assert.Equal("最多可以获得15名声，200块钱一点", Text(game.tradePanel, "Message"));
        Click(game.tradePanel, "OK");
        Assert.Equal(25, player.fame);
        Assert.Equal(0, player.cash);

        Click(game.fameButton);
        // With no cash, the donation, the hospital and storage each refuse.
        Assert.Equal("没钱还想做慈善？哪凉快哪呆着去吧！", Text(game.tradePanel, "Message"));
        Click(game.healthButton);
        Assert.Equal("哪里来的叫花子，一边去。医院好多人等着看病呢，没钱快走。", Text(game.tradePanel, "Message"));
        Click(game.repoButton);
        Assert.Equal("买仓库也是要花很多钱的，你还是回去出租屋把。", Text(game.tradePanel, "Message"));

        player.cash = 1000;
        Click(game.repoButton);
        // 1000 cash buys 10 capacity at 100 each, which raises storage from 100 to 110.
        Assert.Equal("最多可以购买10仓库容量，100元一点容量", Text(game.tradePanel, "Message"));
        Click(game.tradePanel, "OK");
        Assert.Equal(110, player.maxRepoSize);
        Assert.Equal(0, player.cash);
    }

    [Fact]
    public void BorrowingIsRefusedOrLimitedByFameAndDayAndRepayingByDebtAndCash()
    {
        var game = NewGame();
        var player = game.player;
        Click(game.borrowButton);
        // A new game's fame is below the 15 that the bank asks for, so the bank refuses and offers
        // 0.
        Assert.Equal("您名声太低，银行不能随便贷款，请提高自己的名声(>= 15)", Text(game.tradePanel, "Message"));
        Assert.Equal("0", Text(game.tradePanel, "Value"));

        player.fame = 20;
        // Net worth becomes −10001, just below the −10000 limit, so fame 20 alone is not enough.
        player.debt = player.cash + 10001;
        Click(game.borrowButton);
        Assert.Equal("您的净资产低于负1万元，不符合我们的贷款资格。", Text(game.tradePanel, "Message"));

        player.debt = 0;
        player.cash = 500;
        // On day 2, with fame 20, no debt and 500 cash, the offer is 12000.
        NextDay();
        Click(game.borrowButton);
        Assert.Equal("最多可以贷款12000。每次借款成功之后，贷款利率会增加5%。", Text(game.tradePanel, "Message"));
        Click(game.tradePanel, "OK");
        // Cash becomes 500 + 12000 = 12500, and debt becomes 12000.
        Assert.Equal(12500, player.cash);
        Assert.Equal(12000, player.debt);
        // The rate rises by the 5 percent that the message names, to 1.15, compared to four
        // decimal places.
        Assert.Equal(1.15f, player.loanRate, 4);
        Click(game.borrowButton);
        // Only one loan is allowed per day.
        Assert.Equal("您今天已经借过钱了，明天再来吧。", Text(game.tradePanel, "Message"));

        Click(game.repayButton);
        // With 12500 cash, the repay offer is the full 12000 debt.
        Assert.Equal("12000", Text(game.tradePanel, "Value"));
        player.cash = 300;
        Click(game.repayButton);
        // With 300 cash, only 300 is repaid, which leaves 11700.
        Click(game.tradePanel, "OK");
        Assert.Equal(0, player.cash);
        Assert.Equal(11700, player.debt);
    }

    [Fact]
    public void TheLastDaySellsEverythingAndSumsUpTheGameAndDeathEndsItEarly()
    {
        var game = NewGame();
        var player = game.player;
        var row = game.marketContent.transform.GetChild(0).gameObject;
        player.cash = 100000000;
        // Fills the depot so that the last day has goods to sell.
        BuyAll(game, row);
        player.currentDay = 34;
        // Day 35 lists all 8 goods, empties the depot and opens the summary.
        NextDay();
        Assert.Equal(8, game.marketContent.transform.childCount);
        Assert.Equal(0, game.depotContent.transform.childCount);
        Assert.True(game.summaryDialog.activeSelf);
        var summary = Text(game.summaryDialog, "Message");
        // The summary states the net worth as cash minus debt.
        Assert.StartsWith("快讯！北漂小青年来北京漂泊35天，一共挣了" + (player.cash - player.debt) + "元。村长说：大爷", summary);
        // Day 35's events may change health and fame, so only the net worth title is fixed.
        Assert.Matches("获得称号:\n\\w+的,\\w+的,全国首富\\(评价A\\)。\n看一看富豪榜吗？$", summary);
        // On the last day the next-day button reads 下一局 and starts a new game at day 1; after that
        // it reads 下一天 again.
        Assert.Equal("下一局", Text(GameObject.Find("Next Day Button"), "Text"));
        NextDay();
        Assert.Equal(1, player.currentDay);
        Assert.Equal("下一天", Text(GameObject.Find("Next Day Button"), "Text"));

        PlayUntilDeath(player);
        // After a death, the summary names the day reached, and the next click starts again at day
        // 1 with 50 health.
        Assert.StartsWith("快讯！小青年来北京漂泊" + player.currentDay + "天，惨死街头。", Text(game.summaryDialog, "Message"));
        NextDay();
        Assert.Equal(1, player.currentDay);
        Assert.Equal(50, player.health);
    }

    [Fact]
    public void MenuRestartsShowsHelpAndChangesTheName()
    {
        var game = NewGame();
        // Restarting from day 10 closes the menu and puts the day back to 1.
        game.player.currentDay = 10;
        Click(GameObject.Find("Menu Button"));
        Click(game.menu, "Restart");
        Assert.False(game.menu.activeSelf);
        Assert.Equal(1, game.player.currentDay);

        Click(GameObject.Find("Menu Button"));
        Click(game.menu, "Help");
        Assert.False(game.menu.activeSelf);
        Assert.True(game.helpMenu.activeSelf);
        Click(game.helpMenu, "Close");
        Assert.False(game.helpMenu.activeSelf);

        Click(GameObject.Find("Menu Button"));
        Click(game.menu, "ChangeName");
        var field = Find(game.inputNameDialog, "InputField").GetComponent<UnityEngine.UI.InputField>();
        // The name field opens with the current name; the new name is saved to prefs and to the
        // player without changing the day.
        Assert.Equal("测试员", field.text);
        field.text = "小明";
        Click(game.inputNameDialog, "OK");
        Assert.Equal("小明", PlayerPrefs.GetString("playerName"));
        Assert.Equal("小明", game.player.playerName);
        Assert.Equal(1, game.player.currentDay);
    }

    [Fact]
    public void TheNewsDialogShowsOneMessagePerOkAndHidesAfterTheLast()
    {
        var game = NewGame();
        var first = Text(game.dialog, "Message");
        // A message added while another is shown waits its turn; each OK shows the next one, and
        // the last OK hides the dialog.
        game.dialog.GetComponent<Dialog>().AddMessage("第二条");
        Assert.Equal(first, Text(game.dialog, "Message"));
        Click(game.dialog, "OK");
        Assert.Equal("第二条", Text(game.dialog, "Message"));
        Click(game.dialog, "OK");
        Assert.False(game.dialog.activeSelf);
    }

    [Fact]
    public void PressingLowersTheLabelAndReleasingRestoresItOnce()
    {
        var game = NewGame();
        var button = GameObject.Find("Next Day Button");
        var label = button.transform.Find("Text");
        // ButtonPress reads the pressed button from the event's selectedObject.
        var press = new BaseEventData { selectedObject = button };
        button.GetComponent<ButtonPress>().OnPointerDown(press);
        // Pressing lowers the label by 20, and releasing puts it back at 0.
        Assert.Equal(-20, label.position.y);
        button.GetComponent<ButtonPress>().OnPointerUp(press);
        Assert.Equal(0, label.position.y);

        var row = game.marketContent.transform.GetChild(0).gameObject;
        var rowLabel = row.transform.Find("Name");
        // Market rows take mouse messages through SendMessage and lower their Name label by 15.
        row.SendMessage("OnMouseDown");
        Assert.Equal(-15, rowLabel.position.y);
        row.SendMessage("OnMouseExit");
        row.SendMessage("OnMouseUp");
        // Leaving and then releasing both follow the one press, yet the label ends at 0, not 15
        // above it.
        Assert.Equal(0, rowLabel.position.y);
        // A press that left the row buys nothing.
        Assert.False(game.tradePanel.activeSelf);
    }

    [Fact]
    public void TheHudFollowsEachTrade()
    {
        var game = NewGame();
        var hud = game.currentDayText.transform.parent.gameObject;
        game.player.cash = 100000000;
        BuyAll(game, game.marketContent.transform.GetChild(0).gameObject);
        Assert.Equal(game.player.cash.ToString(), Text(hud, "Cash"));
        // Repo shows used storage over total storage, 100/100 after buying all.
        Assert.Equal("100/100", Text(hud, "Repo"));

        game.player.fame = 20;
        Click(game.borrowButton);
        Click(game.tradePanel, "OK");
        Click(game.healthButton);
        Click(game.tradePanel, "OK");
        // On day 1 with fame 20 the loan offer was 6000; healing raised health from 50 to 100,
        // fame stayed at 20, and cash follows both trades.
        Assert.Equal("6000", Text(hud, "Debt"));
        Assert.Equal("100", Text(hud, "Health"));
        Assert.Equal("20", Text(hud, "Fame"));
        Assert.Equal(game.player.cash.ToString(), Text(hud, "Cash"));
    }
}
