/*
 * Shows one guild-war building's name and hit points, fills each defender card with the player at
 * the same index in the building's defender list, and offers a repair button. Show takes the
 * building from values[0], sends the manager's player-info replies to this popup and calls
 * Refresh. Refresh rebuilds the cached players list, which IsUserDefendingThisBuilding and the
 * repair button's visibility then read. The repair button opens the item list popup, filtered to
 * repair items, with OnUseRepairItem as its use action; that method closes the list and sends one
 * of the chosen item to the manager as the repair request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A guild-war building (values[0]: GuildWar_BuildingInfo): its hit points and a card per defender
/// slot; a defender of a damaged building can repair it with a repair item.
/// </summary>
public class GUI_GuildWar_BuildingPopup : GUI_Base
{
	public Transform btn_close;
	public Transform btn_repair;
	public TextMesh lbl_name;
	public TextMesh lbl_hp;
	public GUI_GuildWar_Defender[] defenders;
	public GameObject go_anim;

	GuildWar_BuildingInfo buildingInfo;
	/// <summary>
	/// Starts empty, so the Exists check in IsUserDefendingThisBuilding has a list to search before
	/// the first Refresh.
	/// </summary>
	List<GuildWar_PlayerInfo> players = new List<GuildWar_PlayerInfo>();

	public GuildWar_BuildingInfo BuildingInfo
	{
		get { return buildingInfo; }
	}

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnClose;

		buildingInfo = (GuildWar_BuildingInfo)values[0];
		// A defender's attack asks for the player's info; the reply goes to that defender's card.
		GuildWarManager.Instance.OnPlayerInfoArrived = OnPlayerInfoArrived;
		Refresh();

		yield return base.Show();
	}

	public void Refresh()
	{
		// A null answer from the manager becomes an empty list, so every card below gets null and
		// the repair button stays hidden.
		players = GuildWarManager.Instance.GetActualPlayerInfos(buildingInfo.GuildID, buildingInfo.BuildingID) ?? new List<GuildWar_PlayerInfo>();

		lbl_name.SetText("" + buildingInfo.Name);
		lbl_hp.SetText(Util.FormatCash(buildingInfo.HitPoints) + "/" + Util.FormatCash(buildingInfo.MaxHitPoints));
		for (int i = 0; i < defenders.Length; i++)
		{
			// Cards past the end of the list get null: with 2 players and 4 cards, cards 0 and 1
			// get players and cards 2 and 3 get null.
			defenders[i].Refresh(buildingInfo, i < players.Count ? players[i] : null);
		}
		// The repair button shows only to a defender of this building, and only while the building
		// is not destroyed and its GetProgress() is under 1.0.
		btn_repair.gameObject.SetActive(IsUserDefendingThisBuilding() && !buildingInfo.IsDestroyed() && buildingInfo.GetProgress() < 1.0f);
	}

	void OnPlayerInfoArrived(GuildWar_PlayerInfo playerInfo)
	{
		// Matches the reply's player ID against the info each card already holds; a reply for a
		// player with no card here is dropped.
		GUI_GuildWar_Defender defender = Array.Find(defenders, d => d.PlayerInfo != null && d.PlayerInfo.ID == playerInfo.ID);
		if (defender != null)
			defender.OnPlayerInfoArrived(playerInfo);
	}

	public bool IsUserDefendingThisBuilding()
	{
		return players.Exists(p => p != null && p.ID == User.Me.ID);
	}

	public GUI_GuildWar_Defender GetMyDefenderCard()
	{
		return Array.Find(defenders, d => d.PlayerInfo != null && d.PlayerInfo.ID == User.Me.ID);
	}

	protected override void Update()
	{
		base.Update();
		if (!inputEnabled || GUI_2D.Instance.tappedObject == null) return;

		if (GUI_2D.Instance.tappedObject == btn_close)
		{
			GUI_2D.Instance.StartCoroutine(OnClose());
		}
		else if (GUI_2D.Instance.tappedObject == btn_repair)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			// The arguments follow GUI_ItemList_Popup's Show order: the category set, the use
			// action, slot 0, and names hidden.
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_ItemList_Popup>(
				new HashSet<eItemCategory>(new eItemCategoryComparer()) { eItemCategory.userGuildWarBuildingRepairItem },
				new dUseItem(OnUseRepairItem), 0, false));
		}
	}

	IEnumerator OnUseRepairItem(DItem item, int slot)
	{
		// The list closes first, so a null item still closes it and then nothing more happens.
		yield return GUI_2D.Instance.CloseIE<GUI_ItemList_Popup>();
		if (item == null) yield break;

		DReward items = new DReward();
		items.AddItem(item, 1);
		// Only the request is sent here; this popup is not refreshed by this method.
		GuildWarManager.Instance.GuildWar_RepairBuilding(buildingInfo.GuildID, buildingInfo.BuildingID, items);
	}

	public override void PrepareShowAnim()
	{
		GUIAnimation.PrepareAnimation(go_anim);
	}

	public override IEnumerator PlayShowAnim()
	{
		yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
	}

	public override IEnumerator PlayHideAnim()
	{
		yield return GUIAnimation.PlayHideAnim_BOTTOM(go_anim);
	}

	IEnumerator OnClose()
	{
		// The inputEnabled guard makes a second close tap, or OnCloseAction firing while a close
		// is under way, do nothing.
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
