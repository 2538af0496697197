/// <summary>
/// Name and description of a currency as shown on its item tile (see ItemCardDatas).
/// </summary>
public class ItemCard
{
	public eItemID ItemID;
	public string Name;
	public string Description;
	public eTier Tier;

	public ItemCard(eItemID itemID, string name, string description, eTier tier)
	{
		ItemID = itemID;
		Name = name;
		Description = description;
		Tier = tier;
	}

	public static ItemCard GetItemCard(RewardType type)
	{
		return ItemCardDatas.ItemCards.Find(c => c.ItemID.ToString() == type.ToString());
	}
}
