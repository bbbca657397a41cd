using UnityEngine;
using UnityEngine.UI;

public class MarketCommodity : MonoBehaviour
{
    public Text nameText,
    priceText,
    changeText;
    public GameManager game;
    public Commodity item;
    bool down;
    public void bind(Commodity item)
    {
        this.item = item;
    }

    private void OnGUI()
    {
        nameText.text = item.label;
        priceText.text = item.price.ToString();
        // The change from the last listed price; the first sold day shows 0.
        int change = item.price - item.lastDayPrice;
        changeText.text = change > 0 ? "+" + change : change.ToString();
    }

    // Buy a commodity
    private void OnMouseUp()
    {
        // Opens the trade panel only when the press began on this row without leaving it.
        if(down)
        game.Buy(item);
    }

    private void OnMouseDown()
    {
        down = true;
    }

     private void OnMouseExit()
    {
        down = false;
    }
}
