/// <summary>
/// Holds an active item for guild war buildings whose effect is the float Value given at
/// construction. The base gets the category and sell price, and the buy price is set afterwards.
/// </summary>
public class GuildWarBuildingActiveItemDatas : ItemDatas {
	//---------------------------------------------------------------------------------------
	// VARIABLES
	//---------------------------------------------------------------------------------------
	public float Value;

	//---------------------------------------------------------------------------------------
	// CREATORS
	//---------------------------------------------------------------------------------------

	public GuildWarBuildingActiveItemDatas() {
		
	}
	public GuildWarBuildingActiveItemDatas(eItemID itemID, int specialID, DReward sellPrice, DReward buyPrice , bool isAvailable, float value) :
		base(itemID, eItemCategory.guildWarBuildingActiveItem, specialID, sellPrice, isAvailable) {
				
		Value = value;
		BuyPrice = buyPrice;
	}
	/// <summary>
	/// After the parameterless constructor, Value stays 0, so this returns 0 until Value is set.
	/// </summary>
	public override float GetEffectValue() {
		return Value;
	}
}
