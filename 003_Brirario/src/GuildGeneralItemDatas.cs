/// <summary>
/// Holds a guild general item whose effect is the float Value given at construction. The base gets
/// the category and sell price, while the buy price and a read-only prestige requirement are stored
/// here.
/// </summary>
public class GuildGeneralItemDatas : ItemDatas {
	//---------------------------------------------------------------------------------------
	// VARIABLES
	//---------------------------------------------------------------------------------------
	public float Value;
	public readonly int PrestigeRequirement;


	//---------------------------------------------------------------------------------------
	// CREATORS
	//---------------------------------------------------------------------------------------

	public GuildGeneralItemDatas(eItemID itemID, int specialID,DReward sellPrice, DReward buyPrice , bool isAvailable, float value, int prestigeRequirement) :
		base(itemID, eItemCategory.guildGeneralItem, specialID, sellPrice, isAvailable) {
		
		Value = value;
		PrestigeRequirement = prestigeRequirement;
		// BuyPrice is set after the base call because the base constructor takes only the sell
		// price.
		BuyPrice = buyPrice;
	}
	public override float GetEffectValue() {
		return Value;
	}
}
