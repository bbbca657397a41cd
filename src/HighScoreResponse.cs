/// <summary>
/// The score server's answer: the best scores, and this player's best score and rank (0 when the
/// player has no score).
/// </summary>
[System.Serializable]
public class HighScoreResponse
{
    public bool success;
    public RankInfo[] scores;
    public int highest;
    public int rank;
}
