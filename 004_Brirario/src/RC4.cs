/// <summary>
/// Encrypt adds the key's first character code to each character of data, and Decrypt subtracts it,
/// so both wrap within char range and Decrypt reverses Encrypt for the same key. The class also
/// offers string extensions that run text through Localization.Localize, with LocalizeFormatted
/// then passing the result to string.Format.
/// </summary>
public static class RC4
{
	public static string Encrypt(string key, string data) {
		int keycode = 0;

		char[] outData = data.ToCharArray();

		for (int i = 0; i < data.Length; i++)
		{
			outData[i] = (char)(data[i] + key[keycode]);
			if(keycode >= key.Length) keycode = 0;
		}
		return new string(outData);
	}
	
	public static string Decrypt(string key, string data) {
		int keycode = 0;
		string outData = string.Empty;

		for (int i = 0; i < data.Length; i++)
		{
			char temp = (char)(data[i] - key[keycode]);
			outData += temp;
			if(keycode >= key.Length) keycode = 0;
		}
		return outData;
	}

	public static string Localize(this string text)
	{
		return Localization.Localize(text);
	}

	public static string LocalizeFormatted(this string text, params object[] args)
	{
		return string.Format(Localization.Localize(text), args);
	}

}
