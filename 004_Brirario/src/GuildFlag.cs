/*
 * Applies a guild flag to this object's material and can also capture the flag as a texture. The
 * flag is encoded as six one-byte IDs inside a long. PackDatasToLong builds that long, and SetFlag
 * reads it back using the same BitConverter byte order, so the two round-trip on one machine.
 * GetTexture renders the flag through the assigned camera into a 128x256 texture and then makes it
 * fully opaque.
 */
using System;
using UnityEngine;

public class GuildFlag : MonoBehaviour
{
	public Camera cam;
	public void SetFlag( long data)
	{
		// Byte i of the long holds the ID that PackDatasToLong wrote at position i. Bytes 6 and 7
		// are not read here.
		byte[] d = BitConverter.GetBytes(data);
		byte bgColor = d[0];
		byte pattern = d[1];
		byte border = d[2];
		byte borderColor = d[3];
		byte logo = d[4];
		byte logoColor = d[5];
		// Reading material gives this renderer its own material instance, so other objects that
		// share the original material keep their look.
		Material mat = GetComponent<MeshRenderer>().material;

		mat.SetColor(ShProperties._BackgroundColor, Util.GetColor(GuildFlagItemDatas.GetBackgroundColorByID(bgColor)));

		// The pattern, border and logo each pick a texture from their atlases in storage, along
		// with the scale and offset of their cell. The background gets only a colour.
		TextureInfo ti = TextureInfo.GetTextureInfo(pattern, CGame.Instance.storage.PatternAtlases);
		mat.SetTexture(ShProperties._PatternTexture, ti.texture);
		mat.SetTextureScale(ShProperties._PatternTexture, ti.scale);
		mat.SetTextureOffset(ShProperties._PatternTexture, ti.offset);

		ti = TextureInfo.GetTextureInfo(border, CGame.Instance.storage.BorderAtlases);
		mat.SetTexture(ShProperties._BorderTexture, ti.texture);
		mat.SetTextureOffset(ShProperties._BorderTexture, ti.offset);
		mat.SetTextureScale(ShProperties._BorderTexture, ti.scale);
		mat.SetColor(ShProperties._BorderColor, Util.GetColor(GuildFlagItemDatas.GetBorderColorByID(borderColor)));

		ti = TextureInfo.GetTextureInfo(logo, CGame.Instance.storage.LogoAtlases);
		mat.SetTexture(ShProperties._LogoTexture, ti.texture);
		mat.SetTextureOffset(ShProperties._LogoTexture, ti.offset);
		mat.SetTextureScale(ShProperties._LogoTexture, ti.scale);
		mat.SetColor(ShProperties._LogoColor, Util.GetColor(GuildFlagItemDatas.GetLogoColorByID(logoColor)));
	}

	/// <summary>
	/// For example, IDs 1, 2, 3, 4, 5, 6 fill bytes 0 to 5. On a little-endian machine that gives
	/// 0x0000060504030201, and the top two bytes stay zero.
	/// </summary>
	public static long PackDatasToLong(byte backgroundColorID, byte patternID, byte borderID, byte borderColorID, byte logoID, byte logoColorID)
	{
		byte[] ret = new byte[8];
		ret[0] = backgroundColorID;
		ret[1] = patternID;
		ret[2] = borderID;
		ret[3] = borderColorID;
		ret[4] = logoID;
		ret[5] = logoColorID;
		//Fill with zeros
		ret[6] = 0;
		ret[7] = 0;
		return BitConverter.ToInt64(ret, 0);
	}

	Texture2D GetTextureComponent()
	{
		// Without a camera nothing can be rendered, so null is returned.
		if (cam == null)
		{
			return null;
		}
		// The camera is switched on only for this capture and is switched off again before
		// returning.
		cam.gameObject.SetActive(true);
		// A new render target is allocated on every capture and destroyed once the pixels are read.
		RenderTexture rt = new RenderTexture(128, 256, 16, RenderTextureFormat.ARGB32);
		cam.targetTexture = rt;
		cam.Render();
		RenderTexture.active = rt;
		Texture2D newTex = new Texture2D(128, 256, TextureFormat.ARGB32, false);
		newTex.filterMode = FilterMode.Trilinear;
		newTex.anisoLevel = 4;

		RenderTexture.active = rt;
		newTex.ReadPixels(new Rect(0, 0, 128, 256), 0, 0);
		newTex.Apply(false);
		cam.targetTexture = null;
		RenderTexture.active = null;
		rt.Release();
		Destroy(rt);
		cam.gameObject.SetActive(false);
		return newTex;

	}
	public Texture2D GetTexture()
	{
		Texture2D newTex = GetTextureComponent();
		Color[] pixels = newTex.GetPixels();
		for (int i = 0; i < pixels.Length; i++)
		{
			// Alpha is forced to 1 on every pixel, so the captured flag is opaque whatever the
			// render left in the alpha channel.
			pixels[i] = new Color(pixels[i].r, pixels[i].g, pixels[i].b, 1f);
		}
		newTex.SetPixels(pixels);
		newTex.Apply(false);
		return newTex;
	}

}
