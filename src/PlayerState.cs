/*
 * Tracks a trading player's cash, debt, health, fame and commodity holdings, and copies them into
 * UI text on every GUI pass. Holdings are RepoCommodity components made from a prefab by Create.
 * Buy and Sell look up an existing holding for the commodity, so Create must run for it first.
 * Sell drops a holding once its count reaches zero, and SellAll cashes out and empties every
 * holding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerState : MonoBehaviour
{
    public int currentDay;
    public int cash;
    public int debt;
    public int health;
    public int fame;
    public float loanRate;
    public int maxRepoSize;
    public string playerName;

    public GameManager game;
    public Text cashText;
    public Text debtText;
    public Text healthText;
    public Text fameText;
    public Text repoText;

    private List<RepoCommodity> repos = new List<RepoCommodity>();

    void OnGUI()
    {
        cashText.text = cash.ToString();
        debtText.text = debt.ToString();
        healthText.text = health.ToString();
        fameText.text = fame.ToString();
        repoText.text = string.Format("{0}/{1}", repoSize(), maxRepoSize);
    }

    public bool Has(Commodity c)
    {
        return repos.Find(i => i.item == c) != null;
    }

    public void Create(GameObject prefab, Transform t, Commodity c)
    {
        var newObj = GameObject.Instantiate(prefab, t);
        newObj.SetActive(true);
        var newRepo = newObj.GetComponent<RepoCommodity>();
        newRepo.Bind(c);
        repos.Add(newRepo);
    }
    
    public void Buy(Commodity commodity, int number)
    {
        var repo = repos.Find(i => i.item == commodity);
        cash -= commodity.price * number;
        repo.Add(commodity.price, number);
    }

    public void SellAll()
    {
        foreach (var repo in repos)
        {
            cash += repo.item.price * repo.count;
        }

        repos.Clear();
    }

    public void Sell(Commodity commodity, int number, bool discount)
    {
        var repo = repos.Find(i => i.item == commodity);
        if (discount)
        {
            // A discounted sale pays half the holding's average price per unit: average 30 and 5
            // units give 30*5/2 = 75.
            cash += (int) (repo.averagePrice * number / 2f);
        }
        else
        {
            cash += commodity.price * number;
        }

        repo.Remove(number);
        if (repo.count <= 0)
        {
            repos.Remove(repo);
        }
    }

    public int RemainRepoSize()
    {
        return maxRepoSize - repoSize();
    }

    int repoSize()
    {
        var count = 0;
        // Capacity counts units across all holdings, not distinct commodities.
        repos.ForEach(i => { count += i.count; });
        return count;
    }

    public int GetAssets()
    {
        // Holdings are valued at the commodity's current price, not what was paid.
        var assets = cash;
        foreach (var repo in repos)
        {
            assets += repo.item.price * repo.count;
        }

        return assets;
    }


    public void TriggerGeneralEvent(GeneralEvent e)
    {
        health += e.hp;
        // Only health is clamped at zero; fame may go negative.
        if (health < 0) health = 0;
        fame += e.fp;
        // The event's debt field is a fraction: debt 1000 and 0.1 give 1100, truncated to int.
        debt = (int) (debt * (1 + e.debt));
        // Debt grows by a share of total assets when the event's cash is negative: assets 2000 and
        // cash -0.05 add 100.
        debt += (int) (GetAssets() * -e.cash);
    }

    public void Reset()
    {
        currentDay = 0;
        cash = 2000;
        debt = 0;
        health = 50;
        fame = 10;
        maxRepoSize = 100;
        loanRate = 1.1f;
        repos.Clear();
    }
}
