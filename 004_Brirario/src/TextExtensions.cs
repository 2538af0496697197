using UnityEngine;

/// <summary>
/// Text of the GUI labels. SetText sets the label's text in the language's font; colour tags
/// (&lt;color=#...&gt;) stay as rich text or are stripped.
/// </summary>
public static class TextExtensions
{
	/// <summary>
	/// applyGlyphs puts the font of the current language (font slot <paramref name="font"/>) on the
	/// label; applyColors keeps the colour tags, otherwise they are removed from the text.
	/// </summary>
	public static void SetText(this TextMesh textMesh, string text, eFont font = eFont.Font1, bool applyGlyphs = true, bool applyColors = true)
	{
		if (textMesh == null) return;
		if (text == null) text = string.Empty;

		if (applyGlyphs && font != eFont.None)
		{
			Font f = Localization.GetFont(font);
			if (f != null)
			{
				textMesh.font = f;
				MeshRenderer mr = textMesh.GetComponent<MeshRenderer>();
				Material m = Localization.GetMaterial(font);
				if (mr != null && m != null) mr.sharedMaterial = m;
			}
		}

		textMesh.richText = applyColors;
		textMesh.text = applyColors ? text : Util.RemoveColorString(text);

		// Outline and shadow copies show the text without colours.
		GUI_TextMesh guiText = textMesh.GetComponent<GUI_TextMesh>();
		if (guiText != null)
		{
			guiText.pureText = Util.RemoveColorString(text);
			guiText.UpdateOutlines();
		}
	}

	public static int GetLineCount(this TextMesh textMesh)
	{
		if (textMesh == null || string.IsNullOrEmpty(textMesh.text)) return 0;
		return textMesh.text.Split('\n').Length;
	}
}
