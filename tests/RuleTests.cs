/*
 * Checks the price and player rules directly on Commodity and PlayerState, and uses a built scene
 * where a player is needed.
 */
using Xunit;

/// <summary>The price and player rules that the game's jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void ServicesGrowByDaySquaredAfterTheDayOneDiscountAndEventsScaleThePrice()
    {
        // Base 100 grows by 10 × day², giving 110, 140 and 190 on days 1 to 3; day 1 is cut to 82,
        // and day 2 is cut to 90 percent, 126.
        var repo = new Commodity("repo", 100, 10, 0f, null);
        repo.OnNextDay();
        Assert.Equal(100, repo.price);
        repo.OnNextDay();
        // Day 1: 110 discounted to 82, which is also the last price, so no change shows.
        Assert.Equal(82, repo.price);
        Assert.Equal(82, repo.lastDayPrice);
        repo.OnNextDay();
        Assert.Equal((int)(140 * 0.9), repo.price);
        repo.OnNextDay();
        Assert.Equal(190, repo.price);
        Assert.Equal(126, repo.lastDayPrice);

        // Event chances 10 and 20 sum to 30; the second event's factor of 0.3 turns 99 into 29.7,
        // which is truncated to 29.
        var eggs = new Commodity("茶叶蛋", 4, 35, 0f, new CommodityEvent("a", 7.0, 2, 10), new CommodityEvent("b", 0.3, 2, 20));
        Assert.Equal(30, eggs.getProbSum());
        eggs.price = 99;
        eggs.Trigger(eggs.getEvents()[1]);
        Assert.Equal(29, eggs.price);
    }

    [Fact]
    public void PlayerBuysAtTheWeightedAverageAndSellsUnlistedGoodsAtHalfOfIt()
    {
        var game = Play.NewGame();
        var player = game.player;
        var gold = new Commodity("黄金", 10, 0, 0f, null);
        player.Create(game.repoCommodityPrefab, game.depotContent.transform, gold);
        player.cash = 1000;
        // Buying 2 at 10 and 3 at 20 costs 80, an average of 16 per unit; assets count the 5 units
        // at today's price of 20.
        player.Buy(gold, 2);
        gold.price = 20;
        player.Buy(gold, 3);
        var row = game.depotContent.transform.GetChild(0).GetComponent<RepoCommodity>();
        Assert.Equal(16f, row.averagePrice);
        Assert.Equal(1000 - 20 - 60, player.cash);
        Assert.Equal(95, player.RemainRepoSize());
        Assert.Equal(920 + 5 * 20, player.GetAssets());

        // With true, 3 units sell at half the average, 8 each; with false, 2 units sell at today's
        // 20, and the emptied row is removed.
        player.Sell(gold, 3, true);
        Assert.Equal(920 + 24, player.cash);
        player.Sell(gold, 2, false);
        Assert.Equal(944 + 40, player.cash);
        Assert.False(player.Has(gold));
        Assert.Equal(0, game.depotContent.transform.childCount);
    }

    [Fact]
    public void GeneralEventsScaleDebtFloorHealthAndChargeAShareOfAssets()
    {
        var player = Play.NewGame().player;
        player.cash = 1000;
        player.debt = 95;
        player.health = 20;
        player.fame = 10;
        // Health 20 − 30 floors at 0 and fame rises by 5; debt 95 × 1.1 = 104.5 is kept as 104,
        // plus a 0.1 share of the 1000 cash, 100.
        player.TriggerGeneralEvent(new GeneralEvent("", -30, 5, -0.1, 0.1, 1));
        Assert.Equal(0, player.health);
        Assert.Equal(15, player.fame);
        Assert.Equal(104 + 100, player.debt);

        // Here a 0.05 share of 1000, 50, comes off the debt, and no factor scales the debt.
        player.TriggerGeneralEvent(new GeneralEvent("", 10, 0, 0.05, 0, 1));
        Assert.Equal(10, player.health);
        Assert.Equal(204 - 50, player.debt);
    }
}
