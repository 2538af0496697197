/*
 * Fills one war log row from a DecodedWarLogEntry and passes taps on its action button to a
 * callback. Init picks the message by event type and sets the player names, war points, the win or
 * lose marker, the time and the guild background. It also tints the building sprite. Update then
 * reads the stored entry and callback to pass a pair of ids to onAction. UpdateTime can be called
 * again with a new time to refresh the label.
 */
using System;
using UnityEngine;

public class GUI_GuildWar_WarLogEntry : MonoBehaviour
{
	public TextMesh lbl_time;
	public TextMesh lbl_message;

	public TextMesh lbl_player1;
	public TextMesh lbl_player2;
	public TextMesh lbl_warPoints;
	public TextMesh lbl_win;
	public TextMesh lbl_lose;

	public GameObject go_guildBG1;
	public GameObject go_guildBG2;

	public Transform btn_action;

	public ZZSprite zzs_building;

	public GUI_ItemDisplaySlot itemSlot;

	private DecodedWarLogEntry logEntry;

	/// <summary>
	/// Receives (WarID, EventID) for battle entries and (GuildID, BuildingID) for all others; when
	/// it is null, the button is hidden.
	/// </summary>
	private Action<int, int> onAction;

	public void Init(DecodedWarLogEntry logEntry, Action<int, int> onAction = null)
	{
		this.logEntry = logEntry;
		this.onAction = onAction;

		if (btn_action != null)
		{
			// The button shows only when a callback is given; add_item entries hide it again
			// below.
			btn_action.gameObject.SetActive(onAction != null);
		}

		switch (logEntry.EventType)
		{
			case GuildWar_WarLogEntry.eLogType.building_destroyed:
				lbl_message.SetText(string.Format("{0} has destroyed a building!", logEntry.UserName1));
				break;
			case GuildWar_WarLogEntry.eLogType.building_captured:
				lbl_message.SetText(string.Format("{0} has captured a building!", logEntry.UserName1));
				break;
			case GuildWar_WarLogEntry.eLogType.battle:
				// Battle rows show only the HP change, so -120 becomes "-120 HP"; a change of zero
				// gives empty text.
				lbl_message.SetText(logEntry.BuildingHPChange != 0 ? string.Format("{0} HP", logEntry.BuildingHPChange) : string.Empty);
				break;
			case GuildWar_WarLogEntry.eLogType.repair_building:
				lbl_message.SetText(string.Format("{0} has repaired a building!", logEntry.UserName1));
				break;
			case GuildWar_WarLogEntry.eLogType.add_item:
				lbl_message.SetText(string.Format("{0} has activated an item!", logEntry.UserName1));
				if (btn_action != null)
				{
					btn_action.gameObject.SetActive(false);
				}
				// Create item display slot with the given item
				DItem item = new DItem((eItemID)logEntry.itemID, logEntry.itemSpecialID);
				itemSlot.SetItem(item, 1, false, true, false, true);
				break;

			default:
				lbl_message.SetText(string.Empty);
				break;
		}

		if (lbl_player1 != null)
		{
			lbl_player1.SetText(logEntry.UserName1);
		}
		if (lbl_player2 != null)
		{
			lbl_player2.SetText(logEntry.UserName2);
		}

		// Zero or negative points show nothing; positive points get a plus sign and FormatCash
		// formatting.
		if (logEntry.WarPoint > 0)
		{
			lbl_warPoints.SetText(string.Format("+{0} War Points", logEntry.WarPoint.FormatCash()));
		}
		else
		{
			lbl_warPoints.SetText(string.Empty);
		}

		lbl_win.gameObject.SetActive(logEntry.isSuccesfulEvent);
		if (lbl_lose != null)
		{
			lbl_lose.gameObject.SetActive(!logEntry.isSuccesfulEvent);
		}

		UpdateTime(ServerCommunication.Instance.GetServerTime());

		// isGuild1 picks which of the two backgrounds is shown; exactly one of them is active.
		go_guildBG1.SetActive(logEntry.isGuild1);
		go_guildBG2.SetActive(!logEntry.isGuild1);

		// Building HUD
		if (zzs_building != null)
		{
			// A negative BuildingID means the entry has no building, so the sprite is hidden.
			if (logEntry.BuildingID >= 0)
			{
				// Set sprite
				zzs_building.Set(GuildWarManager.Instance.GetBuildingSprite(logEntry.WarID, logEntry.GuildID, logEntry.BuildingID));
				// Set colour
				if (logEntry.EventType == GuildWar_WarLogEntry.eLogType.battle || logEntry.EventType == GuildWar_WarLogEntry.eLogType.building_destroyed)
				{
					zzs_building.UpdateColor(logEntry.isGuild1 ? GuildWarManager.rightColor : GuildWarManager.leftColor);
				}
				else
				{
					zzs_building.UpdateColor(logEntry.isGuild1 ? GuildWarManager.leftColor : GuildWarManager.rightColor);
				}
				// Enable HUD
				zzs_building.gameObject.SetActive(true);
			}
			else
			{
				zzs_building.gameObject.SetActive(false);
			}
		}
	}

	public void Update()
	{
		// A tap counts only while GUI input is enabled, the tapped object is this row's button,
		// and both a callback and an entry are set.
		if (GUI_2D.Instance.tappedObject != null &&
			GUI_2D.Instance.IsInputEnabled() &&
			GUI_2D.Instance.tappedObject == btn_action &&
			onAction != null &&
			logEntry != null)
		{
			// If the logType is battle, then take action to view details. Otherwise, take action to inform what's going on.
			if (logEntry.EventType == GuildWar_WarLogEntry.eLogType.battle)
			{
				onAction(logEntry.WarID, (int)logEntry.EventID);
			}
			else
			{
				onAction(logEntry.GuildID, logEntry.BuildingID);
			}
		}
	}

	public void UpdateTime(DateTime now)
	{
		if (lbl_time == null)
		{
			return;
		}

		string timeAgo = string.Empty;
		if (logEntry != null)
		{
			// With no entry, the label is set to empty text.
			timeAgo = Util.GetTimeAgoString(logEntry.Date, now);
		}
		lbl_time.SetText(timeAgo);
	}
}
