/// <summary>
/// Describes one reward entry for a guild war event: a rank, item ID, special ID and amount, which
/// GetReward turns into a DReward through GuildWarEventDatas.
/// </summary>
public class GuildWarEvent_DataReward {
	//---------------------------------------------------------------------------------------
	// VARIABLES
	//---------------------------------------------------------------------------------------
	public int Rank;
	public eItemID ItemID;
	public int SpecialID;
	public int Amount;

	//---------------------------------------------------------------------------------------
	// CREATORS
	//---------------------------------------------------------------------------------------

	public DReward GetReward() {
		return GuildWarEventDatas.GetRewardByItemID(ItemID, SpecialID, Amount);
	}

}
