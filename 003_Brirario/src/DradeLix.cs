/*
 * Holds the game's balance data and several small data types built from server strings. Balance is
 * a lazily created shared instance: Init reads the header fields from a hashtable, splits the
 * balance string on "|||", loads segments 4, 5, 21 and 7 through the vehicle, weapon and item
 * loaders and a key#value parser, and fills one lookup table per kind. AvatarDatas keeps a fixed
 * avatar list that is stepped through in list order. BundleDatas builds bundles first and then
 * attaches rewards to them. TimerSaveData round-trips a timer through a hashtable of short string
 * keys.
 */
using System.Collections.Generic;
using System;
using System.Collections;

public class Balance
{
    private static Balance _inst;

    #region PROPERTIES

    /// <summary>
    /// Created on first read and not locked, so two threads reading it at once can each build an
    /// instance.
    /// </summary>
    public static Balance Instance {
        get {
            if (_inst == null) {
                _inst = new Balance ();
            }

            return _inst;
        }
    }

    public int ID { get; private set; }

    public int Version { get; private set; }

    public int Platform { get; private set; }

    public string BalanceString { get; private set; }

    public bool IsValid { get; private set; }

    public Dictionary<int,VehicleDatas> _VehicleDatas { get; private set; } = new Dictionary<int, VehicleDatas> ();

    public Dictionary<int, WeaponDatas> _WeaponDatas { get; private set; } = new Dictionary<int, WeaponDatas> ();

	public Dictionary<string, ItemDatas> _ItemDatas { get; private set; } = new Dictionary<string, ItemDatas> ();

    public Dictionary<int,int> _GeneralDatas { get; private set; } = new Dictionary<int, int> ();

	public string LastModifytime { get; private set; }

    #endregion

    #region INITIALIZERS

    public Balance ()
    {
    }

    public Balance (Hashtable b)
    {
        Init (b);
    }

    #endregion

    #region METHODS

    /// <summary>
    /// Needs a string segment at index 21 or higher, because segments 4, 5, 7 and 21 are read by
    /// position.
    /// </summary>
    public void Init (Hashtable b)
    {
        ID = -1;
        Version = -1;
        Platform = -1;
        IsValid = false;

        int id = 0;
        // A value that fails to parse leaves id at 0, not -1, so only a literal -1 here stops the
        // load below.
        int.TryParse (b ["balanceID"].ToString (), out id);
        ID = id;

        int version = 0;
        int.TryParse (b ["version"].ToString (), out version);
        Version = version;

        int platNum = 0;
        int.TryParse (b ["platformID"].ToString (), out platNum);
        Platform = platNum;

        BalanceString = b ["balanceString"].ToString ();
		LastModifytime = b ["lt"].ToString ();

        if (ID == -1 || Version == -1 || Platform == -1 ||
            string.IsNullOrEmpty(BalanceString)) {
            // Returning here keeps IsValid false, and the tables still hold whatever an earlier
            // Init loaded, because they are cleared only after this check.
            return;
        }

        string[] mbStrings = BalanceString.Split(new string[]{"|||"}, StringSplitOptions.None);

        _VehicleDatas.Clear ();
        VehicleDatas.LoadVehicleDatas (mbStrings[4]);
        // A repeated id keeps its last row.
        for (int i = 0; i < VehicleDatas.datas.Count; i++) {
            _VehicleDatas[VehicleDatas.datas [i].vehicleID] = VehicleDatas.datas [i];
        }

        _WeaponDatas.Clear ();
        WeaponDatas.LoadWeaponDatas (mbStrings[5]);
        for (int i=0; i<WeaponDatas.datas.Count; i++) {
            _WeaponDatas[WeaponDatas.datas [i].partID] = WeaponDatas.datas [i];
        }

		_ItemDatas.Clear ();
		ItemDatas.LoadBalance (mbStrings[21]);
		for (int i=0; i<ItemDatas.datas.Count; i++) {
			// Items are keyed by id and SpecialID together, so one item id can hold several rows.
			_ItemDatas[GetItemUniqueKey((int)ItemDatas.datas [i].ItemID, ItemDatas.datas [i].SpecialID)] = ItemDatas.datas [i];
		}

        _GeneralDatas.Clear ();

        // Parses "key#value" pairs split by ';'. For "3#10;5#x;7", key 3 gets 10, key 5 gets 0
        // because a failed parse sets the value to 0, and "7" is skipped because it has no '#'.
        string[] generals = mbStrings[7].Split(';');
        foreach(string g in generals) {
            string[] key_value = g.Split('#');

            if (key_value.Length == 2) {
                int key = -1;
                int value = -1;

                int.TryParse(key_value[0], out key);
                int.TryParse(key_value[1], out value);

                if (key != -1) {
                    _GeneralDatas[key] = value;
                }
            }
        }

		// Data counts as valid only when all four tables hold at least one entry.
		if (_VehicleDatas.Count > 0 && _WeaponDatas.Count > 0 && _ItemDatas.Count > 0 && _GeneralDatas.Count > 0) {
            IsValid = true;
        }
    }

	/// <summary>
	/// For item 12 with SpecialID 3 this gives "12;3".
	/// </summary>
	public string GetItemUniqueKey(int itemID, int SpecialID)
	{
		return itemID + ";" + SpecialID;
	}

    /// <summary>
    /// A missing key and a key stored with 0 both return 0.
    /// </summary>
    public int GetGeneralData(int key)
    {
        int value = 0;
        if (_GeneralDatas.TryGetValue(key, out value))
        {
            return value;
        }

        return 0;
    }

    #endregion
}

public class AvatarDatas{
	public int ID;
	public string description;

	public AvatarDatas(){
	}

	public AvatarDatas(int id, string desc){
		this.ID = id;
		this.description = desc;
	}

	/// <summary>
	/// The list is not in ID order, and the next, previous and random lookups below follow list
	/// order, not ID order.
	/// </summary>
	public static List<AvatarDatas> datas = new List<AvatarDatas>(){
		new AvatarDatas(0, "AVATAR_desc_0"),
		new AvatarDatas(1, "AVATAR_desc_1"),
		new AvatarDatas(3, "AVATAR_desc_3"),
		new AvatarDatas(8, "AVATAR_desc_8"),
		new AvatarDatas(6, "AVATAR_desc_6"),
		new AvatarDatas(5, "AVATAR_desc_5"),
		new AvatarDatas(2, "AVATAR_desc_2"),
		new AvatarDatas(7, "AVATAR_desc_7"),
		new AvatarDatas(4, "AVATAR_desc_4"),
		new AvatarDatas(9, "AVATAR_desc_9"),
		new AvatarDatas(10, "AVATAR_desc_10"),
		new AvatarDatas(11, "AVATAR_desc_11")
	};

	public static AvatarDatas GetAvatar(int id){
		for (int i = 0; i < datas.Count; ++i) {
			if (datas [i].ID == id){
				return datas [i];
			}
		}

		return null;
	}

	/// <summary>
	/// The loop stops before the last entry, so the last avatar (ID 11) and any unknown ID wrap to
	/// the first entry. For ID 8 it returns ID 6.
	/// </summary>
	public static AvatarDatas GetNextAvatar(int actualID){
		for (int i = 0; i < datas.Count - 1; ++i) {
			if (datas [i].ID == actualID) {
				return datas [i + 1];
			}
		}
		return datas [0];
	}

	/// <summary>
	/// The loop starts at index 1, so the first avatar (ID 0) and any unknown ID wrap to the last
	/// entry, ID 11.
	/// </summary>
	public static AvatarDatas GetPrevAvatar(int actualID){
		for (int i = 1; i < datas.Count; ++i) {
			if (datas [i].ID == actualID) {
				return datas [i - 1];
			}
		}
		return datas [datas.Count - 1];
	}

	static System.Random rnd = new System.Random();
	public static AvatarDatas GetRandomAvatar() {
		// The upper bound of Next is exclusive, so any index of the list can be picked.
		return datas [rnd.Next(0, datas.Count)];
	}
}

public class BundleDatas{
	public static readonly List<eIAP> bundlePrices = new List<eIAP>(){
		eIAP.bundle_tier_1,
		eIAP.bundle_tier_2,
		eIAP.bundle_tier_3,
		eIAP.bundle_tier_4,
		eIAP.bundle_tier_5,
		eIAP.bundle_tier_6,
		eIAP.bundle_tier_7,
		eIAP.bundle_tier_8,
		eIAP.bundle_tier_9,
		eIAP.bundle_tier_10,
		eIAP.bundle_tier_15,
		eIAP.bundle_tier_20,
		eIAP.bundle_tier_25,
		eIAP.bundle_tier_30,
		eIAP.bundle_tier_35,
		eIAP.bundle_tier_40,
		eIAP.bundle_tier_45,
		eIAP.bundle_tier_50,
		eIAP.bundle_tier_60,
		eIAP.bundle_tier_75,
		eIAP.bundle_tier_80,
		eIAP.bundle_tier_90,
		eIAP.bundle_tier_100
	};

	public static List<DBundle> bundles = new List<DBundle>();

	/// <summary>
	/// Expects "bundleRows|rewardRows". Any other number of '|' parts returns false and leaves the
	/// current bundles untouched.
	/// </summary>
	public static bool LoadBundleDatas(string bundleString)
	{
		string[] bundleInfo = bundleString.Trim().Split('|');
		// Bundles are parsed before reward rows because each reward row finds its bundle through
		// GetBundleData.
		if (bundleInfo != null && bundleInfo.Length == 2) {
			bundles.Clear ();
			string[] perBundle = bundleInfo[0].Trim ().Split (';');
			if(perBundle != null){
				foreach(string d in perBundle){
					string[] data = d.Trim ().Split ('#');
					if (data != null) {
						int i = 0;
						// A row needs exactly 10 '#' fields and a non-blank first field, otherwise
						// it is skipped without an error.
						if (data.Length == 10 && data [i].Trim () != "") {
							int id = Util_Server.Int_TryParse (data [i++]);
							string name = data [i++];
							string localizedName = data [i++];
							eIAP iapType = (eIAP)Util_Server.Int_TryParse (data[i++]);
							int resolvedPrice = Util_Server.Int_TryParse (data[i++]);
							DBundle bnd = null;
							int originalPrice = Util_Server.Int_TryParse (data [i++]);
							// Each flag is true only when its field parses to exactly 1.
							bool isBestOffer = Util_Server.Int_TryParse (data [i++]) == 1;
							bool isMostPopular = Util_Server.Int_TryParse (data [i++]) == 1;
							bool isStarterBox = Util_Server.Int_TryParse (data [i++]) == 1;
							bool canBuyWithPP = Util_Server.Int_TryParse (data [i++]) == 1;

							bnd = new DBundle(eItemID.bundle, id, name, localizedName, resolvedPrice, iapType, null, originalPrice, null, isBestOffer, isMostPopular, canBuyWithPP, isStarterBox);

							bundles.Add(bnd);
						}
					}
				}
			}


			perBundle = bundleInfo[1].Trim ().Split (';');
			if (perBundle != null) {
				foreach (string d in perBundle) {
					string[] data = d.Trim ().Split ('#');
					if (data != null) {
						int i = 0;
						// A reward row needs exactly 6 fields. Its first field is matched against
						// a bundle's SpecialID, and a row with no match is dropped.
						if (data.Length == 6 && data [i].Trim () != "") {
							DBundle b = GetBundleData (Util_Server.Int_TryParse (data [i++]));
							if (b != null) {
								eItemID rewardItemID = (eItemID)Util_Server.Int_TryParse (data [i++]);
								int amount = Util_Server.Int_TryParse (data [i++]);
								int quality = Util_Server.Int_TryParse (data [i++]);
								int specialID = Util_Server.Int_TryParse (data [i++]);
								int level = Util_Server.Int_TryParse (data [i++]);
								b.InitReward ();
								b.Reward.AddItem(DItem.Create(rewardItemID, quality, specialID, 0, 0, 0, level), amount);
							}
						}
					}
				}
			}
		} else {
			return false;
		}

		return true;
	}

	/// <summary>
	/// A linear scan that returns the first bundle whose SpecialID matches, or null.
	/// </summary>
	public static DBundle GetBundleData(int bundleID)
	{
		for (int i = 0; i < bundles.Count; ++i) {
			if (bundles [i].SpecialID == bundleID)
				return bundles [i];
		}

		return null;
	}

	/// <summary>
	/// Picks at random among the bundles whose SpecialID is 0, and returns null if there are none.
	/// </summary>
	public static DBundle GetStarterBoxData(){
		List<DBundle> starters = new List<DBundle>();

		foreach (DBundle b in bundles) {
			if (b.SpecialID == 0) {
				starters.Add (b);
			}
		}

		if (starters.Count <= 0) {
			return null;
		}

		return starters [rnd.Next (0, starters.Count)];
	}

	private static System.Random rnd = new System.Random ();
}

public class AmmoDatas : ItemDatas{
	public int StarterAmmoPrice;
	public int IncreaseValue;
	public int StarterAmmo;
	public int AmmoIcon;

	public AmmoDatas(){

	}

	public AmmoDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, int starterAmmoPrice, int increaseValue, int starterAmmo, int ammoIcon)
	:base(itemID, eItemCategory.ammo, specialID, sellPrice, isAvailable){
		this.StarterAmmoPrice = starterAmmoPrice;
		this.IncreaseValue = increaseValue;
		this.StarterAmmo = starterAmmo;
		this.AmmoIcon = ammoIcon;

		// The buy price is a single coin entry equal to StarterAmmoPrice.
		this.BuyPrice = new DReward () {
			Items = new Dictionary<DItem, int>(){
				{new DItem(eItemID.coin), StarterAmmoPrice}
			}
		};
	}

}
public class SockettableGeneralItemDatas : ItemDatas{
	public float Value;
	public int NextItemIDToForge;
	public int ForgeCount;
	public int CashToForge;
	public int TimeToForge;
	public int GoldPriceToForge;
	public int PrestigePointToForge;

	private DReward _convertForm;
	private DReward _convertTo;

	public SockettableGeneralItemDatas(){

	}

	public SockettableGeneralItemDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, float value, int nextItemToForge, int forgeCount,
											int cashToForge, int timeToForge, int goldPriceToForge, int prestigePointToForge)
	:base(itemID, eItemCategory.socketableGeneralItem, specialID, sellPrice, isAvailable){
		this.Value = value;
		this.NextItemIDToForge = nextItemToForge;
		this.ForgeCount = forgeCount;
		this.CashToForge = cashToForge;
		this.TimeToForge = timeToForge;
		this.GoldPriceToForge = goldPriceToForge;
		this.PrestigePointToForge = prestigePointToForge;
	}

	/// <summary>
	/// Built on first call and cached, so a later change to ForgeCount is not reflected.
	/// </summary>
	public DReward GetConvertForm(){
		if (_convertForm == null) {
			_convertForm = new DReward () {
				Items = new Dictionary<DItem, int>(){
					{new DItem(this.ItemID, this.SpecialID), ForgeCount}
				}
			};
		}

		return _convertForm;
	}

	/// <summary>
	/// Uses the same ItemID, with NextItemIDToForge in the place where GetConvertForm passes
	/// SpecialID, at a count of 1. It is cached the same way as GetConvertForm.
	/// </summary>
	public DReward GetConvertTo(){
		if (_convertTo == null) {
			_convertTo = new DReward () {
				Items = new Dictionary<DItem, int>(){
					{new DItem(this.ItemID, NextItemIDToForge), 1}
				}
			};
		}

		return _convertTo;
	}

	public int GetPrestigePoint(){
		return this.PrestigePointToForge;
	}

	public override float GetEffectValue(){
		return Value;
	}

	/// <summary>
	/// Any NextItemIDToForge of 0 or below means the item has no forge step.
	/// </summary>
	public override bool IsForgeable(){
		return NextItemIDToForge > 0;
	}
}

public struct VehicleParametersSealed {
    public float turnSpeedMin;
    public float turnSpeedMax;
    public float maxTurnAngleMin;
    public float maxTurnAngleMax;
    public float driftMin;
    public float driftMax;
    public float suspension;

    public float turnSpeed;
    public float maxTurnAngle;

    public float hitSlowdown;
    public float drifting;
    public float beastModeFill;

    /// <summary>
    /// Each min/max pair starts equal to its one argument, and beastModeFill starts at 1.
    /// </summary>
    public VehicleParametersSealed(float ts, float mta, float dr, float susp) {
        this.turnSpeedMin = ts;
        this.turnSpeedMax = ts;
        this.maxTurnAngleMin = mta;
        this.maxTurnAngleMax = mta;
        this.driftMin = dr;
        this.driftMax = dr;
        this.suspension = susp;
        this.beastModeFill = 1f;

        // A struct constructor must assign every field before it returns, so the remaining fields
        // are set to zero here.
        this.turnSpeed = this.maxTurnAngle = this.hitSlowdown = this.drifting = 0f;
    }
}

public class TimerSaveData{
    /// <summary>
    /// Uses local time, so the result is negative once EndDate has passed. The default EndDate of
    /// DateTime.MaxValue gives a very large countdown.
    /// </summary>
    public double GetRechargeCountdown(){
        return (this.EndDate - System.DateTime.Now).TotalSeconds;
    }

    public eTimerType type;
    public int id;
    public int id2;
    public float maxTime = 1;
    /// <summary>
    /// Holds ticks, since EndDate is rebuilt from it with the DateTime(long) constructor.
    /// </summary>
    public long endTime;
    public System.DateTime EndDate = DateTime.MaxValue;
    public bool isSuccessful = true;
    public int extraParam;

    /// <summary>
    /// This field and isFree are not written by ToHashTable, so they are lost on a save and load.
    /// </summary>
    public bool isJustCompleted;
    public bool isFree;

    public TimerSaveData() {
    }

    public TimerSaveData(eTimerType type, int id, int id2, float maxTime, long endTime, bool isSuccess = true, int extraParam = 0) {
        this.type = type;
        this.id = id;
        this.id2 = id2;
        this.maxTime = maxTime;
        this.endTime = endTime;
        this.EndDate = new System.DateTime(endTime);
        this.isSuccessful = isSuccess;
        this.extraParam = extraParam;
    }

    /// <summary>
    /// Every value is stored as a string, and FromHashTable parses each one back.
    /// </summary>
    public Hashtable ToHashTable() {
        return new Hashtable {
            {"t", ((int)this.type).ToString()},
            {"i", this.id.ToString()},
            {"i2", this.id2.ToString()},
            {"m", this.maxTime.ToString()},
            {"e", this.endTime.ToString()},
            {"is", this.isSuccessful ? "1" : "0"},
            {"ep", this.extraParam.ToString()}
        };
    }

    /// <summary>
    /// Each missing key falls back to a default. A missing "e" gives endTime 0, so EndDate is year
    /// 1 and the countdown is already negative.
    /// </summary>
    public void FromHashTable(Hashtable ht) {
        this.type = (eTimerType)(ht["t"] != null ? int.Parse(ht["t"].ToString()) : 0);
        this.id = ht["i"] != null ? int.Parse(ht["i"].ToString()) : 0;
        this.id2 = ht["i2"] != null ? int.Parse(ht["i2"].ToString()) : 0;
        this.maxTime = ht["m"] != null ? float.Parse(ht["m"].ToString()) : 1f;
        this.endTime = ht["e"] != null ? long.Parse(ht["e"].ToString()) : 0;
        this.isSuccessful = ht["is"] != null ? int.Parse(ht["is"].ToString()) == 1 ? true : false : true;
        this.extraParam = ht["ep"] != null ? int.Parse(ht["ep"].ToString()) : 0;
        // EndDate is rebuilt after endTime is read, so the two stay consistent.
        this.EndDate = new System.DateTime(endTime);
    }
}
