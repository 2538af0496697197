using UnityEngine;

/// <summary>
/// The garage map: the info panel of each kind of game mode, and the one showing the selected
/// map button's mode.
/// </summary>
public class GUI_Map : MonoBehaviour
{
	/// <summary>
	/// Set while the info panel swaps to another game mode; map buttons ignore taps meanwhile.
	/// </summary>
	public static bool isGMChangeInProgress;

	public GUI_Map_InfoPanel_Mission guiMissionInfo;
	public GUI_Map_InfoPanel_Endurance guiEnduranceInfo;
	public GUI_Map_InfoPanel_Challenge guiChallengeInfo;
	public GUI_Map_InfoPanel_Explore guiExploreInfo;

	[System.NonSerialized]
	public GUI_Map_InfoPanel_Base currentInfoGUI;

	void Awake()
	{
		currentInfoGUI = guiMissionInfo;
	}

	public void Refresh()
	{
		if (currentInfoGUI != null) currentInfoGUI.Refresh();
	}

	public void SetSelectedMission(eTier tier, int levelID, bool playSound = false)
	{
		GameMode gm = MissionSystem.GetLevel(tier, levelID);
		if (gm == null) return;

		User.LastSelectedTier = tier;
		User.LastSelectedLevelId = levelID;

		if (playSound)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
		}
		StartCoroutine(ChangeInfoGUI(gm));
	}

	System.Collections.IEnumerator ChangeInfoGUI(GameMode gm)
	{
		isGMChangeInProgress = true;

		GUI_Map_InfoPanel_Base next = guiMissionInfo;
		switch (gm.LevelMode)
		{
			case eLevelMode.endurance: next = guiEnduranceInfo; break;
			case eLevelMode.challenge: next = guiChallengeInfo; break;
			case eLevelMode.explore: next = guiExploreInfo; break;
		}

		if (currentInfoGUI != null && currentInfoGUI != next)
		{
			yield return StartCoroutine(currentInfoGUI.DisplayOff());
		}
		currentInfoGUI = next;
		currentInfoGUI.Refresh(gm);
		yield return StartCoroutine(currentInfoGUI.DisplayOn());

		isGMChangeInProgress = false;
	}
}
