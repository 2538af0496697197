/*
 * Displays one item's icon and the user's owned count as "x" plus a formatted amount. The item
 * comes from SetItem or is built lazily from the ID fields set on the object. Awake draws it once,
 * and Refresh must be called again after the amount changes.
 */
using UnityEngine;

public class GUI_Inventory_ItemComponent : MonoBehaviour
{
	public eItemID itemID;
	public int SpecialID;

	[Space(10)]
	public ZZSprite icon;
	public TextMesh lblCount;
    private DItem item;
    public DItem Item
    {
        get
        {
            // Created only on first access, so an item assigned through SetItem takes precedence
            // over the ID fields.
            if (item == null)
            {
                item = new DItem(itemID, SpecialID);
            }
            return item;
        }
    }

	private void Awake()
	{
        Refresh ();
	}

    public void SetItem(DItem item)
    {
        this.item = item;
        Refresh ();
    }

	public void Refresh()
	{
        icon.Set(ItemDatasClient.GetRewardIcon(Item, true));
		lblCount.SetText("x" + Util.FormatCash(User.Me.GetItemAmount(Item), false), eFont.Font1, true, true);
	}
}
