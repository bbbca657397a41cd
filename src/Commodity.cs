/*
 * Models a tradeable item whose price is redrawn by each OnNextDay call and can be scaled by
 * Trigger; CommodityEvent holds one event's factor, duration and weight.
 */
using System;
using UnityEngine;

public class Commodity
{

    public string label;
    public int basePrice;
    public int floatPrice;
    public int price;
    public int lastDayPrice;
    private CommodityEvent[] events;
    /// <summary>
    /// Total of all events' prob weights, summed once in the constructor; stays 0 when no events
    /// are passed.
    /// </summary>
    private int probSum;
    
    public float fameEffect;

    /// <summary>
    /// Days elapsed, read by the price formulas and the early-day discounts.
    /// </summary>
    private int day;

    public Commodity(string name, int basePrice, int floatPrice, float fameEffect, params CommodityEvent[] events)
    {
        this.label = name;
        this.basePrice = basePrice;
        this.floatPrice = floatPrice;
        this.price = basePrice;
        this.events = events;

        this.day = 0;

        if(this.events != null)
        {
            foreach (CommodityEvent e in this.events)
            {
                this.probSum += e.prob;
            }

        }

        this.fameEffect = fameEffect;
    }

    public void OnNextDay()
    {
        lastDayPrice = price;
        this.price = generateNewPrice();

        // Day is incremented afterwards, so day 1 is the second call: price drops to 75%, e.g. 200
        // to 150, and lastDayPrice is overwritten so no change shows; day 2 drops to 90%.
        if (day == 1)
        {
            price = (int)(price * 0.75);
        }
        else if(day == 2)
        {
            price = (int)(price * 0.9);
        }

        if(day == 1)
        {
            lastDayPrice = price;
        }

        this.day++;
    }

    private int generateNewPrice()
    {

        if(label.Equals("repo") || label.Equals("fame") || label.Equals("health"))
        {
            // These three labels grow quadratically with no randomness, e.g. base 100, float 10,
            // day 3 gives 190.
            return this.basePrice + day * day * floatPrice;
        }
        else
        {
            // The integer Range excludes its maximum, so the +1 lets the full floatPrice be drawn.
            return this.basePrice 
                + UnityEngine.Random.Range(0, this.floatPrice + 1) 
                + this.GetInflationPrice();
        }
    }

    private int GetInflationPrice()
    {
        // E.g. day 10 with base 100 adds 20 to 50, truncated.
        return (int)(day * this.basePrice * UnityEngine.Random.Range(0.02f, 0.05f));
    }

    public CommodityEvent[] getEvents()
    {
        return events;
    }

    public int getProbSum()
    {
        return probSum;
    }

    public void Trigger(CommodityEvent e)
    {
        // Scales the current price by the factor and truncates, e.g. 0.5 on 150 gives 75.
        this.price = (int)(this.price * e.priceEffect);
    }
}

public class CommodityEvent
{
    public readonly string message;
    public readonly double priceEffect;
    public readonly int maxEffectDuration;
    public readonly int prob;

    public CommodityEvent(string msg, double effect, int maxDuration, int prob)
    {
        this.message = msg;
        this.priceEffect = effect;
        this.maxEffectDuration = maxDuration;
        this.prob = prob;
    }
}
