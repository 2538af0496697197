using UnityEngine;

/// <summary>
/// A player's portrait: frame avatarID of the avatar sprite, and in the HUD the damage overlay
/// that grows as the armor falls.
/// </summary>
public class GUI_Avatar : MonoBehaviour
{
	public ZZSprite zzAvatar;
	/// <summary>
	/// Overlays from light to heavy damage.
	/// </summary>
	public GameObject[] goDamageLevels;

	[System.NonSerialized]
	public int avatarID = -1;

	public void Init(int avatarID)
	{
		this.avatarID = avatarID;
		if (zzAvatar != null) zzAvatar.SetFrame(avatarID);
		SetDamageLevel(1f);
	}

	/// <summary>
	/// armorRatio is 1 when undamaged and 0 when destroyed.
	/// </summary>
	public void SetDamageLevel(float armorRatio)
	{
		if (goDamageLevels == null) return;
		int level = Mathf.FloorToInt((1f - Mathf.Clamp01(armorRatio)) * goDamageLevels.Length);
		for (int i = 0; i < goDamageLevels.Length; i++)
		{
			if (goDamageLevels[i] != null) goDamageLevels[i].SetActive(i < level);
		}
	}
}
