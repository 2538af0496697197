using UnityEngine;

/// <summary>
/// A ZZSprite drawn by a particle system (map badge effects), with its own blend mode.
/// </summary>
public class ZZSpriteParticle : ZZSprite
{
	public ZZSpriteData.eZZSpriteRenderMode renderMode = ZZSpriteData.eZZSpriteRenderMode.Normal;

	public void Set(ZZSpriteData.eZZSprite id, ZZSpriteData.eZZSpriteRenderMode mode)
	{
		renderMode = mode;
		Set(id);
	}
}
