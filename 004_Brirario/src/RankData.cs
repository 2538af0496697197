/// <summary>
/// One row of a leaderboard (endurance league, friends' scores): who, place (1 is top), score,
/// and the reward that place brings.
/// </summary>
public class RankData
{
	public int userID;
	public int avatarID;
	public bool isMe;
	public int rank;
	public string name;
	public int leagueId;
	public float score;
	public DReward rewards;

	public RankData(int userID, int avatarID, bool isMe, int rank, string name, int leagueId, int score)
	{
		this.userID = userID;
		this.avatarID = avatarID;
		this.isMe = isMe;
		this.rank = rank;
		this.name = name;
		this.leagueId = leagueId;
		this.score = score;
	}

	public int cashReward
	{
		get { return rewards != null ? rewards.GetItemAmount(eItemID.coin) : 0; }
	}

	public int goldReward
	{
		get { return rewards != null ? rewards.GetItemAmount(eItemID.gold) : 0; }
	}

	public string GetScoreString()
	{
		return GetScoreString(score);
	}

	public string GetScoreString(float value)
	{
		return Util.FormatCash((int)value);
	}
}
