using UnityEngine;

[System.Serializable]
public class TierData
{
	public eTier id;
	public Color nameColor;
	public Color bgColor;
	public Color levelupBadgeParticleColor;
	public ZZSpriteData.eZZSprite spriteId;
	public string localizeID;
	public string TierBgTextureString;

	public string GetName()
	{
		return Localization.Localize(this.localizeID);
	}

	/// <summary>
	/// Loads from Resources on every call.
	/// </summary>
	public Texture2D GetTexture()
	{
		return Resources.Load<Texture2D>(this.TierBgTextureString);
	}
}
