using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's items of some categories as a grid of GUI_ItemDisplay; tapping one selects it, and
/// with a use action (dUseItem) the selected item is handed to that action for the given slot.
/// </summary>
public class GUI_ItemList_Component : MonoBehaviour
{
	public GUI_ScrollList_Simple scrollList;
	public Transform btnUse;
	/// <summary>Sells the selected item (the inventory's sell popup).</summary>
	public Transform btnSell;
	public float itemSpacing = 120f;
	public int columns = 5;

	HashSet<eItemCategory> categories;
	dUseItem onUse;
	int slot;
	bool showName;
	eItemID firstItemID;

	readonly List<GUI_ItemDisplay> displays = new List<GUI_ItemDisplay>();
	GUI_ItemDisplay selected;

	public static GUI_ItemList_Component Spawn(Transform parent)
	{
		GameObject go = new GameObject("GUI_ItemList_Component");
		go.transform.parent = parent;
		go.transform.localPosition = V3.zero;
		go.transform.localScale = V3.one;
		return go.AddComponent<GUI_ItemList_Component>();
	}

	public void Init(HashSet<eItemCategory> categories, dUseItem onUse = null, int slot = 0, bool showName = false, eItemID firstItemID = eItemID.none)
	{
		this.categories = categories;
		this.onUse = onUse;
		this.slot = slot;
		this.showName = showName;
		this.firstItemID = firstItemID;
		Refresh();
	}

	public void Refresh()
	{
		DItem selectedItem = selected != null ? selected.Item : null;
		foreach (GUI_ItemDisplay d in displays)
		{
			if (d != null) Destroy(d.gameObject);
		}
		displays.Clear();
		selected = null;

		if (categories == null) return;

		List<KeyValuePair<DItem, int>> items = new List<KeyValuePair<DItem, int>>();
		bool guildStore = IsGuildStore();
		foreach (KeyValuePair<DItem, int> kvp in GuildItems(guildStore) ?? User.Me.Inventory.Items.Items)
		{
			if ((kvp.Value > 0 || guildStore) && categories.Contains(kvp.Key.Category)) items.Add(kvp);
		}
		// The item asked for comes first.
		items.Sort((a, b) => (b.Key.ItemID == firstItemID).CompareTo(a.Key.ItemID == firstItemID));

		Transform parent = scrollList != null && scrollList.container != null ? scrollList.container : transform;
		for (int i = 0; i < items.Count; i++)
		{
			GUI_ItemDisplay d = GUI_ItemDisplay.Spawn(parent);
			d.transform.localPosition = new Vector3((i % columns) * itemSpacing, -(i / columns) * itemSpacing, 0);
			d.Set(items[i].Key, items[i].Value, false, true, showName, false);
			d.SetTapAction(guildStore ? OnTapGuildItem : OnTapItem);
			d.SetTapParams(d);
			displays.Add(d);
			if (selectedItem != null && items[i].Key.Equals(selectedItem)) SelectItem(d);
		}

		if (scrollList != null)
		{
			scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, ((items.Count + columns - 1) / columns) * itemSpacing);
		}
	}

	void OnTapItem(object[] p)
	{
		if (p != null && p.Length > 0) SelectItem(p[0] as GUI_ItemDisplay);
	}

	public GUI_ItemDisplay GetItemComponent(DItem item)
	{
		return displays.Find(d => d != null && d.Item != null && d.Item.Equals(item));
	}

	public void SelectItem(GUI_ItemDisplay display)
	{
		if (selected != null) selected.Select(false);
		selected = display;
		if (selected != null) selected.Select(true);
	}

	/// <summary>
	/// Hands the selected item to the use action (forge, socket, guild-war item); with none (the items page), forges it in
	/// the first free forge slot.
	/// </summary>
	public IEnumerator OnForgeItem()
	{
		if (selected != null && onUse != null)
		{
			yield return GUI_2D.Instance.StartCoroutine(onUse(selected.Item, slot));
		}
		else if (selected != null)
		{
			yield return GUI_InventoryForge.Forge(selected.Item);
		}
	}

	/// <summary>
	/// Guild categories list the guild's items (the war map's list is refreshed when the guild's store arrives); with no
	/// use action they are the guild's store: each of their items on sale, with the amount the guild holds, and a tap
	/// offers to buy more with the guild's cash.
	/// </summary>
	bool IsGuildStore()
	{
		return onUse == null && IsGuildList();
	}

	bool IsGuildList()
	{
		return User.Me.guildData != null && categories.All(c => c > eItemCategory.guildItems_MIN && c < eItemCategory.guildItems_MAX);
	}

	Dictionary<DItem, int> GuildItems(bool guildStore)
	{
		if (!IsGuildList())
			return null;
		if (!guildStore)
			return User.Me.guildData.Inventory.Items.Items;
		Dictionary<DItem, int> items = new Dictionary<DItem, int>();
		foreach (ItemDatas data in ItemDatas.datas)
		{
			DItem item = new DItem(data.ItemID, data.SpecialID);
			DReward price = data.GetBuyPrice();
			if (data.IsAvailable() && price != null && price.Items.Count > 0 && !items.ContainsKey(item))
				items.Add(item, User.Me.guildData.Inventory.Get(item));
		}
		return items;
	}

	void OnTapGuildItem(object[] p)
	{
		OnTapItem(p);
		if (selected != null)
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Inventory_BuyItemPopup>(selected.Item));
	}

	void Update()
	{
		if (btnUse != null && GUI_2D.Instance.tappedObject == btnUse)
		{
			GUI_2D.Instance.StartCoroutine(OnForgeItem());
		}
		if (btnSell != null && GUI_2D.Instance.tappedObject == btnSell && selected != null)
		{
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Inventory_SellItemPopup>(selected.Item));
		}
	}
}
