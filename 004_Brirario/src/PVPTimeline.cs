using System;
using System.Collections.Generic;

/// <summary>
/// A PvP run recorded as the mission value sampled every interval seconds (GMPvP), sent with the
/// score as JSON (JsonUtility) and raced against later as the opponent's progress (GUI_HUD).
/// </summary>
[Serializable]
public class PVPTimeline
{
	public List<string> timeline = new List<string>();
	public float interval = 1f;
	public float playTime;

	/// <summary>
	/// The value recorded at time seconds into the run; past the end, the last value.
	/// </summary>
	public float GetScoreByTime(float time)
	{
		if (timeline == null || timeline.Count == 0)
			return 0;
		int idx = interval > 0 ? (int)(time / interval) : timeline.Count - 1;
		idx = UnityEngine.Mathf.Clamp(idx, 0, timeline.Count - 1);
		return Util.Float_TryParse(timeline[idx]);
	}
}
