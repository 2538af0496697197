/// <summary>
/// Contract for items that can be forged, priced, timed and converted between rewards.
/// </summary>
public interface IForgeableItem
{
    eItemID GetItemID();
    int GetSpecialID();
    int GetPrestigePoint();

    int GetGoldPriceToForge();
    int GetTimeToForge();
    int GetPriceCoin();

    DReward GetConvertFrom();
    DReward GetConvertTo();

    bool IsForgeable();
}
