/// <summary>
/// Holds a guild war item whose effect is the float Value given at construction. The base receives
/// the guild war category and sell price, while the buy price and a read-only prestige requirement
/// are stored here.
/// </summary>
public class GuildWarItemDatas : ItemDatas {
	//---------------------------------------------------------------------------------------
	// VARIABLES
	//---------------------------------------------------------------------------------------
	public float Value;
	public readonly int PrestigeRequirement;


	//---------------------------------------------------------------------------------------
	// CREATORS
	//---------------------------------------------------------------------------------------

	public GuildWarItemDatas(eItemID itemID, int specialID,DReward sellPrice, DReward buyPrice , bool isAvailable, float value, int prestigeRequirement) :
		base(itemID, eItemCategory.guildWarItem, specialID, sellPrice, isAvailable) {
		
		Value = value;
		PrestigeRequirement = prestigeRequirement;
		BuyPrice = buyPrice;
	}
	/// <summary>
	/// Returns the stored Value as it is, with no scaling.
	/// </summary>
	public override float GetEffectValue() {
		return Value;
	}
}
