using UnityEngine;

/// <summary>
/// Chat text with emoji: each emoji (a character outside the basic plane, held as a surrogate pair)
/// is left out of the label's text, which keeps a space for it, and gets its own child object under
/// the label, named after its code point, where the emoji picture is drawn. The chat lines remove
/// those children (ClearEmoji) before setting new text.
/// </summary>
public class Emoji
{
	static Emoji instance;

	public static Emoji Get
	{
		get
		{
			if (instance == null) instance = new Emoji();
			return instance;
		}
	}

	public void SetUITextThatHasEmoji(TextMesh label, string text)
	{
		if (text == null) text = string.Empty;
		System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
			{
				GameObject go = new GameObject("emoji_" + char.ConvertToUtf32(text[i], text[i + 1]).ToString("x"));
				go.transform.parent = label.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				sb.Append("  ");
				i++;
			}
			else
			{
				sb.Append(text[i]);
			}
		}
		label.SetText(sb.ToString());
	}
}
