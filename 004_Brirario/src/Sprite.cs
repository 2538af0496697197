using UnityEngine;

/// <summary>
/// A card picture (vehicle, weapon): colour and alpha either in one texture, or in two (an _rgb and
/// an _a texture), with the size and offset of the picture on its card.
/// </summary>
public class Sprite
{
	public Vector2 scale = Vector2.one;
	public Vector2 offset = Vector2.zero;

	Texture2D textureRGB;
	Texture2D textureA;

	public void SetRGBTexture(Texture2D texture)
	{
		textureRGB = texture;
	}

	public void SetATexture(Texture2D texture)
	{
		textureA = texture;
	}

	/// <summary>
	/// One texture holds both colour and alpha.
	/// </summary>
	public void SetRGBATexture(Texture2D texture)
	{
		textureRGB = texture;
		textureA = texture;
	}

	public Texture2D GetTexture()
	{
		return textureRGB;
	}

	public Texture2D GetTextureRGB()
	{
		return textureRGB;
	}

	public Texture2D GetTextureA()
	{
		return textureA;
	}
}
