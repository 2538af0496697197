/*
 * Fills a reward entry's name, quantity and icon through `GUI_2D`. It then makes each listed
 * particle system draw that same icon with an additive shader.
 */
using System.Collections.Generic;
using UnityEngine;
public class GUI_Reward_Item : MonoBehaviour
{
	public TextMesh lbl_name;
	public TextMesh lbl_qty;
	public ZZSprite icon;
	public List<ParticleSystem> particles;
	public void Init(DItem item, int qty)
	{
		GUI_2D.Instance.SetRewardGUI(item, qty, icon, lbl_qty, lbl_name, false, false);
		foreach (ParticleSystem particle in particles)
		{
			// Copies the icon's material, then its offset and tiling, so each particle shows the
			// same icon cell of the atlas.
			particle.GetComponent<Renderer>().material = icon.gameObject.GetComponent<Renderer>().material;
			Material p = particle.GetComponent<Renderer>().material;
			// The shader choice depends on the icon texture's name.
			if (p.mainTexture.name == "Icons_128px")
			{
				p.shader = Shader.Find("GardeMexGames/GUI/cgTransparentAdditiveAlphaSplit");
			}
			else
			{
				p.shader = Shader.Find("ZZSprite/VertexColored-Additive");
			}
			p.mainTextureOffset = icon.offset;
			p.mainTextureScale = icon.tiling;
		}
	}
}
