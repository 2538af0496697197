using UnityEngine;

/// <summary>
/// One star of a challenge level on its start and results screens: the reward for reaching it and
/// whether it was reached.
/// </summary>
public class MissionElementChallenge : MonoBehaviour
{
	public ZZSprite zzReward;
	public TextMesh lblReward;
	public GameObject goCompleted;

	public void Refresh(DReward reward)
	{
		if (reward == null || reward.Items.Count == 0) return;
		GUI_2D.Instance.SetRewardGUI(reward.GetFirstItem().Key, reward.GetFirstItem().Value, zzReward, lblReward);
	}

	public void SetCompleted(bool completed)
	{
		if (goCompleted != null) goCompleted.SetActive(completed);
	}
}
