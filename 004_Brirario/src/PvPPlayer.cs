using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A player of a PvP tournament as the PvP commands return one (opponents 1014, top players
/// 1021): the profile of UserInfo with the car, gun and parts raced, the tournament score and
/// rank, and for an opponent the recorded run (timeline, MissionScore) and the points a win or a
/// loss against them brings.
/// </summary>
public class PvPPlayer : UserInfo
{
	public float Score;
	public int Rank;
	public int SubRank;
	public int Position;
	public int VIPPoints;

	public float MissionScore;
	public float WinScore;
	public float LoseScore;
	public float WinningHelper = 1f;
	public PVPTimeline timeline = new PVPTimeline();

	DVehicle _vehicle;
	DWeapon _weapon;
	List<DPart> _parts = new List<DPart>();

	public PvPPlayer(Hashtable ht)
	{
		if (ht == null)
			return;
		ID = ht["uid"] != null ? Util.Int_TryParse(ht["uid"].ToString()) : 0;
		Name = ht["n"] != null ? ht["n"].ToString() : string.Empty;
		AvatarID = ht["a"] != null ? Util.Int_TryParse(ht["a"].ToString()) : 0;
		GuildTag = ht["gt"] != null ? ht["gt"].ToString() : string.Empty;
		VIPPoints = ht["vip"] != null ? Util.Int_TryParse(ht["vip"].ToString()) : 0;
		Score = ht["sc"] != null ? Util.Float_TryParse(ht["sc"].ToString()) : 0;
		Position = ht["pos"] != null ? Util.Int_TryParse(ht["pos"].ToString()) : 0;
		MissionScore = ht["ms"] != null ? Util.Float_TryParse(ht["ms"].ToString()) : 0;
		WinScore = ht["ws"] != null ? Util.Float_TryParse(ht["ws"].ToString()) : 0;
		LoseScore = ht["ls"] != null ? Util.Float_TryParse(ht["ls"].ToString()) : 0;
		if (ht["tl"] != null && !string.IsNullOrEmpty(ht["tl"].ToString()))
			timeline = UnityEngine.JsonUtility.FromJson<PVPTimeline>(ht["tl"].ToString());

		// "vehicleID#evolve#fuel#armor", "partID#evolve#damage#reload", parts "partID#partID..."
		string[] f = ht["vd"] != null ? ht["vd"].ToString().Split('#') : new string[0];
		if (f.Length > 3)
			_vehicle = new DVehicle(Util.Int_TryParse(f[0]), Util.Int_TryParse(f[1]), Util.Int_TryParse(f[2]), Util.Int_TryParse(f[3]), new Dictionary<int, DSocketable>());
		f = ht["wd"] != null ? ht["wd"].ToString().Split('#') : new string[0];
		if (f.Length > 3)
			_weapon = new DWeapon(Util.Int_TryParse(f[0]), Util.Int_TryParse(f[1]), Util.Int_TryParse(f[2]), Util.Int_TryParse(f[3]), new Dictionary<int, DSocketable>());
		if (_vehicle != null && ht["vp"] != null)
		{
			foreach (string p in ht["vp"].ToString().Split('#'))
			{
				int partID = Util.Int_TryParse(p);
				if (partID > 0)
					_parts.Add(new DPart(_vehicle.VehicleID, partID, true, true));
			}
		}
	}

	public override DVehicle Vehicle
	{
		get { return _vehicle; }
		set { _vehicle = value; }
	}

	public override DWeapon Weapon
	{
		get { return _weapon; }
		set { _weapon = value; }
	}

	public override List<DPart> Parts
	{
		get { return _parts; }
		set { _parts = value; }
	}

	public override int GetVipLevel()
	{
		return VIPSystem.GetVIPLevelInfoByPoint(VIPPoints).level;
	}
}
