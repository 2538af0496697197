/*
 * Every frame, writes uvs and color into the material's _UVs and _Color. Start picks the shared
 * material in edit mode or when asked, and otherwise the renderer's own instance.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaterialDoubleAdditiveAnimator : MonoBehaviour
{
	public Vector4 uvs;
	public Color color;
	public Renderer renderer;
	public bool useSharedMaterial;
	
	private Material mat;

	public void Start()
	{
		if (useSharedMaterial || !Application.isPlaying)
		{
			mat = renderer.sharedMaterial;
		}
		else
		{
			mat = renderer.material;
		}
	}
	
	private void Update()
	{
		mat.SetVector("_UVs", uvs);
		mat.SetColor("_Color", color);
	}
}
