/// <summary>
/// Player progress saved as JSON: name, coins, rank and XP.
/// </summary>
[System.Serializable]
public class SaveData
{
    public static SaveData Instance;

    public string PlayerName = "Warlord";
    public int Coins = 1000;
    public Rank CurrentRank = Rank.One;
    public int XP;
}
