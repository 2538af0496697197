using UnityEngine;

/// <summary>
/// A GUI image: one frame of the GUI sprite atlas drawn on this object's quad (MeshRenderer). Set
/// picks the frame by id; offset and tiling place it on the atlas texture.
/// </summary>
public class ZZSprite : MonoBehaviour
{
	public ZZSpriteData.eZZSprite sprite = ZZSpriteData.eZZSprite.none;
	public Vector2 offset = Vector2.zero;
	public Vector2 tiling = Vector2.one;
	public Color color = Color.white;
	/// <summary>
	/// The frame comes from the sprite id (Set); otherwise from offset and tiling as set.
	/// </summary>
	public bool bUseSpriteData = true;

	protected Renderer rend;
	int frame;

	protected virtual void Awake()
	{
		Init();
	}

	public void Init()
	{
		rend = GetComponent<Renderer>();
		UpdateMaterial();
	}

	public void Set(ZZSpriteData.eZZSprite id)
	{
		sprite = id;
		bUseSpriteData = true;
		UpdateMaterial();
	}

	public void Set(int id)
	{
		Set((ZZSpriteData.eZZSprite)id);
	}

	/// <summary>
	/// Where the current frame sits on the atlas: the frame size (tiling) and its grid row and
	/// column (coord), or null when no sprite is set.
	/// </summary>
	public ZZSpriteData.SpriteData GetData()
	{
		if (sprite == ZZSpriteData.eZZSprite.none) return null;
		ZZSpriteData.SpriteData data = new ZZSpriteData.SpriteData();
		data.tiling = tiling;
		data.coord = new Vector2((1f - offset.y - tiling.x) / tiling.y, offset.x / tiling.x + frame);
		return data;
	}

	/// <summary>
	/// Frames of an animated sprite sit side by side on the atlas.
	/// </summary>
	public void SetFrame(int f)
	{
		frame = f;
		UpdateMaterial();
	}

	public void UpdateColor(Color c)
	{
		color = c;
		if (rend == null) rend = GetComponent<Renderer>();
		if (rend != null && rend.material != null) rend.material.color = c;
	}

	protected void UpdateMaterial()
	{
		if (rend == null) rend = GetComponent<Renderer>();
		if (rend == null || rend.material == null) return;
		rend.material.mainTextureScale = tiling;
		rend.material.mainTextureOffset = new Vector2(offset.x + frame * tiling.x, offset.y);
		rend.material.color = color;
	}

	/// <summary>
	/// Drops the quad's own material copy so the object is drawn fresh from its shared material.
	/// </summary>
	public void DestroyAndResetMesh()
	{
		if (rend == null) rend = GetComponent<Renderer>();
		if (rend != null && rend.sharedMaterial != null)
		{
			rend.material = new Material(rend.sharedMaterial);
		}
		frame = 0;
	}
}
