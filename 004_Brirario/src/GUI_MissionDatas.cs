/*
 * Shows one line per mission of the level last selected on the user, and sets each mission's done
 * mark and skip button to match. A skip tap sets IsSkipInprogress and opens GUI_SkipMission with
 * the mission index and its button. It then polls each frame until that popup is gone, clears the
 * flag and refreshes. While the flag is set, further skip taps are ignored.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The three missions of the selected story level, each with its text and done mark; an open
/// mission's skip button offers to skip it for gold (GUI_SkipMission).
/// </summary>
public class GUI_MissionDatas : MonoBehaviour
{
	public TextMesh[] lbl_missions;
	public GameObject[] go_completed;
	public Transform[] btn_skip;

	[System.NonSerialized]
	public bool IsSkipInprogress;

	GameMode gm;
	bool inputEnabled = true;

	public void Init()
	{
		inputEnabled = true;
		IsSkipInprogress = false;
		Refresh();
	}

	public void Refresh()
	{
		gm = MissionSystem.GetLevel(User.LastSelectedTier, User.LastSelectedLevelId);
		for (int i = 0; i < lbl_missions.Length; i++)
		{
			// Rows past the level's mission count, or every row when no level is found, are
			// hidden.
			bool has = gm != null && gm.missions != null && i < gm.missions.Count;
			lbl_missions[i].gameObject.SetActive(has);
			bool finished = has && gm.IsMissionFinished(i);
			if (has) lbl_missions[i].SetText(gm.missions[i].GetDescription(gm));
			if (go_completed != null && i < go_completed.Length) go_completed[i].SetActive(finished);
			// A skip button shows only for an existing mission that is not finished.
			if (btn_skip != null && i < btn_skip.Length) btn_skip[i].gameObject.SetActive(has && !finished);
		}
	}

	public void SetInputEnabled(bool enabled)
	{
		inputEnabled = enabled;
	}

	void Update()
	{
		if (!inputEnabled || IsSkipInprogress || btn_skip == null || GUI_2D.Instance.tappedObject == null) return;
		for (int i = 0; i < btn_skip.Length; i++)
		{
			if (GUI_2D.Instance.tappedObject == btn_skip[i])
			{
				GUI_2D.Instance.StartCoroutine(OnSkip(i));
			}
		}
	}

	IEnumerator OnSkip(int idx)
	{
		IsSkipInprogress = true;
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
		yield return GUI_2D.Instance.ShowIE<GUI_SkipMission>(idx, btn_skip[idx].gameObject, btn_skip[idx].localPosition);
		while (GUI_2D.Instance.Get<GUI_SkipMission>() != null) yield return null;
		IsSkipInprogress = false;
		Refresh();
	}
}
