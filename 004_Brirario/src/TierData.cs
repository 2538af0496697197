using UnityEngine;

[System.Serializable]
public class TierData
{
	public eTier id;
	public Color nameColor;
	public Color bgColor;
	public Color levelupBadgeParticleColor;
	public ZZSpriteData.eZZSprite spriteId;
	// The tier's map badge sprites (set with the tier's other data, like spriteId).
	public ZZSpriteData.eZZSprite map_sprite_active;
	public ZZSpriteData.eZZSprite map_sprite_selected;
	public ZZSpriteData.eZZSprite map_sprite_locked;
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
