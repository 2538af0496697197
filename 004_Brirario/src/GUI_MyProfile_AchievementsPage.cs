/*
 * Fills the achievements tab from AchievementSystem: a completed/total counter, and one row per
 * available achievement with its claim button. Refresh replaces the cached list, which Update
 * reads to map a claim tap to its achievement. Claim waits for the reward claim to finish, then
 * refreshes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Profile tab with the achievements: one row per available achievement with its progress; a
/// completed one's claim button claims its reward.
/// </summary>
public class GUI_MyProfile_AchievementsPage : GUI_TabPage
{
	public TextMesh lbl_completed;
	public TextMesh[] lbl_rows;
	public Transform[] btn_claims;

	List<GameAchievement> achievements = new List<GameAchievement>();

	public override IEnumerator Show(params object[] values)
	{
		Refresh();
		yield return base.Show(values);
	}

	public override void Refresh()
	{
		achievements = AchievementSystem.GetAvailableAchievements();
		lbl_completed.SetText(AchievementSystem.GetCompletedAchievements() + "/" + AchievementSystem.GetMaxAchievements());
		for (int i = 0; i < lbl_rows.Length; i++)
		{
			bool has = i < achievements.Count;
			lbl_rows[i].gameObject.SetActive(has);
			// The claim button shows only for a completed achievement whose reward has not been
			// claimed yet.
			btn_claims[i].gameObject.SetActive(has && achievements[i].IsCompleted && !achievements[i].isRewardClaimed);
			// currentValue is cast to int before formatting, so fractional progress is shown
			// truncated.
			if (has) lbl_rows[i].SetText(Util.FormatCash((int)achievements[i].currentValue) + "/" + achievements[i].maxValue);
		}
	}

	protected override void Update()
	{
		base.Update();
		// Claim taps are ignored while AchievementSystem reports a claim in progress.
		if (!inputEnabled || GUI_2D.Instance.tappedObject == null || AchievementSystem.isClaiming) return;
		for (int i = 0; i < btn_claims.Length && i < achievements.Count; i++)
		{
			if (GUI_2D.Instance.tappedObject == btn_claims[i])
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				GUI_2D.Instance.StartCoroutine(Claim(achievements[i]));
			}
		}
	}

	IEnumerator Claim(GameAchievement achievement)
	{
		yield return AchievementSystem.ClaimReward(achievement.type);
		// Refreshing after the claim hides the claimed achievement's button.
		Refresh();
	}
}
