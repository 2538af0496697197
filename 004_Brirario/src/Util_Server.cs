/*
 * Static helpers that turn numbers and times into display text: lenient parsing, Roman numerals,
 * cash grouping with K and M shortening, ordinals, distances, countdowns and time-ago phrases.
 * Several methods keep intermediate values in static fields and one static StringBuilder rather
 * than locals, so these are shared by every call. Time spans use fixed factors of 60 seconds, 24
 * hours, 30-day months and 365-day years.
 */
using System;

public static class Util_Server
{
	/// <summary>
	/// TryParse sets its out value to 0 on failure, so bad input and a parsed 0 both return 0.
	/// </summary>
	public static int Int_TryParse(string parseStr)
	{
		tryParseIntRet = 0;
		int.TryParse(parseStr, out tryParseIntRet);
		return tryParseIntRet;
	}

	public static long Long_TryParse(string parseStr)
	{
		tryParseLongRet = 0;
		long.TryParse(parseStr, out tryParseLongRet);
		return tryParseLongRet;
	}
	
	/// <summary>
	/// Parsing follows the current culture's decimal separator.
	/// </summary>
	public static float Float_TryParse(string parseStr)
	{
		tryParseFloatRet = 0;
		float.TryParse(parseStr, out tryParseFloatRet);
		return tryParseFloatRet;
	}
    
    private static int tryParseIntRet = 0;
    private static long tryParseLongRet = 0;
    private static float tryParseFloatRet = 0;

	private static string cashStr;
	
	/// <summary>
	/// Gives an empty string outside 1 to 3999. Otherwise it takes the largest symbol that fits and
	/// recurses on the remainder. Example: 1994 becomes M, then CM for 994, XC for 94 and IV for 4,
	/// giving MCMXCIV.
	/// </summary>
	public static string FormatRomanNumber(int number)
	{
		if (number < 0 || number > 3999) {
			return string.Empty;
		}
		
		if (number < 1) {
			return string.Empty;
		}
		if (number >= 1000) {
			return "M" + FormatRomanNumber(number - 1000);
		}
		if (number >= 900) {
			return "CM" + FormatRomanNumber(number - 900);
		}
		if (number >= 500) {
			return "D" + FormatRomanNumber(number - 500);
		}
		if (number >= 400) {
			return "CD" + FormatRomanNumber(number - 400);
		}
		if (number >= 100) {
			return "C" + FormatRomanNumber(number - 100);
		}
		if (number >= 90) {
			return "XC" + FormatRomanNumber(number - 90);
		}
		if (number >= 50) {
			return "L" + FormatRomanNumber(number - 50);
		}
		if (number >= 40) {
			return "XL" + FormatRomanNumber(number - 40);
		}
		if (number >= 10) {
			return "X" + FormatRomanNumber(number - 10);
		}
		if (number >= 9) {
			return "IX" + FormatRomanNumber(number - 9);
		}
		if (number >= 5) {
			return "V" + FormatRomanNumber(number - 5);
		}
		if (number >= 4) {
			return "IV" + FormatRomanNumber(number - 4);
		}
		if (number >= 1) {
			return "I" + FormatRomanNumber(number - 1);
		}
		return string.Empty;
	}

	/// <summary>
	/// Writes a sign, then groups the absolute value in threes, padding the inner groups to three
	/// digits. With shorten, a million or more returns one-decimal millions with M, and 10,000 or
	/// more is divided by 1000 and suffixed K. Examples: 1234567 gives 1,234,567, shortened 25300
	/// gives 25K, and shortened 1500000 gives 1.5M.
	/// </summary>
	public static string FormatCash(int cash, bool shorten = false)
	{
		cashStr = cash >= 0 ? string.Empty : "-";
		if (cash < 0) {
			cash = -cash;
		}

		if (shorten && cash >= 1000000) {
			return FormatFloat((float)cash / 1000000) + "M";
		}
		bool shortenCash = shorten && cash >= 10000;
		bool pushChar = shortenCash && cash >= 10000;

		if (shortenCash) {
			cash = cash/1000;
		}

		int million = cash/1000000;
		if (cash >= 1000000) {
			// A count of a thousand millions or more adds one more comma group, so 2147 millions
			// is written 2,147, before the thousands.
			cashStr += (million >= 1000 ? million / 1000 + "," + IntAddLeadingZero(million % 1000) : million.ToString()) + ",";
		}

		if (cash >= 1000) {
			int thousand = (cash % 1000000) / 1000;
			if (cash >= 1000000) {
				cashStr += IntAddLeadingZero(thousand) + ",";
			}
			else {
				cashStr += thousand + ",";
			}

			int hundred = cash % 1000;
		cashStr += IntAddLeadingZero(hundred);
		}
		else {
			cashStr += cash;
		}

		if (pushChar) {
		cashStr += "K";
		}
		return cashStr;
	}

	/// <summary>
	/// Follows the same steps on a long. After the modulo, the lower groups are below a million, so
	/// they are cast to int.
	/// </summary>
	public static string FormatCash(long cash, bool shorten = false)
	{
		cashStr = cash >= 0 ? string.Empty : "-";
		if (cash < 0) {
			cash = -cash;
		}

		if (shorten && cash >= 1000000) {
			return FormatFloat((float)cash / 1000000) + "M";
		}
		bool shortenCash = shorten && cash >= 10000;
		bool pushChar = shortenCash && cash >= 10000;

		if (shortenCash) {
			cash = cash/1000;
		}

		long million = cash/1000000;
		if (cash >= 1000000) {
			cashStr += (million >= 1000 ? million / 1000 + "," + IntAddLeadingZero((int)(million % 1000)) : million.ToString()) + ",";
		}

		if (cash >= 1000) {
			int thousand = (int)(cash % 1000000) / 1000;
			if (cash >= 1000000) {
			cashStr += IntAddLeadingZero(thousand) + ",";
			}
			else {
				cashStr += thousand + ",";
			}

			int hundred = (int)(cash % 1000);
			cashStr += IntAddLeadingZero(hundred);
		}
		else {
			cashStr += cash;
		}

		if (pushChar) {
			cashStr += "K";
		}
		return cashStr;
	}
	
	/// <summary>
	/// A tens digit of 1 forces th, so 11, 12 and 13 give 11th, 12th and 13th, while 21 gives 21st
	/// and 102 gives 102nd.
	/// </summary>
	public static string FormatOrdinal(int val)
	{
		int ones = val % 10;
		int tens = val / 10 % 10;
		string suffix;
		
		if (tens == 1) {
			suffix = "th";
		}
		else {
			switch(ones) {
			case 1:
				suffix = "st";
				break;
			case 2:
				suffix = "nd";
				break;
			case 3:
				suffix = "rd";
				break;
			default:
				suffix = "th";
				break;
			}
		}
		
		return val.ToString()+suffix;
	}
	
	/// <summary>
	/// Whole values print without decimals and others are rounded to one decimal, so 3.0 gives 3
	/// and 2.46 gives 2.5.
	/// </summary>
	public static string FormatFloat(float val)
	{
		if (val - (int)val == 0) {
			return val.ToString("F0");
		}
		return val.ToString("F1");
	}

	/// <summary>
	/// Prints kilometers, a comma and truncated tens of meters as two digits: 12345 gives 12,34 and
	/// 1050 gives 1,05.
	/// </summary>
	public static string FormatDistance(int distance)
	{
		int meters = distance % 1000;
		return (distance/1000) + "," +(meters<100 ? "0" : string.Empty) + meters/10;	
	}
	/// <summary>
	/// Pads to three digits, for example 7 to 007 and 45 to 045.
	/// </summary>
	public static string IntAddLeadingZero(int c) {
		string s = string.Empty;
		if (c < 10) {
			s = "00" + c;
		}
		else if (c < 100) {
			s = "0" + c;
		}
		else {
			s = string.Empty + c;
		}
		return s;
	}

	/// <summary>
	/// Buffer for ToTimeString_SERVER, emptied at the start of each call.
	/// </summary>
	private static System.Text.StringBuilder sb = new System.Text.StringBuilder(32);
	const string DAYS = " days ";
	const string DAY = " day ";
	const string TIME_SEPARATOR = ":";
	const string ZERO_TIME = "00:00";
	const string ZERO = "0";

	/// <summary>
	/// Spans are in seconds, used by GetTimeAgoString_SERVER.
	/// </summary>
	const uint _HOUR = 3600; // 1 hour
	const uint _DAY = 24 * _HOUR; // 1 day
	const uint _WEEK = 7 * _DAY; // 1 week
	const uint _MONTH = 30 * _DAY; // 1 month
	const uint _YEAR = 365 * _DAY; // 1 year

	private static float formattedDays = 0;
	private static float formattedHours = 0;
	private static float formattedMinutes = 0;
	private static float formattedSeconds = 0;

	/// <summary>
	/// Writes optional days, then hours only when hours or days are nonzero, then mm:ss. Without
	/// needDays, hours do not wrap at 24. Example: 90061 gives 1 day 01:01:01, or 25:01:01 without
	/// days. 3725 gives 01:02:05, and 65 gives 01:05.
	/// </summary>
	public static string ToTimeString_SERVER (this int time, bool needDays = true)
	{
		if (time <= 0) {
			return ZERO_TIME;
		}
		
		sb.Length = 0;
		
		formattedSeconds = time % 60;
		time /= 60;
		formattedMinutes = time % 60;
		time /= 60;
		
		if (needDays) {
			formattedHours = time % 24;
			time /= 24;
			formattedDays = time;
		} else {
			formattedHours = time;
			formattedDays = 0;
		}
		
		if (formattedDays > 0) {
			sb.Append(formattedDays).Append (formattedDays > 1 ? DAYS : DAY);
		}
		if (formattedHours > 0 || formattedDays > 0)
		{
			if (formattedHours < 10)
				sb.Append (ZERO);
			sb.Append (formattedHours).Append (TIME_SEPARATOR);
		}
		if (formattedMinutes < 10)
			sb.Append (ZERO);
		sb.Append (formattedMinutes).Append (TIME_SEPARATOR);
		
		if (formattedSeconds < 10)
			sb.Append (ZERO);
		sb.Append (formattedSeconds);
		
		return sb.ToString();
	}
	
	/// <summary>
	/// Fractions round up, so 59.2 seconds shows 01:00.
	/// </summary>
	public static string ToTimeString_SERVER (this float timer, bool needDays = true)
	{
		if (timer <= 0) {
			return ZERO_TIME;
		}
		return ToTimeString_SERVER((int)Math.Ceiling((double)timer), needDays);
	}
	
	public static string ToTimeString_SERVER (this double timer, bool needDays = true)
	{
		if (timer <= 0) {
			return ZERO_TIME;
		}
		return ToTimeString_SERVER((int)Math.Ceiling((float)timer), needDays);
	}
	
	/// <summary>
	/// Chooses a phrase from the seconds between dateTime and now, using a singular phrase below
	/// twice each unit. Example: 150 seconds gives 2 mins ago, 5400 gives an hour ago, and 40 days
	/// gives a month ago.
	/// </summary>
	public static string GetTimeAgoString_SERVER(this DateTime dateTime, DateTime now)
	{
		TimeSpan diff = now - dateTime;
		
		uint diffInt = (uint)diff.TotalSeconds;
		
		string ret = string.Empty;
		
		if (diffInt < 60) {
			ret = "just now";
		} else if (diffInt < 2 * 60)
		{
			ret = "a min ago";
		} else if (diffInt < _HOUR) {
			ret = diff.Minutes + " mins ago";
		} else if (diffInt < 2 * _HOUR) {
			ret = "an hour ago";
		} else if (diffInt < _DAY) {
			ret = diff.Hours + " hrs ago";
		} else if (diffInt < 2 * _DAY) {
			ret = "a day ago";
		} else if (diffInt < _MONTH) {
			ret = diff.Days + " days ago";
		} else if (diffInt < 2 * _MONTH) {
			ret = "a month ago";
		}
		else if (diffInt < _YEAR) {
			ret = diff.Days / 30 + " months ago";
		}
		else if (diffInt < 2 * _YEAR) {
			ret = "a year ago";
		} else{
			ret = diff.Days / 365 + " years ago";
		}
		
		return ret;
	}
}
