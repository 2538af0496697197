/// <summary>
/// Holds a guild badge tied to a guild war event: the constructor fixes its item ID and category
/// and passes a null sell price, and the getters map event and type to sprite indices.
/// </summary>
public class GuildBadgeDatas : ItemDatas {
	//---------------------------------------------------------------------------------------
	// VARIABLES
	//---------------------------------------------------------------------------------------
	public int EventID;
	public int Type;

	//---------------------------------------------------------------------------------------
	// CREATORS
	//---------------------------------------------------------------------------------------

	public GuildBadgeDatas() {
	}

	public GuildBadgeDatas(int specialID,int eventID, int type, bool isAvailable) :
		base(eItemID.guild_badge_warevent,eItemCategory.guildBadge, specialID, null, isAvailable) {

		EventID = eventID;
		Type = type;
	}

	public int GetEventSprite () {
		return GuildWarEventDatas.GetWarSprite(EventID);
	}

	public int GetTypeSprite () {
		// Type 1 gives 4900 and type 3 gives 4902.
		return 4900 + (Type - 1);
	}
}
