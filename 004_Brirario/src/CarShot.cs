/*
 * Renders the parent vehicle through its own camera into an offscreen 2:1 texture and turns the
 * result into a sprite whose alpha comes from a second render. Texture switches ambient light and
 * fog, the camera and the lights, renders, reads the pixels back, then switches them off again.
 * GetTexture calls it twice. The first render keeps its colors through the LUT post effect. Before
 * the second, every child renderer of the parent gets a white shader, and the post effect is
 * turned off. That render's red channel, plus the alpha of a shadow texture, becomes the sprite's
 * alpha.
 */
using UnityEngine;

public class CarShot : MonoBehaviour {

	public Camera camera;

	public int res = 256;

	public Vector2 spriteSize;

	public GameObject light1;
	public GameObject light2;

	[ContextMenu("Render")]
	public Texture2D Texture(bool needPostEffect) {

		if (camera == null)
			return null;
		
		// The ambient color is saved and put back at the end, but fog is not saved: it is always
		// set to true afterwards.
		Color origine_Color = RenderSettings.ambientLight;
		RenderSettings.ambientLight = new Color(0.6102941f, 0.5724f, 0.5250324f);
		RenderSettings.fog = false;

		var postEffect = camera.gameObject.GetComponent<ZZPostEffect>();
		// The post effect runs only when requested; it then gets the "world" LUT with a blend
		// factor of 0.
		postEffect.enabled = needPostEffect;

		if(needPostEffect) {
			var texture = Brirario.Game.ResourceManaging.AssetBundleManager.LoadResource<Texture2D>("basic", "world", false);
			postEffect.ColorCorrection_Blend_Factor = 0;
			postEffect.ChangeLUT_Zalvevio(texture, 0);
		}

		camera.gameObject.SetActive(true);

		if(light1 != null)
			light1.gameObject.SetActive(true);

		if (light2 != null)
			light2.gameObject.SetActive(true);

		// The texture is twice as wide as it is tall. With res 256 it is 512 by 256, with a 16-bit
		// depth buffer.
		RenderTexture rt = new RenderTexture(2 * res, res, 16);
		camera.targetTexture = rt;
		camera.Render();
		RenderTexture.active = rt;
		Texture2D texture_0 = new Texture2D(2 * res, res, TextureFormat.RGBA32, false);
		texture_0.filterMode = FilterMode.Trilinear;
		texture_0.anisoLevel = 4;
		RenderTexture.active = rt;
		// ReadPixels copies from RenderTexture.active, which is why rt is made active before this
		// call.
		texture_0.ReadPixels(new Rect(0, 0, 2 * res, res), 0, 0);
		texture_0.Apply(false);

		// Detaching rt here means later camera renders and pixel reads no longer go to it.
		camera.targetTexture = null;
		RenderTexture.active = null;

		camera.gameObject.SetActive(false);
		if(light1 != null)
			light1.gameObject.SetActive(false);

		if (light2 != null)
			light2.gameObject.SetActive(false);

		RenderSettings.ambientLight = origine_Color;
		RenderSettings.fog = true;

		return texture_0;
	}

	private Texture2D shadow;

	public Sprite GetTexture() {

		shadow = Resources.Load<Texture2D>("rendervehicle_shadow");

		if (shadow == null) {
			Debug.LogError("shadow is null", null);
		}

		//살짝 더 차 채도 살짝 높여줌
		Texture2D texture = this.Texture(true);

		//LOD0 LOD1 LOD2 모두 userBalanceShader Off
		MeshRenderer[] mRs = transform.parent.gameObject.GetComponentsInChildren<MeshRenderer>();
		SkinnedMeshRenderer[] smRs = transform.parent.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

		foreach(var item in mRs)
			item.material.shader = Shader.Find("DorleVio/Substance/cgWhite");
		
		foreach (var item in smRs)
			item.material.shader = Shader.Find("DorleVio/Substance/cgWhite");
		
		//LUT 처리 없는 차 텍스쳐 밑그림
		Texture2D shadow_car = this.Texture(false);

		shadow.Apply (false, false);
		Color[] sh = shadow.GetPixels ();
		Color[] arr = texture.GetPixels ();
		Color[] shadow_car_pixels = shadow_car.GetPixels();
		int width = texture.width;
		int shadow_width = shadow.width;
		// s1 maps car pixels onto the shadow texture. A 512-wide render and a 256-wide shadow give
		// 0.5, so car pixel (100, 40) samples shadow pixel (50, 20). The same factor is used for
		// y.
		float s1 = (float)shadow_width / (float)width;
		int xx = 0, yy = 0, x, y;
		for (int j = 0; j < arr.Length; ++j) {
			// GetPixels returns rows one after another, so the flat index j splits into column j %
			// width and row j / width.
			x = j % width;
			y = j / width;
			xx = (int)(((float)x) * s1);
			yy = (int)(((float)y) * s1);

			//그림자 합성(LUT 처리 없는 버전 + 야간에도 잘보이게 하려면 LUT처리 없는 버전)
			arr[j].a = shadow_car_pixels[j].r + sh[yy * shadow_width + xx].a;

		}
		texture.SetPixels (arr);
		texture.Apply (false);

		// The sprite takes the combined texture and the configured spriteSize as its scale.
		Sprite ss = new Sprite ();
		ss.SetRGBATexture (texture);
		ss.scale = spriteSize;
		return ss;
	}
}
