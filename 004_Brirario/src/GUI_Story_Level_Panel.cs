/*
 * Fills one story map tile from a GameMode. Refresh compares the user's actual mission level for
 * the tile's tier with its levelID to mark it actual, completed or locked. It then sets labels,
 * overlays, scale, reward slots, the progress bar, the map badge, and a background chosen from the
 * level's dominant road type. OnStart reacts only on the actual level and opens weapon selection
 * for tiers from eTier201 up, car selection below.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Story_Level_Panel : MonoBehaviour
{
	public Transform btnBgr;
	public Renderer stageBG;

	public TextMesh lbl_levelId_completed;
	public TextMesh lbl_levelId_normal;
	public TextMesh lbl_levelId_locked;

	public GameObject badge_normal;
	public GameObject badge_active;
	public GameObject badge_completed;

	public GameObject goLocked;
	public GameObject goCompleted;
	public GameObject goRewards;

	public MeshRenderer pb_progress;

    [Header("Rewards")]
	public List<GameObject> goRewardObjects;
	public List<TextMesh> reward_name;
	public List<TextMesh> reward_count;
	public List<GUI_ItemDisplaySlot> rewardSlots;

	[Header("Materials")]
	public Material cityMat;
	public Material cityMat2;
	public Material desertMat;
	public Material desertMat2;
	public Material forestMat;
	public Material forestMat2;
	public Material tunnelMat;
	public Material tunnelMat2;

	GameMode gameMode;
	[NonSerialized]
	public bool IsActual;

	public GameMode GameMode
	{
		get { return gameMode; }
	}

	public int ShownRewardCount {
		get;
		private set;
	}

	public GUI_Story_Level_Badge mapBadge;

	/// <summary>
	/// All three badges move by the same random offset of up to 10 units in x and y, so they stay
	/// aligned with each other while tiles differ.
	/// </summary>
	private void Awake() {
		Vector3 delta = new Vector3(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f), 0f);
		badge_normal.transform.Translate(delta);
		badge_active.transform.Translate(delta);
		badge_completed.transform.Translate(delta);
	}

	/// <summary>
	/// Only the actual level shows its progress; other tiles show 0, and nothing changes before
	/// Refresh has set a GameMode.
	/// </summary>
	public void RefreshProgress()
	{
		if(gameMode != null) {
			if (IsActual) {
				pb_progress.material.SetFloat(ShProperties._Fade, gameMode.GetProgress());
			} else {
				pb_progress.material.SetFloat(ShProperties._Fade, 0f);
			}
		}
	}

	public void Refresh(GameMode gm)
	{
		gameMode = gm;
		// With the actual level at 5, level 5 is actual, 3 is completed and 7 is locked; exactly
		// one state holds per tile.
		IsActual = (User.Me.GetActualmissionLevel(gameMode.tier) == gameMode.levelID);

		lbl_levelId_completed.SetText(gameMode.levelID.ToString(), eFont.Font1);
		lbl_levelId_normal.SetText(gameMode.levelID.ToString(), eFont.Font1);
		lbl_levelId_locked.SetText(gameMode.levelID.ToString(), eFont.Font1);

        bool isCompleted = User.Me.GetActualmissionLevel(gameMode.tier) > gameMode.levelID;
		bool isLocked = User.Me.GetActualmissionLevel(gameMode.tier) < gameMode.levelID;
		goLocked.SetActive(isLocked);
		// A just-completed level shows its rewards at full scale without the completed overlay;
		// other tiles are drawn at 0.8.
		goCompleted.SetActive(isCompleted && !gm.IsJustCompleted);
		goRewards.SetActive(IsActual || isLocked || gm.IsJustCompleted);
		this.gameObject.transform.localScale = gm.IsJustCompleted ? Vector3.one : new Vector3(0.8f, 0.8f, 1);

		// Hidden first, so slots filled by an earlier Refresh do not remain visible.
		goRewardObjects.ForEach(g => g.SetActive(false));
		DReward reward = gameMode.GetReward();
		if(reward != null) {
			if (reward.Items != null) {
				int i = 0;
				foreach(KeyValuePair<DItem, int> pair in reward.Items) {
					// Entries with a positive count, or vehicles even at count 0, fill slots in
					// order. None items are skipped and filling stops at the reward_name count, so
					// the other reward lists must be at least as long.
					if (pair.Value > 0 || pair.Key.ItemID == eItemID.vehicle) {
						if (pair.Key.ItemID != eItemID.none && i < this.reward_name.Count) {
							this.goRewardObjects[i].SetActive(true);
							string itemCount = "x" + pair.Value;
							// None-category and weapon items show no count text. Tokens and other
							// items show "x" and the count, and other items fall back to the
							// category name when their name is empty.
							switch (pair.Key.Category) {
								case eItemCategory.none: this.reward_name[i].SetText(ItemDatasClient.GetItemCategoryName(pair.Key), eFont.Font1);
									this.rewardSlots[i].SetItem(pair.Key, pair.Value, false, false, false, true);
									this.reward_count[i].SetText(string.Empty, eFont.Font1);
									break;
								case eItemCategory.weapon:
									DWeapon weapon = pair.Key as DWeapon;
									if (weapon != null) {
										this.rewardSlots[i].SetItem(pair.Key, pair.Value, false, false, false, true);
										this.reward_name [i].SetText (weapon.Data.Name(), eFont.Font1);
										this.reward_count[i].SetText(string.Empty, eFont.Font1);
									}
									break;
								case eItemCategory.token: this.reward_name[i].SetText(pair.Key.Name, eFont.Font1);
									this.rewardSlots[i].SetItem(pair.Key, pair.Value, false, false, false, true);
									this.reward_count[i].SetText(itemCount, eFont.Font1);
									break;
								default:
									string itemName = pair.Key.Name;
									if (itemName == null || itemName == string.Empty) { // should be added only in official packs
										itemName = ItemDatasClient.GetItemCategoryName(pair.Key);
									}
									this.reward_name[i].SetText(itemName, eFont.Font1);
									this.rewardSlots[i].SetItem(pair.Key, pair.Value, false, false, false, true);
									this.reward_count[i].SetText(itemCount, eFont.Font1);
									break;
							}

							i++;
						}
					}
				}
				// Counts only the filled slots; without a reward or item list it keeps its
				// previous value.
				ShownRewardCount = i;
			}
		}

		RefreshProgress();

		mapBadge.Refresh(IsActual, isCompleted, isLocked);
		stageBG.material = GetLevelBG(GetDominantRoadType(gameMode));
	}

    public IEnumerator OnStart()
	{
		if(!IsActual)
		{
			yield break;
		}

		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

		if(gameMode.tier >= eTier.eTier201)
		{
			yield return GUI_2D.Instance.ShowIE<GUI_WeaponSelect_Popup>(gameMode);
		}
		else
		{
			yield return GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(gameMode);
		}
	}

	/// <summary>
	/// Even level ids take the first material of a pair and odd ones the second, so urban level 4
	/// gets cityMat and level 5 gets cityMat2; any other road type gets desertMat.
	/// </summary>
	Material GetLevelBG(Road.eID roadType) {
		switch (roadType) {
			case Road.eID.urban1:
				return (gameMode.levelID % 2 == 0) ? cityMat : cityMat2;
			case Road.eID.desert1:
				return (gameMode.levelID % 2 == 0) ? desertMat : desertMat2;
			case Road.eID.forest1:
				return (gameMode.levelID % 2 == 0) ? forestMat : forestMat2;
			case Road.eID.tunnel1:
				return (gameMode.levelID % 2 == 0) ? tunnelMat : tunnelMat2;
			default:
				return desertMat;
		}
	} 

	/// <summary>
	/// An empty road list leaves all counters at 0, and the strict comparison then picks index 0,
	/// urban1, not the desert default. Ties also go to the earlier index, in the order urban,
	/// tunnel, desert, forest. For example, 10 ids below 101 and 5 from 601 up score 250 against
	/// 225, giving urban1.
	/// </summary>
	Road.eID GetDominantRoadType(GameMode gameMode) {
		Road.eID res = Road.eID.desert1;

		int[] roadsCounters = new int[4]; //cycling through roads (15 rows), setting different priority to each road type (urban - 25 points, tunnel - 10 points, desert - 80 points, forest - 45 points)
		for (int i = 0; i < gameMode.FixRoadList.Count && i < 15; i++) { //first 15 rows are enough to detect main filling road	
			if ((int)gameMode.FixRoadList [i] < 101) {
				roadsCounters [0] += 25;
			} else if ((int)gameMode.FixRoadList [i] < 201) {
				roadsCounters [1] += 10;
			} else if ((int)gameMode.FixRoadList [i] < 601) {
				roadsCounters [2] += 80;
			} else {
				roadsCounters [3] += 45;
			}
		}
		int max = Int32.MinValue;
		int maxInd = 0;
		for (int i = 0; i < roadsCounters.Length; i++) {
			if (roadsCounters [i] > max) {
				max = roadsCounters [i];
				maxInd = i;
			}
		}
		switch (maxInd) {
			case 0:
				res = Road.eID.urban1;
				break;
			case 1:
				res = Road.eID.tunnel1;
				break;
			case 2:
				res = Road.eID.desert1;
				break;
			case 3:
				res = Road.eID.forest1;
				break;
		}
		return res;
	}
}
