/*
 * Shows a single item as an icon with count, name, level and a background frame chosen by its
 * category, and handles taps on it. `Set` stores the display options and calls `Refresh`, which
 * fills the sprite and labels, then turns on the one frame object that matches the category. A
 * refresh can lock the display: frame objects that are inactive at that point are destroyed and
 * later refreshes only update sprite and text. A tap runs the tap action with its stored
 * parameters if one is set, and otherwise opens an item tooltip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUI_ItemDisplay : MonoBehaviour
{
	/// <summary>
	/// Guild item kinds drawn without a background frame; `Set` strips the frame after refreshing
	/// such items.
	/// </summary>
	static List<eItemCategory> removeBackgroundCategories = new List<eItemCategory>()
	{
		eItemCategory.guildBadge,
		eItemCategory.guildGeneralItem,
		eItemCategory.guildWarItem,
		eItemCategory.guildWarBuildingActiveItem
	};

	/// <summary>
	/// Shader looked up by name on the first particle setup and cached for all instances.
	/// </summary>
	static Shader sh_TransparentAdditiveAlphaSplit = null;

	public GameObject goSocketItem;
	public GameObject goTokenItem;
	public GameObject goUserGuildWarItem;
	public GameObject goGuildItem;
	public GameObject goGeneralItem;
	public GameObject goGuildBadgeItem;
	public GameObject goGuildFlagItem;

	public GameObject goSocketTop;
	public GameObject goSocketDuration;
	public GameObject goItem;
	public GameObject goAdd;
	public GameObject goSelected;
	public GameObject goSelectedSocket;
	public GameObject goSelectedOther;
	public GameObject goCount;
	public GameObject goHighlightEffect;

	public TextMesh lbl_name;
	public TextMesh lbl_effect;
	public TextMesh lbl_level;
	public TextMesh lbl_socketDuration;
	public TextMesh lbl_count;

	public ZZSprite spr_item;
	public Transform btn;

	public GUI_GuildBadgeSlot guildBadgeSlot;
	public GUI_GuildFlagSlot guildFlagSlot;

	public ParticleSystem[] particles;

	DItem item;
	Action<object[]> onTap;
	bool hasItem;
	bool isShowAdd;
	bool isShowCount;
	bool isShowName;
	int count;
	object[] tapParams;
	bool particlesInited = false;
	/// <summary>
	/// Once set, `Refresh` stops switching frame objects, since the inactive ones have been
	/// destroyed.
	/// </summary>
	bool isLocked;

	public static GUI_ItemDisplay Spawn(Transform parent)
	{
		// Instantiates the shared item prefab under `parent` and resets its local position and
		// scale so it sits at the parent's origin.
		GUI_ItemDisplay s = Instantiate<GUI_ItemDisplay>(CGame.Instance.storage.pModifierItem, parent);
		s.transform.localPosition = V3.zero;
		s.transform.localScale = V3.one;

		return s;
	}

	public DItem Item
	{
		get {
			return item;
		}
	}

	public void Set(DItem item = null, int count = 0, bool showAdd = true, bool showCount = true, bool showName = false, bool lockComponent = true)
	{
		this.item = item;
		this.count = count;
		this.isShowAdd = showAdd;
		this.isShowCount = showCount;
		this.isShowName = showName;

		// Locks only for a real item shown without the add marker and with locking requested; an
		// empty slot or one showing "add" stays switchable.
		Refresh (count, item != null && !showAdd && lockComponent);
		SetHighlightEffectVisible (false);

		if (item != null && removeBackgroundCategories.Contains (item.Category)) {
			RemoveBackground ();
		}
	}

	public void SetEmptySocket(bool isSocketItem, bool isGuildItem, bool showAdd, Action<object[]> onTap)
	{
		// The none item with add shown never locks, so the socket, guild and add objects can be
		// switched after the refresh.
		Set (new DItem (eItemID.none), 0, true, false, false, true);
		ResetObjects ();

		if (goSocketItem != null) goSocketItem.SetActive (isSocketItem);
		if (goGuildItem != null) goGuildItem.SetActive (isGuildItem);
		if (goAdd != null) goAdd.SetActive (showAdd);

		SetTapAction (onTap);

		SetHighlightEffectVisible (false);
	}

	public void Select(bool b)
	{
		goSelected.SetActive (b);
	}

	public void SetTapAction(Action<object[]> onTap)
	{
		this.onTap = onTap;
	}

	public void SetTapParams(params object[] tapParams)
	{
		this.tapParams = tapParams;
	}

	public void SetHighlightEffectVisible(bool visible)
	{
		goHighlightEffect.SetActive (visible);
	}

	public void RemoveBackground()
	{
		// The null checks matter because locking may already have destroyed these objects.
		if (goGuildItem != null) 		goGuildItem.SetActive (false);
		if (goGeneralItem != null) 	goGeneralItem.SetActive (false);
		if (goTokenItem != null) goTokenItem.SetActive (false);
		if (goUserGuildWarItem != null) goUserGuildWarItem.SetActive (false);
	}

	public void PlayParticle()
	{
		// Setup runs once; `particlesInited` is set even when the sprite has no data, so it is not
		// retried.
		if (!particlesInited)
		{
			var data = spr_item.GetData ();

			if (data != null)
			{
				if (sh_TransparentAdditiveAlphaSplit == null)
				{
					sh_TransparentAdditiveAlphaSplit = Shader.Find ("DorleVio/GUI/cgTransparentAdditiveAlphaSplit");
				}

				var mat = spr_item.GetComponent<Renderer> ().sharedMaterial;
				Renderer r = null;
				// Picks the sprite's atlas cell for the particles; with tiling (0.25, 0.25) and
				// coord (1, 2), the offset is x = 0.25 × 2 = 0.5 and y = 1 − (0.25 + 0.25) = 0.5.
				Vector2 offset = new Vector2 (data.tiling.x * data.coord.y, 1 - (data.tiling.y * data.coord.x + data.tiling.x));

				foreach (var p in particles)
				{
					r = p.GetComponent<Renderer> ();
					// Each particle renderer takes the sprite's material with the additive shader,
					// so particles show the same atlas image.
					r.material = mat;
					r.material.shader = sh_TransparentAdditiveAlphaSplit;
					r.material.mainTextureOffset = offset;
					r.material.mainTextureScale = data.tiling;
				}
			}

			particlesInited = true;
		}

		gameObject.GetComponent<Animation> ().Play ("GUI_Results_Reward_Crate_Items");
	}

	public void PlayScaleAnim(bool show)
	{
		var anim = gameObject.GetComponent<Animation>();

		if (anim != null)
		{
			anim.Play(show ? "GUI_Socket_Item_Scale_Show" : "GUI_Socket_Item_Scale_Hide");
		}
	}

	void Update()
	{
		// A tap action takes priority; the tooltip is the default only when the slot holds an item
		// and no tutorial is running.
		if (GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btn)
		{
			if (onTap != null)
			{
				SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_01);
				onTap (tapParams);
			} else {
				if (hasItem && User.Me.ActualTutorialId == MenuTutorial.eID.none)
				{
					SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_01);
					GUI_2D.Instance.StartCoroutine (GUI_2D.Instance.ShowIE<GUI_Tooltip> (new GUI_Tooltip.TooltipData_Item ()
					{
						parent = btn,
						item = Item,
						count = count,
					}));
				}
			}
		}
	}

	public void Refresh(int count, bool lockComponentAfterRefresh = false)
	{
		GUI_2D.Instance.SetRewardGUI (Item, count, spr_item, lbl_count, lbl_name);
		// Levels repeat from 1 to 6 by special ID; for example ID 8 gives (7 % 6) + 1 = 2, shown
		// as a roman numeral.
		lbl_level.SetText (Item != null ? Util.FormatRomanNumber ((Item.SpecialID - 1) % 6 + 1) : string.Empty);

		lbl_name.gameObject.SetActive(isShowName);
		// The level label is shown only for socketable items.
		lbl_level.gameObject.SetActive(Item != null && (Item.Category == eItemCategory.socketableGeneralItem || Item.Category == eItemCategory.socketableWarItem));

		// The sprite, count, name and level above still update on a locked display; only frame
		// switching is skipped.
		if (isLocked) return;

		hasItem = Item != null && Item.ItemID != eItemID.none;

		// Clears every frame first, so exactly one category frame is on afterwards, or none for a
		// null item.
		ResetObjects ();

		if (Item != null)
		{
			switch (Item.Category) {
			case eItemCategory.token:
				if (goTokenItem != null) 			goTokenItem.SetActive (true);
				break;
			case eItemCategory.socketableWarItem:
			case eItemCategory.socketableGeneralItem:
				if (goSocketItem != null) 					goSocketItem.SetActive (true);
				if (goSocketTop != null) goSocketTop.SetActive (hasItem);
				break;
			case eItemCategory.userGuildWarItem:
			case eItemCategory.userGuildWarBuildingActiveItem:
			case eItemCategory.userGuildWarBuildingRepairItem:
			case eItemCategory.userGuildWarEnergyItem:
				if (goUserGuildWarItem != null) 		goUserGuildWarItem.SetActive (true);
				break;
			case eItemCategory.guildWarItem:
			case eItemCategory.guildGeneralItem:
			case eItemCategory.guildWarBuildingActiveItem:
				if (goGuildItem != null) 						goGuildItem.SetActive (true);
				break;
			case eItemCategory.guildBadge:
				if (goGuildItem != null) 						goGuildItem.SetActive (true);
				if (goGuildBadgeItem != null) 				goGuildBadgeItem.SetActive (true);
				if (guildBadgeSlot != null) guildBadgeSlot.Set (Item as DGuildBadge);
				if (guildBadgeSlot != null) guildBadgeSlot.RemoveCollider ();
				break;
			case eItemCategory.guildBannerItem:
				if (goGuildItem != null) 						goGuildItem.SetActive (true);
				if (goGuildFlagItem != null) 					goGuildFlagItem.SetActive (true);
				if (guildFlagSlot != null) guildFlagSlot.Set (Item as DGuildFlagItem, null);
				if (guildFlagSlot != null) guildFlagSlot.RemoveCollider ();
				break;
			default:
				if (goGeneralItem != null) 					goGeneralItem.SetActive (true);
				break;
			}
		}

		goSelected.SetActive (false);
		goCount.SetActive (isShowCount);
		// Guild badges and banners are drawn by their own slots, so the plain icon is hidden for
		// them.
		goItem.SetActive (hasItem && Item.Category != eItemCategory.guildBadge && Item.Category != eItemCategory.guildBannerItem);
		goAdd.SetActive (isShowAdd);
		goSelectedSocket.SetActive (Item != null && (Item.Category == eItemCategory.socketableGeneralItem || Item.Category == eItemCategory.socketableWarItem));
		// Exactly one of the two selection highlights is active, chosen by whether the item is
		// socketable.
		goSelectedOther.SetActive (!goSelectedSocket.activeSelf);

		// Destroys only the listed objects that are inactive now; the active frame, count and add
		// marker survive and stay as they are.
		if (lockComponentAfterRefresh) {
			isLocked = true;
			List<GameObject> ls = new List<GameObject> ();

			if (goCount != null) 							ls.Add (goCount);
			if (goAdd != null) ls.Add (goAdd);
			if (goGuildItem != null) 						ls.Add (goGuildItem);
			if (goGuildFlagItem != null) 					ls.Add (goGuildFlagItem);
			if (goUserGuildWarItem != null) 		ls.Add (goUserGuildWarItem);
			if (goGuildBadgeItem != null) 				ls.Add (goGuildBadgeItem);
			if (goSocketItem != null) 					ls.Add (goSocketItem);
			if (goSocketDuration != null) 					ls.Add (goSocketDuration);
			if (goTokenItem != null) 			ls.Add (goTokenItem);
			if (goSocketTop != null) ls.Add (goSocketTop);
			if (goGeneralItem != null) 					ls.Add (goGeneralItem);

			for (int i = 0, iMax = ls.Count; i < iMax; i++) {
				if (ls [i] != null && !ls [i].activeSelf) {
					Destroy (ls [i]);
				}
			}

			ls = null;
		}
	}

	public void SetCount(string count)
	{
		lbl_count.SetText (count);
	}

	void ResetObjects()
	{
		// Each object is null-checked because a locked display may have destroyed some of them.
		if (goTokenItem != null) 			goTokenItem.SetActive (false);
		if (goSocketItem != null) 					goSocketItem.SetActive (false);
		if (goSocketTop != null) goSocketTop.SetActive (false);
		if (goUserGuildWarItem != null) 		goUserGuildWarItem.SetActive (false);
		if (goGuildItem != null) 						goGuildItem.SetActive (false);
		if (goGeneralItem != null) 					goGeneralItem.SetActive (false);
		if (goGuildBadgeItem != null) 				goGuildBadgeItem.SetActive (false);
		if (goGuildFlagItem != null) 					goGuildFlagItem.SetActive (false);
	}

	public void RemoveLock()
	{
		if (guildFlagSlot != null) guildFlagSlot.RemoveLock ();
	}
}
