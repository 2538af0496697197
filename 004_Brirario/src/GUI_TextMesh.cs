/*
 * Draws a TextMesh with optional extras: a drop shadow, a four-copy outline, a colour gradient or
 * a tiled texture fill. Awake caches the TextMesh, its shared material and any existing "Shadow"
 * and "Outline" children, so objects saved from edit mode are reused rather than duplicated. Start
 * applies localization and then swaps in a gradient or textured material. UpdateShadow and
 * UpdateOutlines build their child objects on demand and then copy the main text's font, size,
 * layout, material and pureText into them, so they must be called again after pureText or styling
 * changes. Removing either effect only takes place while the game is playing.
 */
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(TextMesh))]
[ExecuteInEditMode]
public class GUI_TextMesh : MonoBehaviour
{
	/// <summary>
	/// Nothing in this class reads this field; the shadow and outline copies take their string from
	/// pureText.
	/// </summary>
	[Multiline]
	public string text = "New Text";

	public const float OUTLINE_DIST = 0.025f;

	public const float SHADOW_DIST = 0.04f;

	public float maxCharacterSize = 5f;

	public bool scaleWidth;

	public float width = 200f;

	public float height = 30f;

	[Space(10f)]
	public string LocalizationId = string.Empty;

	[Header("Outline")]
	public bool needOutline;

	public Color outlineColor = Color.black;

	/// <summary>
	/// Local x and y offset of each outline copy; for example, 1 places the four copies at (1,-1),
	/// (1,1), (-1,1) and (-1,-1).
	/// </summary>
	public float outlineWidth = 1f;

	[Header("Shadow")]
	public bool needShadow;

	public Color shadowColor = Color.black;

	/// <summary>
	/// Local x and y offset of the shadow child; the default (1,-2) puts it one unit right and two
	/// down.
	/// </summary>
	public Vector2 shadowDirection = new Vector2(1f, -2f);

	[Header("Gradient")]
	public bool useGradient;

	public Color gradientTopColor = Color.white;

	public Color gradientCenterColor = Color.white;

	public Color gradientBottomColor = Color.white;

	/// <summary>
	/// When true, UpdateGradient uses the three-colour shader with gradientCenterColor; otherwise
	/// it uses the two-colour shader.
	/// </summary>
	public bool useCenterGradientColor;

	[Header("Texture")]
	public bool useTexture;

	public Texture2D texture;

	public Vector2 textureTiling = Vector2.one;

	[Header("Font")]
	public eFont font = eFont.Font1;

	private TextMesh textMesh;

	private Material textMeshMaterial;

	private GameObject shadow;

	private GameObject outline;

	/// <summary>
	/// Four slots matching the outline's children. CreateOutlines fills them, UpdateOutlines
	/// refills empty ones from the children, and DestroyOutlines2 nulls them.
	/// </summary>
	private TextMesh[] outlines = new TextMesh[4];

	[HideInInspector]
	public string pureText;

	private TextMesh shadowTM;

	private void Awake()
	{
		textMesh = GetComponent<TextMesh>();
		// Cached so the shadow and outline copies can be given the same material as the main text.
		textMeshMaterial = textMesh.GetComponent<MeshRenderer>().sharedMaterial;
		Transform child = transform.Find("Shadow");
		if (child != null)
		{
			shadow = child.gameObject;
		}
		child = transform.Find("Outline");
		if (child != null)
		{
			outline = child.gameObject;
		}
		// Applied once in Awake; for example, a width of 200 with a returned scale of 1.5 becomes
		// 300.
		if (scaleWidth)
		{
			width *= CGame.GetWidthAspectScale();
		}
	}

	public void Start()
	{
		if (textMesh != null && LocalizationId != string.Empty)
		{
			textMesh.SetText(Localization.Localize(LocalizationId), font, true, true);
		}
		// Gradient runs first and sets useTexture to false, so when both flags are set only the
		// gradient material ends up applied.
		if (useGradient)
		{
			UpdateGradient();
		}
		if (useTexture)
		{
			UpdateTexture();
		}
	}

	private void OnValidate()
	{
	}

	public void CreateOutlines()
	{
		// In edit mode the child is always looked up by name; while playing, it is looked up only
		// when an outline is wanted and none is cached.
		if (!Application.isPlaying || (needOutline && outline == null))
		{
			Transform child = transform.Find("Outline");
			if (child != null)
			{
				outline = child.gameObject;
			}
		}
		// An existing outline is never rebuilt, so changing outlineWidth later does not move
		// copies that already exist.
		if (outline != null || !needOutline)
		{
			return;
		}
		DestroyOutlines2();
		outline = new GameObject("Outline");
		outline.transform.parent = transform;
		outline.transform.localPosition = V3.zero;
		outline.transform.localScale = V3.one;
		outline.transform.localRotation = V4.identity;
		// Builds four copies at diagonal offsets, each shifted 0.025 along local z from the main
		// text.
		for (int i = 0; i < 4; i++)
		{
			GameObject go = new GameObject();
			TextMesh outlineText = go.AddComponent<TextMesh>();
			outlineText.gameObject.layer = gameObject.layer;
			outlineText.transform.parent = outline.transform;
			outlineText.transform.localRotation = V4.identity;
			outlineText.transform.localScale = V3.one;
			MeshRenderer meshRenderer = outlineText.GetComponent<MeshRenderer>();
			// Each copy's renderer casts and receives no shadows and ignores light and reflection
			// probes.
			meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
			meshRenderer.receiveShadows = false;
			meshRenderer.lightProbeUsage = LightProbeUsage.Off;
			meshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
			outlines[i] = outlineText;
			switch (i)
			{
			case 0:
				outlineText.transform.localPosition = new Vector3(outlineWidth, 0f - outlineWidth, 0.025f);
				break;
			case 1:
				outlineText.transform.localPosition = new Vector3(outlineWidth, outlineWidth, 0.025f);
				break;
			case 2:
				outlineText.transform.localPosition = new Vector3(0f - outlineWidth, outlineWidth, 0.025f);
				break;
			case 3:
				outlineText.transform.localPosition = new Vector3(0f - outlineWidth, 0f - outlineWidth, 0.025f);
				break;
			}
		}
	}

	public void UpdateOutlines()
	{
		if (needOutline)
		{
			CreateOutlines();
			if (outline != null)
			{
				outline.transform.localScale = V3.one;
				outline.transform.localRotation = V4.identity;
				if (textMesh == null)
				{
					textMesh = GetComponent<TextMesh>();
				}
				textMeshMaterial = textMesh.GetComponent<MeshRenderer>().sharedMaterial;
				Color color = outlineColor;
				// The outline alpha is scaled by the text's alpha; for example, 1 × 0.5 gives 0.5,
				// so the outline fades with the text.
				color.a *= textMesh.color.a;
				// Loops over the actual children, filling any empty slot from the child at the
				// same index.
				for (int i = 0; i < outline.transform.childCount; i++)
				{
					if (outlines[i] == null)
					{
						outlines[i] = outline.transform.GetChild(i).GetComponent<TextMesh>();
					}
					TextMesh outlineText = outlines[i];
					outlineText.anchor = textMesh.anchor;
					outlineText.alignment = textMesh.alignment;
					// The children get the main text's current shared material, which includes any
					// gradient or textured material assigned earlier.
					outlineText.GetComponent<MeshRenderer>().material = textMeshMaterial;
					outlineText.color = color;
					outlineText.font = textMesh.font;
					outlineText.characterSize = textMesh.characterSize;
					outlineText.fontStyle = textMesh.fontStyle;
					outlineText.lineSpacing = textMesh.lineSpacing;
					outlineText.richText = textMesh.richText;
					outlineText.text = pureText;
				}
			}
		}
		else
		{
			// DestroyOutlines only acts while playing, so clearing needOutline in edit mode leaves
			// an existing outline in place.
			DestroyOutlines();
		}
	}

	private void DestroyOutlines()
	{
		if (Application.isPlaying)
		{
			DestroyOutlines2();
		}
	}

	private void DestroyOutlines2()
	{
		// In edit mode a child that is not cached is found by name so that it can still be
		// removed.
		if (outline == null && !Application.isPlaying)
		{
			Transform child = transform.Find("Outline");
			if (child != null)
			{
				outline = child.gameObject;
			}
		}
		if (outlines != null)
		{
			for (int i = 0; i < 4; i++)
			{
				outlines[i] = null;
			}
		}
		if (outline != null)
		{
			Object.DestroyImmediate(outline, true);
		}
	}

	public void CreateShadow()
	{
		if (!Application.isPlaying || (needShadow && shadow == null))
		{
			Transform child = transform.Find("Shadow");
			if (child != null)
			{
				shadow = child.gameObject;
			}
		}
		// A shadow is built only when one is wanted and none exists yet.
		if (!(shadow != null) && needShadow)
		{
			DestroyShadow2();
			shadow = new GameObject("Shadow");
			shadow.transform.parent = transform;
			shadow.transform.localScale = V3.one;
			TextMesh shadowText = shadow.AddComponent<TextMesh>();
			shadowText.gameObject.layer = gameObject.layer;
			shadowText.transform.localRotation = V4.identity;
			shadowText.transform.localScale = V3.one;
			// The position is set only at creation, so later changes to shadowDirection do not
			// move an existing shadow.
			shadowText.transform.localPosition = new Vector3(shadowDirection.x, shadowDirection.y, 0.04f);
			MeshRenderer meshRenderer = shadow.GetComponent<MeshRenderer>();
			meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
			meshRenderer.receiveShadows = false;
			meshRenderer.lightProbeUsage = LightProbeUsage.Off;
			meshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
		}
	}

	public void UpdateShadow()
	{
		if (needShadow)
		{
			CreateShadow();
			if (shadow != null)
			{
				if (textMesh == null)
				{
					textMesh = GetComponent<TextMesh>();
				}
				textMeshMaterial = textMesh.GetComponent<MeshRenderer>().sharedMaterial;
				if (shadowTM == null)
				{
					shadowTM = shadow.GetComponent<TextMesh>();
				}
				shadowTM.transform.localScale = V3.one;
				shadowTM.transform.localRotation = V4.identity;
				shadowTM.anchor = textMesh.anchor;
				shadowTM.alignment = textMesh.alignment;
				shadowTM.GetComponent<MeshRenderer>().material = textMeshMaterial;
				Color color = shadowColor;
				// As with the outline, the shadow's alpha is the product of shadowColor's alpha
				// and the text's alpha.
				color.a *= textMesh.color.a;
				shadowTM.color = color;
				shadowTM.font = textMesh.font;
				shadowTM.characterSize = textMesh.characterSize;
				shadowTM.fontStyle = textMesh.fontStyle;
				shadowTM.lineSpacing = textMesh.lineSpacing;
				shadowTM.richText = textMesh.richText;
				shadowTM.text = pureText;
			}
		}
		else
		{
			// Like the outline, the shadow is removed only while playing.
			DestroyShadow();
		}
	}

	private void DestroyShadow()
	{
		if (Application.isPlaying)
		{
			DestroyShadow2();
		}
	}

	private void DestroyShadow2()
	{
		if (shadow == null && !Application.isPlaying)
		{
			Transform child = transform.Find("Shadow");
			if (child != null)
			{
				shadow = child.gameObject;
			}
		}
		if (shadow != null)
		{
			Object.DestroyImmediate(shadow, true);
			// Clearing the reference lets the next CreateShadow build a fresh shadow.
			shadow = null;
		}
	}

	public void UpdateGradient()
	{
		if (useGradient)
		{
			// Gradient and texture are exclusive: enabling the gradient turns the texture flag
			// off.
			if (useTexture)
			{
				useTexture = false;
			}
			Material sharedMaterial = GetComponent<MeshRenderer>().sharedMaterial;
			// The current main texture is carried over so the glyphs are still sampled from the
			// same texture.
			Texture mainTexture = sharedMaterial.mainTexture;
			// Each call creates a new Material: the TripleGradient shader when a centre colour is
			// used, otherwise the two-colour Gradient shader.
			Material material = new Material((!useCenterGradientColor) ? Shader.Find("Custom/Custom Text Gradient") : Shader.Find("Custom/Custom Text TripleGradient"));
			if (useCenterGradientColor)
			{
				material.SetColor("_CenterGradientColor", gradientCenterColor);
			}
			material.SetColor("_TopGradientColor", gradientTopColor);
			material.SetColor("_BottomGradientColor", gradientBottomColor);
			material.mainTexture = mainTexture;
			GetComponent<MeshRenderer>().material = material;
		}
	}

	public void UpdateTexture()
	{
		if (useTexture)
		{
			Material sharedMaterial = GetComponent<MeshRenderer>().sharedMaterial;
			Texture mainTexture = sharedMaterial.mainTexture;
			// The glyph texture stays the main texture, and the texture field is layered in as
			// _Wallpaper, repeated by textureTiling; the vector's z and w are 0.
			Material material = new Material(Shader.Find("Custom/Custom Text Textured"));
			material.mainTexture = mainTexture;
			material.SetTexture("_Wallpaper", texture);
			material.SetVector("_WallpaperTiling", new Vector4(textureTiling.x, textureTiling.y, 0f, 0f));
			GetComponent<MeshRenderer>().material = material;
		}
	}

	public void SetSize(Vector2 size)
	{
		// The casts truncate; for example, (199.7, 30.9) sets width 199 and height 30.
		width = (int)size.x;
		height = (int)size.y;
	}
}
