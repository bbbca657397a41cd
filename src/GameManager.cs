/*
 * Runs a day-by-day trading game. It wires the scene's buttons, rebuilds the goods and event
 * tables for each new game, and on every day advance it compounds debt, draws a random subset of
 * goods for the market and may fire weighted random events. Market and depot rows ask for buys and
 * sells through a shared trade panel, and confirmations come back through CommitBuy and
 * CommitSell. Health, fame, storage, borrowing and repaying use that same panel as special
 * Commodity tokens, told apart by reference. The last day or zero health ends the game with a
 * summary, and a surviving player's cash minus debt is posted to a score server whose ranking
 * fills the leaderboard, while PlayerPrefs keep the player name and a cross-session game count
 * that paces interstitial ads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;
using System; // need for System.Math
using UnityEngine.SceneManagement;

/// <summary>
/// Holds all game flow and UI glue for one scene. Awake runs initialize, which needs the serialized
/// panels and prefabs and a GameObject named "Next Day Button"; if that lookup returns null, the
/// GetComponent call on it throws.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Game length in days. NextDay lists every good on this day, Buy and CommitBuy refuse
    /// purchases on it, and moving past it starts a new game.
    /// </summary>
    private static int TOTAL_DAYS = 35;
    /// <summary>
    /// PlayerPrefs key for the saved player name; whether it exists at startup decides if the name
    /// dialog is shown.
    /// </summary>
    private static string KEY_PLAYER_NAME = "playerName";
    /// <summary>
    /// PlayerPrefs key for the number of games started across sessions; Reset reads and increments
    /// it to pace ads.
    /// </summary>
    private static string KEY_GAME_CYCLE_COUNT = "gameCycleCount";
    public PlayerState player;
    /// <summary>
    /// Tradable goods, rebuilt by Reset for each game; NextDay samples the day's market from this
    /// list in list order.
    /// </summary>
    private List<Commodity> goodsList;
    /// <summary>
    /// Weighted event tables rebuilt in Reset; NextDay draws at most one event from each table per
    /// day.
    /// </summary>
    private List<GeneralEvent> generalEvents;
    private List<GeneralEvent> healthEvents;
    private List<GeneralEvent> fameEvents;
    public Text currentDayText;

    public GameObject marketContent;
    public GameObject depotContent;
    public GameObject marketCommodityPrefab;
    public GameObject repoCommodityPrefab;
    public GameObject dialog;
    public GameObject inputNameDialog;
    public GameObject leaderboard;
    public GameObject helpMenu;
    public GameObject leaderboardContent;
    public GameObject rankInfoPrefab;

    public GameObject summaryDialog;

    public GameObject nextDayText;
    public GameObject menu;

    public GameObject healthButton;
    public GameObject fameButton;
    public GameObject borrowButton;
    public GameObject repayButton;
    public GameObject repoButton;
    public GameObject tradePanel;

    /// <summary>
    /// Non-trade tokens handed to the trade panel; CommitBuy recognises each one by reference, so
    /// they must be the exact instances created in Reset.
    /// </summary>
    private Commodity healthCommodity;
    private Commodity fameCommodity;
    private Commodity repoCommodity;
    private Commodity borrowCommodity;
    private Commodity repayCommodity;
    /// <summary>
    /// Goods on today's market; Sell and CommitSell treat anything held but absent from this list
    /// as off-market.
    /// </summary>
    private List<Commodity> todayCommodity = new List<Commodity>();


    public BannerAds bannerAds;

    // The score server's base address; the scene points it at the server in use.
    public string scoreServerUrl = "http://203.0.113.10:3000";

    public InterstitialAds interstitialAds;


    /// <summary>
    /// Games started in this session only, unlike the persisted count; Reset needs at least two
    /// before an ad can appear.
    /// </summary>
    int gameCycles =0;

    /// <summary>
    /// Limits borrowing to once per day: a borrow commit sets it and advancing the day clears it.
    /// </summary>
    bool hasBorrowMoneyThisTurn = false;
    /// <summary>
    /// True when no saved name existed at startup, so the first CommitPlayerName starts the first
    /// game.
    /// </summary>
    private bool resetGameAfterChangingName = false;

    /// <summary>
    /// Set once the game-over score post succeeds, so the leaderboard does not post the same score
    /// again; Reset clears it.
    /// </summary>
    private volatile bool scoreSubmitted = false;

    void Awake() {
        initialize();
    }

    /// <summary>
    /// Refreshes the day counter on every GUI event, so the label tracks currentDay without NextDay
    /// touching it.
    /// </summary>
    void OnGUI()
    {
        currentDayText.text = string.Format("第{0}/{1}天",player.currentDay,TOTAL_DAYS);
    }

    /// <summary>
    /// Hooks the day, hospital, charity, loan, repay and storage buttons to their handlers. With a
    /// saved name the game starts at once; without one the name dialog stays open and starting
    /// waits for CommitPlayerName.
    /// </summary>
    private void initialize() {
        Button nextDayBtn = GameObject.Find("Next Day Button").GetComponent<Button>();
        nextDayBtn.onClick.AddListener(NextDay);

        Button healthBtn = healthButton.GetComponent<Button>();
        healthBtn.onClick.AddListener(BuyHealth);

        Button fameBtn = fameButton.GetComponent<Button>();
        fameBtn.onClick.AddListener(BuyFame);

        Button borrowBtn = borrowButton.GetComponent<Button>();
        borrowBtn.onClick.AddListener(BorrowMoney);

        Button repayBtn = repayButton.GetComponent<Button>();
        repayBtn.onClick.AddListener(RepayMoney);

        Button repoBtn = repoButton.GetComponent<Button>();
        repoBtn.onClick.AddListener(BuyRepo);
        

        if (PlayerPrefs.HasKey(KEY_PLAYER_NAME)) {
            player.playerName = PlayerPrefs.GetString(KEY_PLAYER_NAME);
            inputNameDialog.SetActive(false);
            Reset();
        } else {
            resetGameAfterChangingName = true;
            inputNameDialog.SetActive(true);
        }
        // The event dialog's title is set once here; NextDay only clears and appends its messages.
        dialog.GetComponent<Dialog>().SetTitle("北京早报");
    }

    /// <summary>
    /// Advances one day. Pressing the button after dying starts a new game instead. Reset itself
    /// ends by calling this to open day 1, so any state read here must already be reset by then.
    /// </summary>
    void NextDay() {
        if (player.health <= 0) {
            Reset();
            return;
        }
        hasBorrowMoneyThisTurn = false;
        // The day moves first, then debt compounds by the loan rate with the fraction dropped:
        // 5000 at a rate of 1.1 becomes 5500, and 333 becomes 366.
        player.currentDay++;
        // compute the loan interest
        player.debt = (int)(player.debt * player.loanRate);
        // reset health prob for next day.
        healthCommodity.OnNextDay();
        // The special tokens get the same daily refresh as the listed goods.
        fameCommodity.OnNextDay();
        repoCommodity.OnNextDay();

        // Yesterday's messages are cleared so the dialog shows only the events fired today.
        if (dialog.activeSelf)
        {
            dialog.GetComponent<Dialog>().CleanMessages();
            dialog.SetActive(false);
        }
        // remove the old commodities.
        Transform prices =  marketContent.transform;
        // Every market row from the previous day is destroyed before the new rows are built.
        if (prices.childCount > 0)
        {
            for (int i = prices.childCount - 1; i >= 0; i--)
            {
                GameObject.Destroy(prices.GetChild(i).gameObject);
            }
        }

        todayCommodity.Clear();
        //Generate new commodities
        int total = goodsList.Capacity;
        // Integer Random.Range excludes its upper bound, so between half the goods and all of them
        // are listed: with 8 goods, 4 to 8.
        int selectnum = UnityEngine.Random.Range(total/2, total+ 1);
        // On the final day every good is listed, so no holding counts as off-market that day.
        if (player.currentDay == TOTAL_DAYS) {
            selectnum = total;
        }
        // leftToSelect counts picks still owed and totleft counts goods still unvisited. Both
        // must drop together on a pick, and totleft alone on a skip.
        int index = 0;
        int leftToSelect = selectnum;
        int totleft = total;
        while (index < total)
        {
            // generate a random commodity
            float value = UnityEngine.Random.value;
            // Selection sampling: each remaining good is picked with chance leftToSelect/totleft,
            // so exactly selectnum goods are listed, in list order. With total 8 and selectnum 5,
            // the first good has a 5/8 chance; if it is taken, the next has 4/7, otherwise 5/7.
            if (value < ((1.0*leftToSelect)/totleft))
            {
                leftToSelect--;
                totleft--;
                // generateNewCommodity refreshes the good's daily values before building its row;
                // goods skipped today keep the values from the last day they were refreshed.
                generateNewCommodity(goodsList[index]);
                todayCommodity.Add(goodsList[index]);
            }
            else
            {
                totleft--;
            }
            index++;
        }

        // Day 1 is reached right after Reset, so the welcome story appears once per game.
        if (player.currentDay == 1)
        {
            dialog.SetActive(true);
            dialog.GetComponent<Dialog>().AddMessage("快讯，小青年'"+player.playerName+"'孤身一人来到北京，怀揣从村长手里借的2000块，开始了他的发财之旅。这个穷光蛋能在北京活下去吗？");
        }

        // Random events begin on day 4. Each of the four tables is tried on its own, so one day
        // can bring up to four messages: a commodity event with chance 0.3, a general event with
        // chance 0.12, and health and fame events whose chances depend on the player.
        if (player.currentDay > 3)
        {
            // for commodity events.
            if (UnityEngine.Random.value < 0.3) {
                // there will be a commodity event;
                int probIntSum = 0;
                // Commodity events are pooled across all goods listed today. Each event's share is
                // its prob divided by this total, and one uniform draw is walked down through
                // them.
                todayCommodity.ForEach(c => {
                    probIntSum +=c.getProbSum();
                });
                double rnd = UnityEngine.Random.value;
                foreach (Commodity c in todayCommodity)
                {
                    // The inner break only leaves one good's events; this check stops the outer
                    // loop once an event has fired, so at most one commodity event happens per
                    // day.
                    if (rnd < 0)
                    {
                        // break out, only one commodity event will be generated per day;
                        break;
                    }
                    foreach (CommodityEvent e in c.getEvents())
                    {
                        // Example: with a total of 10 and events of prob 7 and 3, a draw of 0.5
                        // goes below zero at the first event (0.5 - 0.7), while 0.8 gets there
                        // only at the second (0.8 - 0.7 - 0.3).
                        rnd -= e.prob*1.0 / probIntSum;
                        if (rnd < 0.0)
                        {
                            // Apply the event immediately,
                            c.Trigger(e);
                            dialog.SetActive(true);
                            dialog.GetComponent<Dialog>().AddMessage(e.message);
                            break;
                        }
                    }
                }
            }

            // general event generator
            if (UnityEngine.Random.value < 0.12)
            {
                // Same weighted walk over the general table, whose total is the sum of each
                // event's prob.
                int probIntSum = 0;
                generalEvents.ForEach(c => {
                    probIntSum += c.prob;
                }); 
                double rnd = UnityEngine.Random.value;
                foreach (GeneralEvent e in generalEvents)
                {
                    rnd -= e.prob * 1.0 / probIntSum;
                    if (rnd < 0.0)
                    {
                        // Apply the event immediately,
                        player.TriggerGeneralEvent(e);
                        dialog.SetActive(true);
                        dialog.GetComponent<Dialog>().AddMessage(e.message);
                        break;
                    }
                }

            }

            // health event trigger.
            // Trigger health event if the probability is true
            if (0.3 - player.health*1.0/60.0 > UnityEngine.Random.value)
            {
                // Health events fire with chance 0.3 - health/60, so only when health is below 18:
                // at 6 health the chance is 0.2, and at 0 it is 0.3.
                int probIntSum = 0;
                healthEvents.ForEach(c => {
                    probIntSum += c.prob;
                });
                double rnd = UnityEngine.Random.value;
                foreach (GeneralEvent e in healthEvents)
                {
                    rnd -= e.prob * 1.0 / probIntSum;
                    if (rnd <= 0.0)
                    {
                        // Apply the event immediately,
                        player.TriggerGeneralEvent(e);
                        dialog.SetActive(true);
                        dialog.GetComponent<Dialog>().AddMessage(e.message);
                        break;
                    }
                }

            }
            // fame event trigger.
            if (player.fame < 0 && Math.Log10(-player.fame) / 1.5 > UnityEngine.Random.value) {
                // Fame events need negative fame, and their chance is log10(-fame)/1.5: fame -1
                // gives 0, -10 gives about 0.67, and about -32 or lower makes the event certain.
                int probIntSum = 0;
                fameEvents.ForEach(c => {
                    probIntSum += c.prob;
                }); 
                double rnd = UnityEngine.Random.value;
                foreach (GeneralEvent e in fameEvents)
                {
                    rnd -= e.prob * 1.0 / probIntSum;
                    if (rnd <= 0.0)
                    {
                        // Apply the event immediately,
                        player.TriggerGeneralEvent(e);
                        dialog.SetActive(true);
                        dialog.GetComponent<Dialog>().AddMessage(e.message);
                        break;
                    }
                }
            }

        }



        // The final day ends the game right after its events. A day beyond it means next was
        // pressed again after the summary, which starts a new game.
        if (player.currentDay == TOTAL_DAYS)
        {
            dialog.SetActive(true);
            dialog.GetComponent<Dialog>().AddMessage("今天是来北京最后一天了，系统帮俺卖掉了所有的货物。");
            GameOver();
        } else if (player.currentDay > TOTAL_DAYS)
        {
            Reset();
        }
        // Death is checked after the events, because a general, health or fame event can push
        // health to zero or below.
        if (player.health <= 0)
        {
            dialog.SetActive(true);
            dialog.GetComponent<Dialog>().AddMessage("北漂小青年来京做生意，不仅钱没挣着，人还没了。被路人发现暴毙在街头，太惨了。");
            GameOver();
        }
    }

    /// <summary>
    /// Ends a game. CleanRepo liquidates holdings and clears the depot before net worth is taken,
    /// the next-day button is relabelled, and a summary built from the fame, health and wealth
    /// bands is shown.
    /// </summary>
    void GameOver() {
        CleanRepo();
        nextDayText.GetComponent<Text>().text = "下一局";

        // Calculate show the summary.
        summaryDialog.SetActive(true);
        summaryDialog.GetComponent<Dialog>().CleanMessages();
        // Net worth is cash minus debt after the liquidation above; 120000 cash and 20000 debt
        // give 100000, which falls in getTitle's band from 80 thousand to 300 thousand.
        int networth = player.cash - player.debt;
        string info = FamePrefix(player.fame) + ',' + HealthPrefix(player.health) + ',' + getTitle(networth);
        string summary;
        if (player.health > 0) {
            summary = "快讯！北漂小青年来北京漂泊" +TOTAL_DAYS + "天，一共挣了" + networth +"元。"+ FinalComment(networth)+"\n获得称号:\n" + info + "。\n看一看富豪榜吗？";
        } else {
            summary = "快讯！小青年来北京漂泊"+player.currentDay + "天，惨死街头。死者的现金、货物都被村长拿走了，村长还说早知道不借钱给这个二愣子了。"
                +"\n获得称号:\n" + info + "。\n看一看富豪榜吗？";
        }
        
        summaryDialog.GetComponent<Dialog>().AddMessage(summary);
        if (player.health > 0)
        {
            // Only a player who survived sends a score on game over. The leaderboard button sends
            // it through SubmitAndGetHighScore only if this one did not get through.
            StartCoroutine(SubmitScore());
        }
    }

    /// <summary>
    /// Picks a closing remark by net-worth bands checked in ascending order, so the first bound the
    /// value is under wins: 250000 passes the 80 thousand test and stops at the 300 thousand one.
    /// </summary>
    string FinalComment(int networth)
    {
        if (networth < 0)
        {
            return "村长说：你小子除了亏钱还能干什么！把老家宅基地给老子抵债！";
        }
        if (networth < 80*1000) {
            return "村长说：你小子还可以啊，能挣点钱。下次可以考虑再给你机会表现表现。";
        }
        if (networth < 300*1000) {
            return "村长说：不错不错，我这还有个赚钱机，咱们捞一票！";
        }
        if (networth < 900*1000) {
            return "村长说：你是村里年轻人的表率，回头给你宣传宣传";
        }
        if (networth < 2*1000*1000) {
            return "村长说：老板呀，咱们说起来也是老朋友了，没事多聚聚。";
        }
        if (networth < 5 * 1000 * 1000) {
            return "村长说："+ player.playerName+"，说起来咱们也是本家。都是一家人！";
        }
        return "村长说：大爷，看有啥小的能帮助您的不？";
    }

    /// <summary>
    /// Posts the net worth and a non-empty name as form fields to the submit path. Only success
    /// sets scoreSubmitted, so a failed post can be retried from the leaderboard.
    /// </summary>
    IEnumerator SubmitScore() {
        WWWForm form = new WWWForm();
        form.AddField("score", (player.cash-player.debt).ToString());
        form.AddField("name", GetPlayerNameSafely());

        using UnityWebRequest request = UnityWebRequest.Post(scoreServerUrl + "/submitScore", form);
        // The coroutine resumes here once the request finishes; the using declaration disposes the
        // request when the coroutine ends.
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log("error : " + request.error);
        }
        else
        {
            scoreSubmitted = true;

            Debug.Log("response : " + request.downloadHandler.text);
        }

    }

    /// <summary>
    /// Same post as SubmitScore, but on success it goes on to fetch the leaderboard so the fresh
    /// score is included; it does not set scoreSubmitted.
    /// </summary>
    IEnumerator SubmitAndGetHighScore()
    {
        WWWForm form = new WWWForm();
        form.AddField("score", (player.cash - player.debt).ToString());
        form.AddField("name", GetPlayerNameSafely());

        using UnityWebRequest request = UnityWebRequest.Post(scoreServerUrl + "/submitScore", form);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log("error : " + request.error);
        }
        else
        {
            StartCoroutine(GetHighScores());
        }

    }

    /// <summary>
    /// Falls back to a fixed name when the player name is null or empty, so every post carries a
    /// non-empty name field.
    /// </summary>
    String GetPlayerNameSafely() {
        string name = player.playerName;
        if (string.IsNullOrEmpty(name))
        {
            name = "不知名的小北漂";
        }
        return name;
    }

    /// <summary>
    /// Asks the server for the top scores, posting the player name with the request, and fills the
    /// leaderboard only when the parsed response reports success.
    /// </summary>
    IEnumerator GetHighScores()
    {
        WWWForm form = new WWWForm();
        form.AddField("name", GetPlayerNameSafely());
        using UnityWebRequest request = UnityWebRequest.Post(scoreServerUrl + "/highScores", form);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log("high scores error : " + request.error);
        }
        else
        {
            // The raw body is decoded as UTF-8 before JSON parsing so that non-ASCII names come
            // through intact.
            string json = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);
            Debug.Log("response : " + json);

            // JsonUtility fills HighScoreResponse by field name; fields absent from the body keep
            // their default values.
            HighScoreResponse response = JsonUtility.FromJson<HighScoreResponse>(json);
            if (response.success) {
                ShowHighScores(response.scores);
                ShowMyRank(response.scores, response.highest, response.rank);
            }
        }

    }

    /// <summary>
    /// Rebuilds the ranking rows from scratch. It does nothing if the list is missing or if the
    /// leaderboard was closed before the response arrived.
    /// </summary>
    private void ShowHighScores(RankInfo[] list) {
        Debug.Log("show high scores");
        if (list == null)
        {
            return;
        }
        if (!leaderboard.activeSelf)
        {
            return;
        }
        Transform rows = leaderboardContent.transform;
        if (rows.childCount > 0)
        {
            for (int i = rows.childCount - 1; i >= 0; i--)
            {
                GameObject.Destroy(rows.GetChild(i).gameObject);
            }
        }

        RectTransform contentTransform = leaderboard.transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
        RectTransform prefab = (RectTransform)rankInfoPrefab.transform;
        // The scroll content is sized for one row more than the list, so 10 entries with a 40-unit
        // prefab row make it 440 units tall.
        contentTransform.sizeDelta = new Vector2(prefab.sizeDelta[0], prefab.sizeDelta[1] * (1 + list.Length));
        
        int count = 0;
        foreach (RankInfo pair in list) {
            GameObject newInfo = Instantiate(rankInfoPrefab, rows);
            newInfo.SetActive(true);
            // Ranks are the 1-based positions in the list as received.
            newInfo.transform.Find("Content/Rank").GetComponent<Text>().text = (++count)+"";
            newInfo.transform.Find("Content/Name").GetComponent<Text>().text = pair.name;
            newInfo.transform.Find("Content/Assets").GetComponent<Text>().text = pair.score + "";

            // Even-numbered rows get the tinted background and odd rows white, which gives
            // alternating stripes.
            newInfo.transform.Find("Background").GetComponent<Image>().color = count % 2 == 0 ? new Color32(0xE0, 0xD5, 0xA2, 100): new Color32(0xFF, 0xFF, 0xFF, 100);
        }
    }

    /// <summary>
    /// Shows the player's own row. A rank of 0 means the server has no score for them. Otherwise
    /// the server's rank is shown, unless the player's name appears in the returned list, in which
    /// case its 1-based position there is used instead.
    /// </summary>
    private void ShowMyRank(RankInfo[] list, int highest, int rank) {
        if (rank == 0)
        {
            leaderboard.transform.Find("MyBestRecord/Content/Rank").GetComponent<Text>().text = "?";
            leaderboard.transform.Find("MyBestRecord/Content/Assets").GetComponent<Text>().text = "没有成绩";
            return;
        }
        int myrank = rank;
        if (list != null)
        {
            int count = 0;
            foreach (RankInfo pair in list)
            {
                count++;
                if (pair.name.Equals(player.playerName))
                {
                    myrank = count;
                    break;
                }
            }
        }

        leaderboard.transform.Find("MyBestRecord/Content/Rank").GetComponent<Text>().text = myrank+ "";
        leaderboard.transform.Find("MyBestRecord/Content/Assets").GetComponent<Text>().text = highest + "";
    }

    /// <summary>
    /// Summary dialog button: closes the summary and opens the leaderboard, asking it to submit
    /// this game's score.
    /// </summary>
    public void SubmitMyScore() {
        summaryDialog.SetActive(false);
        LeaderBoard(true);
    }

    public void DismissSummaryDialog()
    {
        summaryDialog.SetActive(false);
    }

    public void DismissLearderBoard()
    {
        leaderboard.SetActive(false);
    }

    public void ToggleMenu() {
        menu.SetActive(!menu.activeSelf);
    }

    public void DismissMenu() {
        menu.SetActive(false);
    }

    /// <summary>
    /// Starts a new game from the menu; ToggleMenu then closes the menu it was opened from.
    /// </summary>
    public void Restart() {
        Reset();
        ToggleMenu();
    }

    /// <summary>
    /// Opens the leaderboard with placeholder text while loading. It submits first only when asked
    /// to, the game-over post has not succeeded and the player is alive; every other case just
    /// fetches the list.
    /// </summary>
    public void LeaderBoard(bool submitMyScore) {
        DismissMenu();
        leaderboard.SetActive(true);
        leaderboard.transform.Find("MyBestRecord/Content/Name").GetComponent<Text>().text = player.playerName;
        leaderboard.transform.Find("MyBestRecord/Content/Rank").GetComponent<Text>().text = "...";
        leaderboard.transform.Find("MyBestRecord/Content/Assets").GetComponent<Text>().text = "加载中...";

        if (submitMyScore && !scoreSubmitted && player.health > 0)
        {
            StartCoroutine(SubmitAndGetHighScore());
        }
        else
        {
            StartCoroutine(GetHighScores());
        }
    }

    /// <summary>
    /// Opened from the menu, so ToggleMenu closes it; the input field is prefilled with the saved
    /// name.
    /// </summary>
    public void ChangeName() {
        ToggleMenu();
        inputNameDialog.SetActive(true);
        GameObject inputField = inputNameDialog.transform.Find("InputField").gameObject;
        InputField input = inputField.GetComponent<InputField>();
        input.text = PlayerPrefs.GetString(KEY_PLAYER_NAME);
    }

    public void Help() {
        DismissMenu();
        helpMenu.SetActive(true);
    }

    public void DismissHelpMenu() {
        helpMenu.SetActive(false);
    }

    /// <summary>
    /// Saves the typed name, or a random one when the field is empty, to PlayerPrefs and to the
    /// player. Only the first commit after a nameless start begins a game; later renames keep the
    /// current game.
    /// </summary>
    public void CommitPlayerName() {
        GameObject inputField = inputNameDialog.transform.Find("InputField").gameObject;
        InputField input = inputField.GetComponent<InputField>();
        string inputName = input.text;
        if (string.IsNullOrEmpty(inputName))
        {
            inputName = getRandomName();
        }
        // save the name to disk
        PlayerPrefs.SetString(KEY_PLAYER_NAME, inputName);
        player.playerName = inputName;
        inputNameDialog.SetActive(false);

        if (resetGameAfterChangingName) {
            resetGameAfterChangingName = false;
            Reset();
        }
    }



    /// <summary>
    /// Builds a fallback name from one random pick in the list plus a number from 0 to 999, since
    /// integer Random.Range excludes its upper bound.
    /// </summary>
    public string getRandomName() {
        List<string> names = new List<string> { "狗剩", "二蛋", "大壮", "富贵", "旺财", "铁柱", "麻子", "大宝", "虎娃", "建军", "龙大", "存金", "勺子", "墩子", "粪叉","傻子" };
        string name = names[UnityEngine.Random.Range(0, names.Count)];
        // add random num at the end
        name += UnityEngine.Random.Range(0, 1000);
        return name;
    }


    /***
     * Return the networth title given the networth.
     * */
    string getTitle(int networth) {
        // Bands are checked from the lowest net worth upward, so each return covers the range
        // between the previous bound and its own: -5000 gets the second band, and exactly 80000
        // gets the fourth.
        if (networth < -80000)
        {
            return "萌萌新手！(评价H)";
        }
        if (networth < 0)
        {
            return "低保人士(评价G)";
        }
        if (networth < 80000)
        {
            return "小康人士(评价F)";
        }
        if (networth < 300 * 1000)
        {
            return "聪明才子(评价E)";
        }
        if (networth < 900 * 1000)
        {
            return "成功人士(评价D)";
        }
        if (networth < 20 * 1000 * 1000)
        {
            return "大土豪(评价C)";
        }
        if (networth < 50 * 1000 * 1000)
        {
            return "生意大亨(评价B)";
        }
        return "全国首富(评价A)";
    }

    /// <summary>
    /// Health bands are ten wide. Zero or below has its own case, and 90 or more, including values
    /// over 100, gets the top band.
    /// </summary>
    string HealthPrefix(int health)
    {
        if (health <= 0) {
            return "已经升天的";
        }
        if (health < 10)
        {
            return "濒临死亡的";
        }
        if (health < 20)
        {
            return "极度虚弱的";
        }
        if (health < 30)
        {
            return "伤势严重的";
        }
        if (health < 40)
        {
            return "一瘸一拐的";
        }
        if (health < 50)
        {
            return "身体虚弱的";
        }
        if (health < 60)
        {
            return "健健康康的";
        }
        if (health < 70)
        {
            return "精神饱满的";
        }
        if (health < 80)
        {
            return "活蹦乱跳的";
        }
        if (health < 90)
        {
            return "力大强壮的";
        }
        return "生龙活虎的";
       
    }

    /// <summary>
    /// Fame bands are ten wide, except that the third takes 0 to 10 inclusive, so fame 10 falls
    /// there and 11 starts the next band; anything under -30 or at 90 and above gets the extreme
    /// labels.
    /// </summary>
    string FamePrefix(int fame)
    {
        if (fame < -30)
        {
            return "臭名昭著的";
        }
        if (fame < 0)
        {
            return "令人厌恶的";
        }
        if (fame <= 10)
        {
            return "默默无闻的";
        }
        if (fame < 20)
        {
            return "小有名气的";
        }
        if (fame < 30)
        {
            return "略有小成的";
        }
        if (fame < 40)
        {
            return "轰动全市的";
        }
        if (fame < 50)
        {
            return "声名远扬的";
        }
        if (fame < 60)
        {
            return "轰动全国的";
        }
        if (fame < 70)
        {
            return "德高望重的";
        }
        if (fame < 80)
        {
            return "家喻户晓的";
        }
        if (fame < 90)
        {
            return "全球闻名的";
        }
        return "历史罕见的";

    }

    /// <summary>
    /// Called only for goods picked into today's market; the row is parented under marketContent,
    /// which NextDay clears each day.
    /// </summary>
    void generateNewCommodity(Commodity item)
    {
        item.OnNextDay();
        // put the instantialization in the end to make sure the commodity is ready;
        GameObject commodity = Instantiate(marketCommodityPrefab, marketContent.transform);
        commodity.SetActive(true);
        commodity.GetComponent<MarketCommodity>().bind(item);
    }

    /// <summary>
    /// Starts a new game with fresh goods and event tables, so anything c.Trigger changed last game
    /// is dropped. It also creates fresh special tokens, clears the dialogs and depot, resets the
    /// player and opens day 1 through NextDay. It is called from startup, the name dialog, the
    /// menu, and NextDay after death or past the last day.
    /// </summary>
    void Reset() {
        // Initialize all commodities.
        gameCycles++;
        goodsList = new List<Commodity> {
            new Commodity("茶叶蛋", 4, 35, 0.0f, new CommodityEvent("台湾脑洞大电视台说：“大陆人吃不起茶叶蛋。”一时间茶叶蛋成了炫富标志，千金难买茶叶蛋。",
            7.0, 2, 10), new CommodityEvent("美女阿凤姐代言茶叶蛋，大家看到茶叶蛋就没有食欲，堆积大量蛋卖不出去。",
            0.3,  2, 10)),

            new Commodity("仿LV包", 40, 280,  0.0f, new CommodityEvent("《时尚女郎》周报：“朝鲜某雪主使用LV包，引领时尚新潮流。”包包被抢购一空。",
            4.0, 2, 10), new CommodityEvent("市场上到处都是香港走私的仿LV包，已经卖出了白菜价。",
            0.2,2, 10)),

            new Commodity("假发票", 200, 650,  0.1f, new CommodityEvent("工商局严厉管理打击倒卖假发票行为。市场上几乎没人敢卖，假发票供不应求！",
            3.0, 2, 10), new CommodityEvent("饭店给顾客打折不开发票，市场上大量发票没人要",
            0.3,  2, 20)),

            new Commodity("黄金", 300, 480, 0.0f, new CommodityEvent("中国大妈大量买入黄金，黄金价格飙升！",
            3.0,  3, 18), new CommodityEvent("国际巨头共同做多黄金，金价涨的比房价还快！",
            5.0, 3, 12), new CommodityEvent("某朗普想要对朝鲜发动军事行动，资本家恐慌，金价飞涨",
            7.0,  3, 6)),

            
            new Commodity("井空写真", 850, 1290, 0.25f, new CommodityEvent("井空写真具有提神醒脑，增加兴奋度的功能。被考前熬夜复习的男大学生疯狂购买。",
            3.0,  1, 10), new CommodityEvent("某榴社区被封，井空写真种子可以在淘宝上卖天价。",
            4.0,  1, 5)),

            new Commodity("山寨爱疯", 2500, 5450,  0.0f, new CommodityEvent("新版山寨爱疯手机推出。果粉熬夜排队买，爱疯供不应求。",
            3.0,  2, 10), new CommodityEvent("山寨爱疯手机经常丢失信号，还不如砖头糯鸡鸭，价格狂降。",
            0.4, 2, 10)),

            new Commodity("地沟油", 6500, 12800,  0.7f, new CommodityEvent("叫兽说科学处理过的地沟油吃了增强身体抵抗力、包治百病。",
            2.0,  1, 10), new CommodityEvent("用地沟油炸出的鸡翅味道超过肯它基，各大饭店纷纷狂购。",
            4.0, 1, 10)),

            new Commodity("特斯拉", 15000, 18500,  0.0f, new CommodityEvent("《日人民报》大力夸赞新能源汽车特斯拉，该车收到有钱人追捧，价格飙升。",
            5.0,  1, 5), new CommodityEvent("记者\"刘尼玛\"报道特斯拉汽车电池突然爆炸，3人受伤。于是没人敢买。大量特斯拉汽车卖不出去。",
            0.5,  2, 10)),
        };
        // Every good gets one refresh now, so its values are set even before it first appears on a
        // market.
        goodsList.ForEach(i =>
        {
            i.OnNextDay(); // init the max values;
        });
        // These tokens never appear on the market; they carry the price that BuyHealth, BuyFame
        // and BuyRepo divide cash by, and NextDay refreshes them daily.
        healthCommodity = new Commodity("health", 300, 10,0.0f, null);
        fameCommodity = new Commodity("fame", 200, 20, 0.0f, null);
        repoCommodity = new Commodity("repo", 100, 10,0.0f, null);

        // Borrow and repay use their tokens only as markers; CommitBuy moves the chosen amount of
        // money directly.
        borrowCommodity = new Commodity("borrow", 0, 0,0.0f, null);
        repayCommodity = new Commodity("repay", 0, 0,0.0f, null);

        // NextDay turns each event's prob into a share of its own table's total, so weights are
        // relative within one table only.
        generalEvents = new List<GeneralEvent> {
            new GeneralEvent("快讯， 北漂小青年扶天安门前倒地的老人，结果是碰瓷的，被讹了钱，但是他的精神还是值得表扬的(资产-5%，名声+5）。",
            0, 5,-0.05,0,8),

            new GeneralEvent("小青年勇敢地救起跳入什刹海的女孩，救人上岸发现衣服钱包被偷了，还感冒了。但是CCAV报道了救人的事迹，被评为见义勇为（-10%资产，-10健康，+15名声）。",
            -10, 15,-0.10,0,3),

            new GeneralEvent("路过北京西火车站，在广场坐了一会。突然被一群蒙面暴徒暴打，严重受伤。（-30健康）",
            -30, 0, 0,0, 3),
            new GeneralEvent("小青年为社会做贡献，无偿献血！（-2健康，+2名声）",
            -2, 2, 0,0, 10),
            new GeneralEvent("小青年坐10号线看到没有脚的乞丐，怜悯他给了他点钱。乞丐嫌少，站起来踢了小青年一脚（-1%资产）",
            0, 0, -0.01,0, 10),

            new GeneralEvent("小青年吸了太多的雾霾，脑子有点不清醒。去医院看病钱包被偷了。（-10健康，-8%资产）",
             -10, 0, -0.08,0, 3),

            new GeneralEvent("小青年去中关村买手机用，买回来发现被掉包成玩具手机了，白白亏了好多钱（-5%资产）",
             0, 0, -0.05,0, 10),

        };

        healthEvents = new List<GeneralEvent> {
            new GeneralEvent("身体不舒服，也不知道哪里出了问题。喝点热水估计就好了。",
            0, 0,0,0,15),
                new GeneralEvent("今天竟然咳血出来了，吃不下饭，看起来有点严重。(-5健康）",
            -5, 0, 0,0, 15),

                new GeneralEvent("身体越发虚弱了，东西都看不清楚。一头栽倒在路边，被好心的行人送到医院抢救，还好没死（+10健康，-50%总资产，心疼死了）",
            10, 0, -0.5,0,  5),
        };

        fameEvents = new List<GeneralEvent> {
            new GeneralEvent("俺卖违禁品被人骂了，很郁闷。（-3健康）",
            -1, 0, 0,0,5),

                new GeneralEvent("俺的现在名声恶劣，被人扔了臭鸡蛋（-8健康）。",
            -5, 0, 0,0, 25),

                new GeneralEvent("俺的倒卖违禁品，被受害者家人追上门暴打（-20健康）",
            -20, 0, 0,0,  15),

                new GeneralEvent("俺的名声太差了，被工商局盯上了，被要求补缴了税和罚款，一共20%的资产，好心疼。",
            0, 0, -0.2,0,  5),
        };
        // Each 3 cycles shows the ads.
        int count = PlayerPrefs.GetInt(KEY_GAME_CYCLE_COUNT,0);
        // The persisted game count goes up by one on every Reset, across sessions.
        PlayerPrefs.SetInt(KEY_GAME_CYCLE_COUNT, ++count);
        scoreSubmitted = false;
        summaryDialog.SetActive(false);
        tradePanel.SetActive(false);
        // The depot is liquidated and cleared before player.Reset, and NextDay runs last because
        // it opens day 1 from the reset player state.
        CleanRepo();
        player.Reset(); //reset cash and debt
        nextDayText.GetComponent<Text>().text = "下一天";
        NextDay();

        // Ads need a second game in this session and a persisted count that is a multiple of 3. A
        // session's first Reset never shows one, and across later games with counts 5, 6 and 7
        // only 6 does.
        bool showads = (gameCycles >= 2 && count >= 3 && ( count % 3 == 0));
        if (showads)
        {
            interstitialAds.ShowAdsIfLoaded();
        }
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers see the current game's goods.
    /// </summary>
    public List<Commodity> GetCommodities() {
        return goodsList;
    }

    /// <summary>
    /// Sells everything the player holds through player.SellAll and destroys every depot row, so
    /// holdings and their UI empty together.
    /// </summary>
    private void CleanRepo() {
        // clean original repo
        player.SellAll();
        Transform depot = depotContent.transform;
        if (depot.childCount > 0)
        {
            for (int i = depot.childCount - 1; i >= 0; i--)
            {
                GameObject.Destroy(depot.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Opens the buy panel for a market good. The cap is the number of whole units cash covers, cut
    /// to the free storage: with 1000 cash, price 35 and 10 free slots, 28 is cut to 10 and the
    /// nearly-full hint is added.
    /// </summary>
    public void Buy(Commodity commodity) {
        if (player.currentDay == TOTAL_DAYS)
        {
            // 最后一天不能买
            return;
        }
        tradePanel.SetActive(true);
        TradePanel panel = tradePanel.GetComponent<TradePanel>();
        int maxBuy = player.cash / commodity.price;
        string message = string.Empty;
        if (player.RemainRepoSize() < maxBuy) {
            maxBuy = player.RemainRepoSize();
            if (player.RemainRepoSize() > 0)
            {
                message = "（仓库要满了，是不是扩大一下容量）";
            }
            else if (player.RemainRepoSize() == 0)
            {
                message = "（仓库满了，塞不下更多东西了）";
            }
            
        }
        panel.SetTitle(String.Format("俺要买一点{0}", commodity.label));
        panel.SetMessage(String.Format("最多可以买{0}个"+ message, maxBuy));
        panel.Trade(commodity, maxBuy, TradePanel.Mode.BUY);
    }

    public void CommitBuy(Commodity commodity, int number) {
        // Zero quantities do nothing, and nothing can be bought on the final day, matching Buy.
        if (number == 0 || player.currentDay == TOTAL_DAYS)
        {
            return;
        }

        // Special tokens are matched by reference before any market good. Health, fame and storage
        // each cost the token's price times the number, and each raises its stat by that number.
        if (commodity == healthCommodity)
        {
            player.cash -= healthCommodity.price * number;
            player.health += number;
        }
        else if (commodity == fameCommodity) {
            player.cash -= fameCommodity.price * number;
            player.fame += number;
        }
        else if (commodity == repoCommodity)
        {
            player.cash -= repoCommodity.price * number;
            player.maxRepoSize += number;
        }
        else if (commodity == borrowCommodity)
        {
            hasBorrowMoneyThisTurn = true;
            player.cash += number;
            player.debt += number;
            // Each borrow raises the daily rate by 0.05, so a rate of 1.10 becomes 1.15 and later
            // days compound faster.
            player.loanRate += 0.05f;
        }
        else if (commodity == repayCommodity)
        {
            player.cash -= number;
            player.debt -= number;
        }
        else
        {
            // The first purchase of a good creates its depot row; later purchases only add to the
            // held amount through player.Buy.
            if (!player.Has(commodity)) {
                player.Create(repoCommodityPrefab, depotContent.transform, commodity);
            }
            player.Buy(commodity, number);
        }
    }

    /// <summary>
    /// Opens the sell panel for a held good, up to the caller's count; the title warns when the
    /// good is not on today's market.
    /// </summary>
    public void Sell(Commodity commodity, int maxCount) {
        tradePanel.SetActive(true);
        TradePanel panel = tradePanel.GetComponent<TradePanel>();
        if (todayCommodity.Contains(commodity))
        {
            panel.SetTitle(String.Format("是时候卖{0}了", commodity.label));
        }else{
            panel.SetTitle(String.Format("好像没人做{0}的生意，只能半价甩卖了", commodity.label));
        }
        panel.SetMessage(String.Format("手里一共{0}个可以卖", maxCount));
        panel.Trade(commodity, maxCount, TradePanel.Mode.SELL);
    }

    public void CommitSell(Commodity commodity,int number) {
        if (number == 0)
        {
            return;
        }
        // The last argument is true when the good is off today's market, which the panel title
        // describes as a half-price sale.
        player.Sell(commodity,number, !todayCommodity.Contains(commodity));
        // compute the changes in losing fame.
        int fameLoss = (int) Math.Ceiling(number * commodity.fameEffect);
        if (fameLoss >= 1) {
            player.fame -= fameLoss;
            dialog.SetActive(true);
            dialog.GetComponent<Dialog>().AddMessage(string.Format("倒卖{0}危害社会，俺的名声降低了{1}点", commodity.label, fameLoss));
        }
    }

    /// <summary>
    /// Opens the loan panel, with the title showing the rate as a daily percent, so 1.1 reads as
    /// about 10. Three checks can refuse: assets minus debt below -10000, fame under 15, or having
    /// borrowed today. The last check replaces any earlier reasons instead of adding to them.
    /// </summary>
    public void BorrowMoney() {

        tradePanel.SetActive(true);
        TradePanel panel = tradePanel.GetComponent<TradePanel>();
        panel.SetTitle(String.Format("发现了好的生意机会，急需用钱。\n当前欠款利率：{0}%/每天。", (player.loanRate - 1)*100));
        int netCash = player.GetAssets() - player.debt;
        int limit = 0;
        string message = string.Empty;
        if (netCash < -10000)
        {
            message += "您的净资产低于负1万元，不符合我们的贷款资格。";
            limit = 0;
        }
        if (player.fame < 15) {
            message += "您名声太低，银行不能随便贷款，请提高自己的名声(>= 15)";
            limit = 0;
        }
        if (hasBorrowMoneyThisTurn) {
            message = "您今天已经借过钱了，明天再来吧。";
            limit =  0;
        }
        if (!string.IsNullOrEmpty(message)) {
            limit = 0;
            panel.SetMessage(message);
        } else {
            // The limit grows with fame above 14 and with the day: fame 20 on day 5 allows 6 ×
            // 1000 × 5 = 30000.
            limit =  (player.fame - 14)  * 1000 * player.currentDay;
            panel.SetMessage(String.Format("最多可以贷款{0}。每次借款成功之后，贷款利率会增加5%。", limit));
        }
        panel.Trade(borrowCommodity,limit, TradePanel.Mode.BUY);
    }

    /// <summary>
    /// The repay limit is the smaller of debt and cash, so the panel never offers more than is owed
    /// or more than is in hand.
    /// </summary>
    public void RepayMoney()
    {
        tradePanel.SetActive(true);
        TradePanel panel = tradePanel.GetComponent<TradePanel>();

        int  limit = player.debt;
        if (player.cash < limit)
        {
            limit = player.cash;
        }

        panel.SetTitle("哈哈，发财了，之前的欠款可以先还着");
        panel.SetMessage("还多少钱呢？");
        panel.Trade(repayCommodity, limit, TradePanel.Mode.BUY);
    }

    public void BuyRepo()
    {
        tradePanel.SetActive(true);
        TradePanel panel = tradePanel.GetComponent<TradePanel>();
        // Storage units cost the token's price each; the panel opens even when none are
        // affordable, with a limit of 0.
        int count = player.cash / repoCommodity.price;
        panel.SetTitle("做生意发大财，需要大的仓库！");
        if (count == 0)
        {
            panel.SetMessage("买仓库也是要花很多钱的，你还是回去出租屋把。");
        } else {
            panel.SetMessage(String.Format("最多可以购买{0}仓库容量，{1}元一点容量", count, repoCommodity.price));
        }
        panel.Trade(repoCommodity,count, TradePanel.Mode.BUY);
    }

    public void BuyHealth() {
        tradePanel.SetActive(true);
        TradePanel panel = tradePanel.GetComponent<TradePanel>();
        // Treatment is capped at what cash covers and at the room left below 100: with 85 health,
        // 9000 cash and a price of 300, 30 affordable points are cut to 15.
        int count = player.cash / healthCommodity.price;
        if (count > 100 - player.health)
        {
            count = 100 - player.health;
        }
        panel.SetTitle("俺最近感觉身体不太舒服，来医院看一下");
        if (count == 0)
        {
            panel.SetMessage("哪里来的叫花子，一边去。医院好多人等着看病呢，没钱快走。");
        } else if (player.cash > 100000) {
            panel.SetMessage(String.Format("欢迎老板来光临本院做VIP医疗服务，您最多可以治疗{0}健康值，只需要{1}元就可以治疗一点", count, healthCommodity.price));
        } else {
            panel.SetMessage(String.Format("最多可以治疗{0}健康值，{1}块钱一点", count, healthCommodity.price));
        }
        panel.Trade(healthCommodity,count, TradePanel.Mode.BUY);
    }

    /// <summary>
    /// Same scheme as BuyHealth, applied to fame. Since fame can be negative, the room below 100
    /// can exceed 100, for example 130 at -30 fame.
    /// </summary>
    public void BuyFame() {
        tradePanel.SetActive(true);
        TradePanel panel = tradePanel.GetComponent<TradePanel>();
        int count = player.cash / fameCommodity.price;
        if (count > 100 - player.fame) { 
            count = 100 - player.fame;
        }
        panel.SetTitle("最近干的坏事有点多，看能不能捐点钱改善一下俺的名声");
        if (count == 0)
        {
            panel.SetMessage("没钱还想做慈善？哪凉快哪呆着去吧！");
        }
        else if (player.cash > 100000)
        {
            panel.SetMessage(String.Format("欢迎慈善专家继续帮助穷苦的人们，您最多可以获得{0}名声，只需要捐款{1}元就可以获得一点", count, fameCommodity.price));
        }
        else
        {
            panel.SetMessage(String.Format("最多可以获得{0}名声，{1}块钱一点", count, fameCommodity.price));
        }
        panel.Trade(fameCommodity, count, TradePanel.Mode.BUY);
    }

}
