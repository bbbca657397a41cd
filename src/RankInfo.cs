/// <summary>
/// Holds one name and score pair, marked serializable for Unity serialization.
/// </summary>
[System.Serializable]
public class RankInfo
{
    public string name;
    public int score;
}
