/*
 * Shows one explore mission card. Init stores the GMExplore and fills the name, duration, lock
 * text, building sprites and up to two showcase rewards, then calls Refresh. Refresh sets the
 * locked or unlocked view and the chance labels. OnBgr selects the level if it is unlocked and
 * passes it to GUI_Events. PlayUnlockAnim plays the unlock clip and waits for its length. Refresh
 * and OnBgr use gmExplore, so Init must run first.
 */
using System.Collections;
using UnityEngine;

public class GUI_Scavenge_Panel : MonoBehaviour
{
	public Transform btnBgr;
	public TextMesh lbl_name;
	public GameObject goLocked;
	public GameObject goUnlocked;

	public ZZSprite zzBuilding;
	public ZZSprite zzBuildingLocked;

	public GUI_ItemDisplaySlot reward_slot_1;
	public GUI_ItemDisplaySlot reward_slot_2;

	public TextMesh lbl_chance;
	public TextMesh lbl_chance_detail;
	public TextMesh lbl_duration;
	public TextMesh lbl_lockinfo;

	public TextMesh lbl_video_extra_chance;

	public Animation animUnlock;

	// runtime
	private GMExplore gmExplore;
	private int extraVideoChance;

	////////////////////////////////////////////////////////////////
	///	PROPERTIES
	////////////////////////////////////////////////////////////////	
	public int LevelID
	{
		get
		{
			// Returns -1 before Init, so lookups by level ID skip cards that have not been set up.
			return gmExplore != null ? gmExplore.levelID : -1;
		}
	}

	////////////////////////////////////////////////////////////////
	///	INIT
	////////////////////////////////////////////////////////////////	
	public void Init(GMExplore gmExplore)
	{
		this.gmExplore = gmExplore;

		lbl_name.SetText(gmExplore.Name);
		// GetExploreTime is read as a number of seconds.
		lbl_duration.SetText(Util.GetFormattedTime5(System.TimeSpan.FromSeconds(gmExplore.GetExploreTime())));
		lbl_lockinfo.SetText(RC4.LocalizeFormatted("LBL_chapter_stage",(int)gmExplore.RequiredTier, gmExplore.RequiredLevel));

		zzBuilding.offset = gmExplore.TextureOffset;
		zzBuilding.Init();

		zzBuildingLocked.offset = gmExplore.TextureOffset;
		zzBuildingLocked.Init();

		DMysteryBox mysteryBox = MysteryBoxDatas.GetMysteryBoxData(gmExplore.RewardMysteryID);
		if (mysteryBox != null)
		{
			DMysteryItem showCase1 = mysteryBox.GetShowCase(1);
			if (showCase1 != null && showCase1.Item.ItemID != eItemID.none)
			{
				// Showcases 1 and 2 fill the two slots; a missing or empty showcase leaves its
				// slot unchanged.
				reward_slot_1.SetItem(showCase1.Item, 0);
			}
			DMysteryItem showCase2 = mysteryBox.GetShowCase(2);
			if (showCase2 != null && showCase2.Item.ItemID != eItemID.none)
			{
				reward_slot_2.SetItem(showCase2.Item, 0);
			}
		}

		Refresh();
	}

	////////////////////////////////////////////////////////////////
	///	
	////////////////////////////////////////////////////////////////	
	public void Refresh()
	{
		// Before Init, gmExplore is null and this line throws NullReferenceException.
		goLocked.SetActive(!gmExplore.IsUnlocked());
		goUnlocked.SetActive(gmExplore.IsUnlocked());

		// The extra chance is min(25, 100 - chance). A chance of 60 gives 25 and a "+25" label; a
		// chance of 80 gives 20, the total reaches 100, and the label shows 100 instead.
		extraVideoChance = Mathf.Min(25, 100 - gmExplore.GetChance());
		bool noVideoAvailable = gmExplore.GetChance() + extraVideoChance >= 100;

		// Quick fix for situations where video chance would remain at 0
		if (noVideoAvailable)
		{
			lbl_video_extra_chance.SetText(RC4.LocalizeFormatted("SCAVENGE_video_chance", 100));
		}
		else
		{
			lbl_video_extra_chance.SetText(RC4.LocalizeFormatted("SCAVENGE_plus_video_chance", extraVideoChance));
		}

		string total = gmExplore.GetChance() + "%";
		string baseString = gmExplore.GetBaseChance() + "%";
		// The detail label appears only when the VIP chance is non-zero: base 40 and VIP 10 show
		// "(40%+10%)", with the VIP part colorized.
		string vipString = gmExplore.GetVIPChance() == 0 ? string.Empty : Util.Colorize(gmExplore.GetVIPChance() + "%", 7);

		lbl_chance.SetText(total);
		if (vipString.Length > 0)
		{
			lbl_chance_detail.SetText("(" + baseString + "+" + vipString + ")");
		}
		else
		{
			lbl_chance_detail.SetText(string.Empty);
		}
	}

	public IEnumerator OnBgr()
	{
		// For a locked level the tap does nothing beyond a one-frame yield.
		if (gmExplore.IsUnlocked())
		{
			User.Me.SetActualMissionLevel(eTier.gm_explore, gmExplore.levelID);
			User.Me.AddTiersToBulk();

			if (GUI_2D.Instance.Get<GUI_Events>() != null)
			{
				GUI_2D.Instance.Get<GUI_Events>().OnScavengeStart(gmExplore);
			}
		}

		yield return 0;
	}

	public IEnumerator PlayUnlockAnim()
	{
		if (animUnlock != null)
		{
			// Waiting for the clip's length means a caller's yield return ends when the unlock
			// animation does.
			float len = animUnlock.GetClip("GUI_Scavenge_Location_Unlock").length;
			animUnlock.Play("GUI_Scavenge_Location_Unlock");
			yield return new WaitForSeconds(len);
		}
	}
}
