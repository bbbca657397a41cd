/*
 * Keypad dialog for a buy or sell quantity: Trade sets commodity, mode and cap, keys edit the
 * value, and OK commits it through the game manager, then hides the panel; a banner ad shows while
 * it is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class TradePanel : MonoBehaviour
{
    public Text title,
    message,
    value;
    public GameManager game;
    public BannerAds bannerAds;

    public GameObject okButton,
    cancelButton;

    public enum Mode { BUY, SELL }
    private int currentValue;
    private int maxValue = int.MaxValue;
    private Mode tradeMode;
    private Commodity commodity;

    // Start is called before the first frame update
    private void Start()
    {
        okButton.GetComponent<Button>().onClick
        .AddListener(MakeOrder);
        cancelButton.GetComponent<Button>().onClick
        .AddListener(Dismiss);
    }

    // Update is called once per frame
    private void Update()
    {
        value.text = currentValue.ToString();
    }

    public void SetTitle(string s)
    {
        title.text = s;
    }

    public void SetMessage(string s)
    {
        message.text = s;
    }

    public void OnButtonClick(char c)
    {
        if (c >= '0' && c <= '9')
        {
            // Appends a digit: 12 then '3' gives 123; any value above the cap is clamped to it.
            currentValue = currentValue * 10 + c - '0';
            if (currentValue > maxValue)
            {
                currentValue = maxValue;
            }
        }
        else if (c == 'c')
        {
            // The 'c' key clears the entry to zero.
            currentValue = 0;
        }
        else if (c == '<')
        {
            // Backspace drops the last digit, 123 becoming 12.
            currentValue = currentValue / 10;
        }
    }

    public void Trade(Commodity c, int maxValue, Mode mode)
    {
        commodity = c;
        this.maxValue = maxValue;
        // Starts at the cap, so pressing OK right away trades the full allowed amount.
        this.currentValue = maxValue;
        this.tradeMode = mode;
    }

    private void Dismiss()
    {
        gameObject.SetActive(false);
    }

    void CommitBuy()
    {
        game.CommitBuy(commodity, currentValue);
        Dismiss();
    }

    void CommitSell()
    {
        game.CommitSell(commodity, currentValue);
        Dismiss();
    }

    void MakeOrder(){
        // Any mode other than BUY sells.
        if(tradeMode == Mode.BUY){
            CommitBuy();
        }else{
            CommitSell();
        }
    }

    public void OnEnable()
    {
        bannerAds.ShowBanner();
    }

    /// <summary>
    /// Hiding the panel, including through Dismiss, also hides the banner.
    /// </summary>
    public void OnDisable()
    {
        bannerAds.HideBanner();
    }
}
