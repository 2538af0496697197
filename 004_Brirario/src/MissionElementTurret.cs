using UnityEngine;

/// <summary>
/// One task of a turret level on its start and results screens: the reward of task idx and whether
/// it was done.
/// </summary>
public class MissionElementTurret : MonoBehaviour
{
	public ZZSprite zzReward;
	public TextMesh lblReward;
	public GameObject goCompleted;

	public void Refresh(GMTurret gm, int idx)
	{
		if (gm == null || idx >= gm.GetRewards().Count) return;
		DReward reward = gm.GetRewards()[gm.SlotOf(idx)];
		GUI_2D.Instance.SetRewardGUI(reward.GetFirstItem().Key, reward.GetFirstItem().Value, zzReward, lblReward);
	}

	public void SetCompleted(bool completed)
	{
		if (goCompleted != null) goCompleted.SetActive(completed);
	}
}
