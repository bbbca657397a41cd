/// <summary>
/// An event on the player: hp and fp add to health and fame, cash takes that share of total assets
/// (negative adds it to debt) and debt scales the debt; prob is its weight among its kind.
/// </summary>
public class GeneralEvent
{
    public readonly string message;
    public readonly int hp;
    public readonly int fp;
    public readonly double cash;
    public readonly double debt;
    public readonly int prob;

    public GeneralEvent(string message, int hp, int fp, double cash, double debt, int prob)
    {
        this.message = message;
        this.hp = hp;
        this.fp = fp;
        this.cash = cash;
        this.debt = debt;
        this.prob = prob;
    }
}
