/*
 * Daily showdown result message that reads the level, the leagues and the position from p1–p4. Its
 * read flow shows the reward screen, then a level-up screen when the player was promoted, and
 * finally marks the message read.
 */
using System.Collections;

public class ServerMessage_DailyShowdownEnded : ServerMessage
{
	public int LevelID;
	public int OldLeagueID;
	public int NewLeagueID;
	public int Position;
	public bool Qualified;

	public ServerMessage_DailyShowdownEnded()
	{}

	public ServerMessage_DailyShowdownEnded(Hashtable ht, ZZSpriteData.eZZSprite sprite, bool isShowable = false) : base(ht, sprite, isShowable)
	{
		RewardType = eRewardType.EnduranceReward;
		if (ht != null)
		{
			LevelID = (ht["p1"] != null ? (ht["p1"].ToString()).Int_TryParse() : 0) + GMEndurance.LEVELID_OFFSET;
			OldLeagueID = ht["p2"] != null ? (ht["p2"].ToString()).Int_TryParse() : 0;
			NewLeagueID = ht["p3"] != null ? (ht["p3"].ToString()).Int_TryParse() : 0;
			Position = ht["p4"] != null ? (ht["p4"].ToString()).Int_TryParse() : 0;
			// Promotion means a higher league number: old league 2 and new league 3 counts as
			// qualified, while an equal or lower league does not.
			Qualified = NewLeagueID > OldLeagueID;
		}
	}

	public override IEnumerator OnReadButton()
	{
		yield return GUI_2D.Instance.ShowIE<GUI_GetReward_Endurance>(this);
		if (Qualified)
		{
			yield return GUI_2D.Instance.ShowIE<GUI_Endurance_LevelUp>(LevelID, NewLeagueID);
		}
		yield return Read();
	}
}
