/// <summary>
/// Exposes the forging price, gold price, forging time, conversion rewards and prestige of a
/// socketable war item through IForgeableItem. Each value is read from a SockettableWarItemDatas
/// record that is cached on first use. The record is fetched again whenever the cache is null or
/// holds an ItemID of none. The forge getters return zero or null when no record is found.
/// </summary>
public class DSocketableWarItem : DSocketable, IForgeableItem
{
	private SockettableWarItemDatas socketWarData;

	public DSocketableWarItem(eItemID itemID, int specialID) : base(itemID, specialID)
	{
	}

	private SockettableWarItemDatas SocketWarData
	{
		get
		{
			if (socketWarData == null || socketWarData.ItemID == eItemID.none)
			{
				socketWarData = this.GetDatas<SockettableWarItemDatas>();
			}
			return socketWarData;
		}
	}

	public eItemID GetItemID()
	{
		return ItemID;
	}

	public int GetSpecialID()
	{
		return SpecialID;
	}

	public int GetPriceCoin()
	{
		if (SocketWarData != null)
		{
			return SocketWarData.CashToForge;
		}
		return 0;
	}

	public int GetTimeToForge()
	{
		if (SocketWarData != null)
		{
			return SocketWarData.TimeToForge;
		}
		return 0;
	}

	public DReward GetConvertFrom()
	{
		if (SocketWarData != null)
		{
			return SocketWarData.GetConvertForm();
		}
		return null;
	}

	public DReward GetConvertTo()
	{
		if (SocketWarData != null)
		{
			return SocketWarData.GetConvertTo();
		}
		return null;
	}

	public int GetPrestigePoint()
	{
		if (SocketWarData != null)
		{
			return SocketWarData.GetPrestigePoint();
		}
		return 0;
	}

	public int GetGoldPriceToForge()
	{
		if (SocketWarData != null)
		{
			return SocketWarData.GoldPriceToForge;
		}
		return 0;
	}

	/// <summary>
	/// Forgeability comes from the base Data record, not from the cached war record.
	/// </summary>
	public override bool IsForgeable()
	{
		return Data.IsForgeable();
	}
}
