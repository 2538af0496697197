/// <summary>
/// Contract for items that can be forged: item and special ids, prestige points, gold price and
/// time to forge, coin price, source and result rewards, and a forgeable flag.
/// </summary>
public interface IForgeableItem
{
  eItemID    GetItemID();
  int        GetSpecialID();
  int        GetPrestigePoint();
  int        GetGoldPriceToForge();
  int        GetTimeToForge();
  int        GetPriceCoin();
  DReward    GetConvertFrom();
  DReward    GetConvertTo();
  bool       IsForgeable();
}
