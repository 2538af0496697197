/// <summary>
/// Exposes a token's forging price, gold price, time, conversion rewards and prestige through
/// IForgeableItem. The values are read from a TokenDatas record cached on first access. When the
/// record lookup yields null, each forge getter falls back to zero or null.
/// </summary>
public class DToken : DItem, IForgeableItem
{
	private TokenDatas tokenData;

	public DToken(eItemID itemID, int specialID) : base(itemID, specialID, string.Empty, null, 0)
	{
	}

	private TokenDatas TokenData
	{
		get
		{
			// A cached record whose ItemID is none counts as unloaded and is fetched again on the
			// next access.
			if (tokenData == null || tokenData.ItemID == eItemID.none)
			{
				tokenData = this.GetDatas<TokenDatas>();
			}
			return tokenData;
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
		if (TokenData != null)
		{
			return TokenData.CashToForge;
		}
		return 0;
	}

	public int GetTimeToForge()
	{
		if (TokenData != null)
		{
			return TokenData.TimeToForge;
		}
		return 0;
	}

	public DReward GetConvertFrom()
	{
		if (TokenData != null)
		{
			return TokenData.GetConvertForm();
		}
		return null;
	}

	public DReward GetConvertTo()
	{
		if (TokenData != null)
		{
			return TokenData.GetConvertTo();
		}
		return null;
	}

	public int GetPrestigePoint()
	{
		if (TokenData != null)
		{
			return TokenData.GetPrestigePoint();
		}
		return 0;
	}

	public int GetGoldPriceToForge()
	{
		if (TokenData != null)
		{
			return TokenData.GoldPriceToForge;
		}
		return 0;
	}

	public override bool IsForgeable()
	{
		return Data.IsForgeable();
	}
}
