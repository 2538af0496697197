/*
 * Holds per-category metascore reward values, loaded from a semicolon-separated balance string
 * into a static dictionary, alongside a lazily created singleton whose Init runs once on first
 * access.
 */
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Compares eMetascore keys by value and hashes them by their underlying integer.
/// </summary>
public struct eMetascoreComparer : IEqualityComparer<eMetascore>
{
	public bool Equals(eMetascore x, eMetascore y)
	{
		return x == y;
	}

	public int GetHashCode(eMetascore obj)
	{
		return (int)obj;
	}
}

public class Metascore
{
	private static Metascore instance;
	public static Metascore Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new Metascore();
				instance.Init();
			}
			return instance;
		}
	}

	private static Dictionary<eMetascore, float> metascoreRewards;
	public static bool LoadMetascoreDatas(string balanceString)
	{
		// Values map to eMetascore by position, so "1.5;2" yields 0→1.5 and 1→2; an empty segment,
		// such as one left by a trailing ';', makes float.Parse throw. Each call replaces the
		// whole dictionary.
		string[] data = balanceString.Trim().Split(';');
		if (data != null)
		{
			metascoreRewards = new Dictionary<eMetascore, float>(new eMetascoreComparer());
			int i = 0;
			foreach (string s in data)
			{
				if (s != null)
				{
					float d = float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

					metascoreRewards.Add((eMetascore)i, d);
					++i;
				}
				else
				{
					return false;
				}
			}
		}
		return true;
	}

	public void Init()
	{

	}

	public void AddPoints(eMetascore type, float multiplier = 1.0f)
	{
		
	}
}
