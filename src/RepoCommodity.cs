/*
 * Holds a count of one commodity at its average buy price, shows both in labels, and sells the
 * whole count when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class RepoCommodity : MonoBehaviour
{
    public Text nameText,
    countText,
    priceText;
    public GameManager game;
    public Commodity item;
    public int count;
    public float averagePrice;
    bool down;
    public void Bind(Commodity item)
    {
        this.item = item;
    }

    public void Add(int price, int n)
    {
        // Weighted average: 4 held at 10 plus 2 at 16 gives (40+32)/6 = 12.
        averagePrice = (count * averagePrice + n * price) / (count + n);
        count += n;
    }

    public void Remove(int n)
    {
        count -= n;
        if (count <= 0)
        {
            Destroy(gameObject);
        }
    }

    private void OnGUI()
    {
        nameText.text = item.label;
        countText.text = count.ToString();
        priceText.text = ((int)averagePrice).ToString();
    }

    // Sell a commodity
    private void OnMouseUp()
    {
        // Sells only if the press began here and the pointer has not left since.
        if(down)
        game.Sell(item, count);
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
