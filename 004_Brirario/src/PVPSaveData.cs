using System.Collections;

/// <summary>
/// The player's standing in one PvP tournament, kept in the user record ("psd", UserInfo
/// AddPVPToBulk/FromHashtable): score, the highest rank reached (whose rewards are taken), the car
/// last raced with, and the winning helper that scales the opponents' recorded scores.
/// </summary>
public class PVPSaveData
{
	public int PvpID;
	public float Score;
	public int MaxRank;
	public int MaxSubRank;
	public int LastSelectedVehicle = -1;
	public bool IsPlayed;
	/// <summary>
	/// Multiplies an opponent's recorded score during the race; each win adds the winner's share
	/// and each loss the loser's (GMPvP.OnEndGame).
	/// </summary>
	public float WinningHelper = 1f;

	public PVPSaveData(int pvpID)
	{
		PvpID = pvpID;
	}

	public PVPSaveData(Hashtable ht)
	{
		if (ht != null)
		{
			PvpID = ht["id"] != null ? Util.Int_TryParse(ht["id"].ToString()) : 0;
			Score = ht["s"] != null ? Util.Float_TryParse(ht["s"].ToString()) : 0;
			MaxRank = ht["mr"] != null ? Util.Int_TryParse(ht["mr"].ToString()) : 0;
			MaxSubRank = ht["msr"] != null ? Util.Int_TryParse(ht["msr"].ToString()) : 0;
			LastSelectedVehicle = ht["lsv"] != null ? Util.Int_TryParse(ht["lsv"].ToString()) : -1;
			IsPlayed = ht["p"] != null && Util.Int_TryParse(ht["p"].ToString()) == 1;
			WinningHelper = ht["wh"] != null ? Util.Float_TryParse(ht["wh"].ToString()) : 1f;
		}
	}

	/// <summary>
	/// The helper never falls below zero.
	/// </summary>
	public void AddWinningHelper(float value)
	{
		WinningHelper = UnityEngine.Mathf.Max(0f, WinningHelper + value);
	}

	public Hashtable ToHashtable()
	{
		Hashtable ht = new Hashtable();
		ht["id"] = PvpID.ToString();
		ht["s"] = Score.ToString();
		ht["mr"] = MaxRank.ToString();
		ht["msr"] = MaxSubRank.ToString();
		ht["lsv"] = LastSelectedVehicle.ToString();
		ht["p"] = IsPlayed ? "1" : "0";
		ht["wh"] = WinningHelper.ToString();
		return ht;
	}
}
