using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Keeps a TextMesh on this object, driven from the localized text. Outline and shadow are child
/// objects named "Outline" and "Shadow", found by name, so renaming them creates duplicates.
/// </summary>
[RequireComponent(typeof(TextMesh))]
[ExecuteInEditMode]
public class GUI_TextMesh : MonoBehaviour
{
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

	public float outlineWidth = 1f;

	[Header("Shadow")]
	public bool needShadow;

	public Color shadowColor = Color.black;

	public Vector2 shadowDirection = new Vector2(1f, -2f);

	[Header("Gradient")]
	public bool useGradient;

	public Color gradientTopColor = Color.white;

	public Color gradientCenterColor = Color.white;

	public Color gradientBottomColor = Color.white;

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

	private TextMesh[] outlines = new TextMesh[4];

	[HideInInspector]
	public string pureText;

	private TextMesh shadowTM;

	private void Awake()
	{
		textMesh = GetComponent<TextMesh>();
		// The shared material is read, not a per-object copy, so outline and shadow children
		// render with the same material as the main text.
		textMeshMaterial = ((Renderer)((Component)textMesh).GetComponent<MeshRenderer>()).sharedMaterial;
		Transform val = ((Component)this).transform.Find("Shadow");
		if ((Object)val != (Object)null)
		{
			shadow = ((Component)val).gameObject;
		}
		val = ((Component)this).transform.Find("Outline");
		if ((Object)val != (Object)null)
		{
			outline = ((Component)val).gameObject;
		}
		// The width is scaled once in Awake, so calling Awake again or changing scaleWidth later
		// does not rescale it.
		if (scaleWidth)
		{
			width *= CGame.GetWidthAspectScale();
		}
	}

	public void Start()
	{
		if ((Object)textMesh != (Object)null && LocalizationId != string.Empty)
		{
			textMesh.SetText(Localization.Localize(LocalizationId), font, true, true);
		}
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
		// In the editor the child is always looked up again by name, because the cached reference
		// is not kept across reloads. Without this lookup, a second outline would be built next to
		// the saved one.
		if (!Application.isPlaying || (needOutline && (Object)outline == (Object)null))
		{
			Transform val = ((Component)this).transform.Find("Outline");
			if ((Object)val != (Object)null)
			{
				outline = ((Component)val).gameObject;
			}
		}
		if ((Object)outline != (Object)null || !needOutline)
		{
			return;
		}
		// Clears the cached outline meshes before the new set is built, so UpdateOutlines refills
		// them from the new children.
		DestroyOutlines2();
		outline = new GameObject("Outline");
		outline.transform.parent = ((Component)this).transform;
		outline.transform.localPosition = V3.zero;
		outline.transform.localScale = V3.one;
		outline.transform.localRotation = V4.identity;
		// Four copies are offset diagonally by outlineWidth and pushed 0.025 back in z so they
		// draw behind the main text. For example, outlineWidth 1 places them at (1,-1), (1,1),
		// (-1,1) and (-1,-1).
		for (int i = 0; i < 4; i++)
		{
			GameObject go = new GameObject();
			TextMesh val2 = go.AddComponent<TextMesh>();
			((Component)val2).gameObject.layer = ((Component)this).gameObject.layer;
			((Component)val2).transform.parent = outline.transform;
			((Component)val2).transform.localRotation = V4.identity;
			((Component)val2).transform.localScale = V3.one;
			MeshRenderer component = ((Component)val2).GetComponent<MeshRenderer>();
			((Renderer)component).shadowCastingMode = ShadowCastingMode.Off;
			((Renderer)component).receiveShadows = false;
			((Renderer)component).lightProbeUsage = LightProbeUsage.Off;
			((Renderer)component).reflectionProbeUsage = ReflectionProbeUsage.Off;
			outlines[i] = val2;
			switch (i)
			{
			case 0:
				((Component)val2).transform.localPosition = new Vector3(outlineWidth, 0f - outlineWidth, 0.025f);
				break;
			case 1:
				((Component)val2).transform.localPosition = new Vector3(outlineWidth, outlineWidth, 0.025f);
				break;
			case 2:
				((Component)val2).transform.localPosition = new Vector3(0f - outlineWidth, outlineWidth, 0.025f);
				break;
			case 3:
				((Component)val2).transform.localPosition = new Vector3(0f - outlineWidth, 0f - outlineWidth, 0.025f);
				break;
			}
		}
	}

	public void UpdateOutlines()
	{
		if (needOutline)
		{
			CreateOutlines();
			if ((Object)outline != (Object)null)
			{
				outline.transform.localScale = V3.one;
				outline.transform.localRotation = V4.identity;
				if ((Object)textMesh == (Object)null)
				{
					textMesh = GetComponent<TextMesh>();
				}
				textMeshMaterial = ((Renderer)((Component)textMesh).GetComponent<MeshRenderer>()).sharedMaterial;
				Color color = outlineColor;
				// The outline fades with the text. For example, outline alpha 1 on text alpha 0.5
				// gives 0.5.
				color.a *= textMesh.color.a;
				// The loop follows the child count, but the cache holds only four entries, so more
				// than four children under "Outline" would overrun it.
				for (int i = 0; i < outline.transform.childCount; i++)
				{
					if ((Object)outlines[i] == (Object)null)
					{
						outlines[i] = ((Component)outline.transform.GetChild(i)).GetComponent<TextMesh>();
					}
					TextMesh val = outlines[i];
					val.anchor = textMesh.anchor;
					val.alignment = textMesh.alignment;
					((Renderer)((Component)val).GetComponent<MeshRenderer>()).material = textMeshMaterial;
					val.color = color;
					val.font = textMesh.font;
					val.characterSize = textMesh.characterSize;
					val.fontStyle = textMesh.fontStyle;
					val.lineSpacing = textMesh.lineSpacing;
					val.richText = textMesh.richText;
					// The copies show pureText, which may differ from the text shown by the main
					// mesh.
					val.text = pureText;
				}
			}
		}
		else
		{
			// Outside play mode nothing is destroyed, so turning needOutline off in the editor
			// leaves the children in place.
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
		if ((Object)outline == (Object)null && !Application.isPlaying)
		{
			Transform val = ((Component)this).transform.Find("Outline");
			if ((Object)val != (Object)null)
			{
				outline = ((Component)val).gameObject;
			}
		}
		if (outlines != null)
		{
			for (int i = 0; i < 4; i++)
			{
				outlines[i] = null;
			}
		}
		if ((Object)outline != (Object)null)
		{
			// DestroyImmediate with allowDestroyingAssets true is used so this also works in edit
			// mode, where Destroy is not allowed.
			Object.DestroyImmediate(outline, true);
		}
	}

	public void CreateShadow()
	{
		if (!Application.isPlaying || (needShadow && (Object)shadow == (Object)null))
		{
			Transform val = ((Component)this).transform.Find("Shadow");
			if ((Object)val != (Object)null)
			{
				shadow = ((Component)val).gameObject;
			}
		}
		// A shadow is created only when none exists yet, so its offset comes from shadowDirection
		// at creation time. Changing the direction later does not move an existing shadow.
		if (!((Object)shadow != (Object)null) && needShadow)
		{
			DestroyShadow2();
			shadow = new GameObject("Shadow");
			shadow.transform.parent = ((Component)this).transform;
			shadow.transform.localScale = V3.one;
			TextMesh val2 = shadow.AddComponent<TextMesh>();
			((Component)val2).gameObject.layer = ((Component)this).gameObject.layer;
			((Component)val2).transform.localRotation = V4.identity;
			((Component)val2).transform.localScale = V3.one;
			((Component)val2).transform.localPosition = new Vector3(shadowDirection.x, shadowDirection.y, 0.04f);
			MeshRenderer component = shadow.GetComponent<MeshRenderer>();
			((Renderer)component).shadowCastingMode = ShadowCastingMode.Off;
			((Renderer)component).receiveShadows = false;
			((Renderer)component).lightProbeUsage = LightProbeUsage.Off;
			((Renderer)component).reflectionProbeUsage = ReflectionProbeUsage.Off;
		}
	}

	public void UpdateShadow()
	{
		if (needShadow)
		{
			CreateShadow();
			if ((Object)shadow != (Object)null)
			{
				if ((Object)textMesh == (Object)null)
				{
					textMesh = GetComponent<TextMesh>();
				}
				textMeshMaterial = ((Renderer)((Component)textMesh).GetComponent<MeshRenderer>()).sharedMaterial;
				if ((Object)shadowTM == (Object)null)
				{
					shadowTM = shadow.GetComponent<TextMesh>();
				}
				((Component)shadowTM).transform.localScale = V3.one;
				((Component)shadowTM).transform.localRotation = V4.identity;
				shadowTM.anchor = textMesh.anchor;
				shadowTM.alignment = textMesh.alignment;
				((Renderer)((Component)shadowTM).GetComponent<MeshRenderer>()).material = textMeshMaterial;
				Color color = shadowColor;
				// As with the outline, the shadow alpha is multiplied by the text alpha.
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
			// Like the outline, the shadow is removed only in play mode.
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
		if ((Object)shadow == (Object)null && !Application.isPlaying)
		{
			Transform val = ((Component)this).transform.Find("Shadow");
			if ((Object)val != (Object)null)
			{
				shadow = ((Component)val).gameObject;
			}
		}
		if ((Object)shadow != (Object)null)
		{
			Object.DestroyImmediate(shadow, true);
			shadow = null;
		}
	}

	public void UpdateGradient()
	{
		if (useGradient)
		{
			// Gradient and texture fill both replace the renderer material, so turning the
			// gradient on also turns the texture off.
			if (useTexture)
			{
				useTexture = false;
			}
			Material sharedMaterial = ((Renderer)((Component)this).GetComponent<MeshRenderer>()).sharedMaterial;
			// The font atlas texture is carried over into the new material so the glyphs still
			// render.
			Texture mainTexture = sharedMaterial.mainTexture;
			// Each call allocates a new material instance and discards the previous one.
			Material val = new Material((!useCenterGradientColor) ? Shader.Find("Custom/Custom Text Gradient") : Shader.Find("Custom/Custom Text TripleGradient"));
			if (useCenterGradientColor)
			{
				val.SetColor("_CenterGradientColor", gradientCenterColor);
			}
			val.SetColor("_TopGradientColor", gradientTopColor);
			val.SetColor("_BottomGradientColor", gradientBottomColor);
			val.mainTexture = mainTexture;
			((Renderer)((Component)this).GetComponent<MeshRenderer>()).material = val;
		}
	}

	public void UpdateTexture()
	{
		if (useTexture)
		{
			Material sharedMaterial = ((Renderer)((Component)this).GetComponent<MeshRenderer>()).sharedMaterial;
			Texture mainTexture = sharedMaterial.mainTexture;
			Material val = new Material(Shader.Find("Custom/Custom Text Textured"));
			val.mainTexture = mainTexture;
			val.SetTexture("_Wallpaper", texture);
			val.SetVector("_WallpaperTiling", new Vector4(textureTiling.x, textureTiling.y, 0f, 0f));
			((Renderer)((Component)this).GetComponent<MeshRenderer>()).material = val;
		}
	}

	public void SetSize(Vector2 size)
	{
		// The size is truncated to whole units. For example, 199.7 becomes 199.
		width = (int)size.x;
		height = (int)size.y;
	}
}
