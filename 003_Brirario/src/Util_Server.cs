/*
 * Turns numbers, money, ordinals, distances and second counts into display strings, and parses
 * numbers with a zero fallback. Several methods build their result in static fields (cashStr, the
 * parse targets, the time parts and a shared StringBuilder), and each call resets those fields
 * first. FormatCash uses FormatFloat for its millions form and IntAddLeadingZero for its
 * three-digit groups. The float and double time overloads round up and then hand off to the int
 * overload.
 */
using System.Linq;
using System.Text;
using System;

public static class Util_Server
{
	private static string cashStr;

	private static int tryParseIntRet = 0;
	/// <summary>
	/// Returns 0 when parsing fails, because TryParse writes 0 to its out target in that case; the
	/// long and float versions below behave the same way.
	/// </summary>
	public static int Int_TryParse(string parseStr)
	{
		Util_Server.tryParseIntRet = 0;
		int.TryParse(parseStr, out Util_Server.tryParseIntRet);
		return Util_Server.tryParseIntRet;
	}

	private static long tryParseLongRet = 0;
	public static long Long_TryParse(string parseStr)
	{
		Util_Server.tryParseLongRet = 0;
		long.TryParse(parseStr, out Util_Server.tryParseLongRet);
		return Util_Server.tryParseLongRet;
	}

	private static float tryParseFloatRet = 0f;
	public static float Float_TryParse(string parseStr)
	{
		Util_Server.tryParseFloatRet = 0f;
		float.TryParse(parseStr, out Util_Server.tryParseFloatRet);
		return Util_Server.tryParseFloatRet;
	}

	/// <summary>
	/// Emits the largest fitting symbol or subtractive pair and recurses on the remainder, so 1994
	/// gives M, CM, XC and IV, which is MCMXCIV. Values outside 1 to 3999, including 0, give an
	/// empty string.
	/// </summary>
	public static string FormatRomanNumber(int number)
	{
		if (number < 0 || number > 3999)
		{
			return string.Empty;
		}
		if (number < 1)
		{
			return string.Empty;
		}
		if (number >= 1000)
		{
			return "M" + FormatRomanNumber(number - 1000);
		}
		if (number >= 900)
		{
			return "CM" + FormatRomanNumber(number - 900);
		}
		if (number >= 500)
		{
			return "D" + FormatRomanNumber(number - 500);
		}
		if (number >= 400)
		{
			return "CD" + FormatRomanNumber(number - 400);
		}
		if (number >= 100)
		{
			return "C" + FormatRomanNumber(number - 100);
		}
		if (number >= 90)
		{
			return "XC" + FormatRomanNumber(number - 90);
		}
		if (number >= 50)
		{
			return "L" + FormatRomanNumber(number - 50);
		}
		if (number >= 40)
		{
			return "XL" + FormatRomanNumber(number - 40);
		}
		if (number >= 10)
		{
			return "X" + FormatRomanNumber(number - 10);
		}
		if (number >= 9)
		{
			return "IX" + FormatRomanNumber(number - 9);
		}
		if (number >= 5)
		{
			return "V" + FormatRomanNumber(number - 5);
		}
		if (number >= 4)
		{
			return "IV" + FormatRomanNumber(number - 4);
		}
		if (number >= 1)
		{
			return "I" + FormatRomanNumber(number - 1);
		}
		return string.Empty;
	}

	/// <summary>
	/// Groups digits by thousands with commas: 1234567 gives 1, then 234 padded, then 567, so
	/// 1,234,567. With shorten, a million or more becomes one decimal plus M (1.2M), and 10000 or
	/// more becomes truncated thousands plus K, so 25900 gives 25K.
	/// </summary>
	public static string FormatCash(int cash, bool shorten = false)
	{
		Util_Server.cashStr = ((cash < 0) ? "-" : "");
		if (cash < 0)
		{
			cash = -cash;
		}
		if (shorten && cash >= 1000000)
		{
			return Util_Server.FormatFloat((float)cash / 1000000f) + "M";
		}
		bool flag = shorten && cash >= 10000;
		if (flag)
		{
			cash /= 1000;
		}
		if (cash >= 1000000)
		{
			// Millions are not split any further, so 2147483647 gives 2147,483,647.
			Util_Server.cashStr = string.Concat(Util_Server.cashStr, cash / 1000000, ",");
		}
		if (cash >= 1000)
		{
			// Only groups after the first are padded, so 1500 gives 1,500 and not 001,500.
			int num = cash % 1000000 / 1000;
			if (cash >= 1000000)
			{
				Util_Server.cashStr = Util_Server.cashStr + Util_Server.IntAddLeadingZero(num) + ",";
			}
			else
			{
				Util_Server.cashStr = Util_Server.cashStr + num + ",";
			}
			int value = cash % 1000;
			Util_Server.cashStr += Util_Server.IntAddLeadingZero(value);
		}
		else
		{
			Util_Server.cashStr += cash;
		}
		if (flag)
		{
			Util_Server.cashStr += "K";
		}
		return Util_Server.cashStr;
	}

	public static string FormatCash(long cash, bool shorten = false)
	{
		Util_Server.cashStr = ((cash < 0L) ? "-" : "");
		if (cash < 0L)
		{
			cash = -cash;
		}
		if (shorten && cash >= 1000000L)
		{
			return Util_Server.FormatFloat((float)cash / 1000000f) + "M";
		}
		bool flag = shorten && cash >= 10000L;
		if (flag)
		{
			cash /= 1000L;
		}
		if (cash >= 1000000L)
		{
			Util_Server.cashStr = string.Concat(Util_Server.cashStr, cash / 1000000L, ",");
		}
		if (cash >= 1000L)
		{
			int num = (int)(cash % 1000000L) / 1000;
			if (cash >= 1000000L)
			{
				Util_Server.cashStr = Util_Server.cashStr + Util_Server.IntAddLeadingZero(num) + ",";
			}
			else
			{
				Util_Server.cashStr = Util_Server.cashStr + num + ",";
			}
			int value = (int)(cash % 1000L);
			Util_Server.cashStr += Util_Server.IntAddLeadingZero(value);
		}
		else
		{
			Util_Server.cashStr += cash;
		}
		if (flag)
		{
			Util_Server.cashStr += "K";
		}
		return Util_Server.cashStr;
	}

	/// <summary>
	/// A tens digit of 1 forces th, as in 11th, 12th and 112th. Otherwise the last digit picks st,
	/// nd or rd, giving 22nd and 103rd. Negative values leave a negative remainder and so get th.
	/// </summary>
	public static string FormatOrdinal(int val)
	{
		int num = val % 10;
		string str;
		if (val / 10 % 10 == 1)
		{
			str = "th";
		}
		else
		{
			switch (num)
			{
			case 1:
				str = "st";
				break;
			case 2:
				str = "nd";
				break;
			case 3:
				str = "rd";
				break;
			default:
				str = "th";
				break;
			}
		}
		return val.ToString() + str;
	}

	/// <summary>
	/// Return floating point number to string. If we don't care about precision of floating point, use this instead to avoid unnecessary .0 fractions
	/// </summary>
	/// <param name="val"></param>
	/// <returns></returns>
	public static string FormatFloat(float val)
	{
		// Whole values drop the fraction, so 3 gives 3. Other values keep one rounded decimal, so
		// 1.234567 gives 1.2 and 2.96 gives 3.0.
		if (val - (int)val == 0f)
		{
			return val.ToString("F0");
		}
		return val.ToString("F1");
	}

	/// <summary>
	/// Writes the thousands, a comma, then the next two digits with the last digit truncated: 12345
	/// gives 12,34 and 12050 gives 12,05. The added 0 pads remainders under 100.
	/// </summary>
	public static string FormatDistance(int distance)
	{
		int num = distance % 1000;
		return distance / 1000 + "," + ((num < 100) ? "0" : "") + num / 10;
	}

	/// <summary>
	/// Pads to three digits for the FormatCash groups, so 7 gives 007 and 45 gives 045.
	/// </summary>
	public static string IntAddLeadingZero(int c)
	{
		string text = "";
		if (c < 10)
		{
			text = "00" + c;
		}
		else if (c < 100)
		{
			text = "0" + c;
		}
		else
		{
			text = string.Concat(c);
		}
		return text;
	}

	private const string DAYS = " days ";
	private const string DAY = " day ";
	private const string TIME_SEPARATOR = ":";
	private const string ZERO_TIME = "00:00";
	private const string ZERO = "0";
	private static float formattedDays = 0f;
	private static float formattedHours = 0f;
	private static float formattedMinutes = 0f;
	private static float formattedSeconds = 0f;
	private static StringBuilder sb = new StringBuilder(32);
	/// <summary>
	/// Splits a count of seconds into seconds, minutes, hours and, with needDays, days. For
	/// example, 90061 gives 1 day 01:01:01, or 25:01:01 without needDays. Hours appear only when
	/// hours or days are above zero, so 125 gives 02:05, and zero or less gives 00:00.
	/// </summary>
	public static string ToTimeString_SERVER(this int time, bool needDays = true)
	{
		if (time <= 0)
		{
			return "00:00";
		}
		// Resets the shared builder instead of allocating a new one on each call.
		Util_Server.sb.Length = 0;
		Util_Server.formattedSeconds = (float)(time % 60);
		time /= 60;
		Util_Server.formattedMinutes = (float)(time % 60);
		time /= 60;
		if (needDays)
		{
			Util_Server.formattedHours = (float)(time % 24);
			time /= 24;
			Util_Server.formattedDays = (float)time;
		}
		else
		{
			Util_Server.formattedHours = (float)time;
			Util_Server.formattedDays = 0f;
		}
		if (Util_Server.formattedDays > 0f)
		{
			Util_Server.sb.Append(Util_Server.formattedDays).Append((Util_Server.formattedDays > 1f) ? " days " : " day ");
		}
		if (Util_Server.formattedHours > 0f || Util_Server.formattedDays > 0f)
		{
			if (Util_Server.formattedHours < 10f)
			{
				Util_Server.sb.Append("0");
			}
			Util_Server.sb.Append(Util_Server.formattedHours).Append(":");
		}
		if (Util_Server.formattedMinutes < 10f)
		{
			Util_Server.sb.Append("0");
		}
		Util_Server.sb.Append(Util_Server.formattedMinutes).Append(":");
		if (Util_Server.formattedSeconds < 10f)
		{
			Util_Server.sb.Append("0");
		}
		Util_Server.sb.Append(Util_Server.formattedSeconds);
		return Util_Server.sb.ToString();
	}

	public static string ToTimeString_SERVER(this float timer, bool needDays = true)
	{
		if (timer <= 0f)
		{
			return "00:00";
		}
		// Rounds up, so 0.2 seconds shows as 00:01 rather than 00:00.
		return ToTimeString_SERVER((int)Math.Ceiling((double)timer), needDays);
	}

	public static string ToTimeString_SERVER(this double timer, bool needDays = true)
	{
		if (timer <= 0.0)
		{
			return "00:00";
		}
		return ToTimeString_SERVER((int)Math.Ceiling((double)((float)timer)), needDays);
	}

	private const uint _HOUR = 3600u;

	private const uint _DAY = 86400u;

	private const uint _WEEK = 604800u;

	private const uint _MONTH = 2592000u;

	private const uint _YEAR = 31536000u;

	/// <summary>
	/// Buckets the elapsed seconds from dateTime to now. Under 60 is just now and under 120 is a
	/// min ago, followed by counts of minutes, hours and days, then months as days/30 and years as
	/// days/365. So 45 days (3888000 s) gives a month ago, and 100 days gives 3 months ago.
	/// </summary>
	public static string GetTimeAgoString_SERVER(this DateTime dateTime, DateTime now)
	{
		TimeSpan timeSpan = now - dateTime;
		uint num = (uint)timeSpan.TotalSeconds;
		string result = string.Empty;
		if (num < 60u)
		{
			result = "just now";
		}
		else if (num < 120u)
		{
			result = "a min ago";
		}
		else if (num < 3600u)
		{
			// Below an hour the Minutes component equals the total minutes, just as Hours does
			// below a day.
			result = timeSpan.Minutes + " mins ago";
		}
		else if (num < 7200u)
		{
			result = "an hour ago";
		}
		else if (num < 86400u)
		{
			result = timeSpan.Hours + " hrs ago";
		}
		else if (num < 172800u)
		{
			result = "a day ago";
		}
		else if (num < 2592000u)
		{
			result = timeSpan.Days + " days ago";
		}
		else if (num < 5184000u)
		{
			result = "a month ago";
		}
		else if (num < 31536000u)
		{
			result = timeSpan.Days / 30 + " months ago";
		}
		else if (num < 63072000u)
		{
			result = "a year ago";
		}
		else
		{
			result = timeSpan.Days / 365 + " years ago";
		}
		return result;
	}
}
