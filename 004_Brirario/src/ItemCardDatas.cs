using System.Collections.Generic;

/// <summary>
/// Lazily built static list of currency cards: cash and gold, both tier 1.
/// </summary>
public class ItemCardDatas
{
    private static List<ItemCard> _itemCards = null;

    public static List<ItemCard> ItemCards
    {
        get
        {
            if (_itemCards == null)
            {
                _itemCards = new List<ItemCard>();
                _itemCards.Add(new ItemCard(eItemID.coin, "CASH", string.Empty, eTier.tier1));
                _itemCards.Add(new ItemCard(eItemID.gold, "GOLD", string.Empty, eTier.tier1));
            }

            return _itemCards;
        }
    }
}
