/*
 * Models a vehicle with evolve, fuel and armor levels and socketed modifiers keyed by slot. It is
 * backed by a VehicleDatas record looked up by the vehicle ID and cached. The value constructors
 * clamp the levels to that record's ranges and build a socket-item string from the modifiers.
 * DefensePoint passes that string to GW_Manager to compute HP. SetSocket, and Set when it copies
 * modifiers, rebuild the string. ToHashtable writes the levels under the keys the Hashtable
 * constructor reads.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class DVehicle : DItem
{
	protected int _evolveLevel = 0;
	protected int _fuelLevel = 0;
	protected int _armorLevel = 0;
	protected Dictionary<int, DSocketable> _modifiers = new Dictionary<int, DSocketable>();
	/// <summary>
	/// Built from modifiers by RefreshItemsString. It goes stale if the dictionary returned by
	/// modifiers is edited directly rather than through SetSocket or Set.
	/// </summary>
	private string _itemsString = string.Empty;

	/// <summary>
	/// Set clears this when the vehicle ID changes, so Data looks the record up again.
	/// </summary>
	private VehicleDatas _data = null;

	public int evolveLevel { get { return _evolveLevel; } set { _evolveLevel = value; } }
	public int fuelLevel { get { return _fuelLevel; } set { _fuelLevel = value; } }
	public int armorLevel { get { return _armorLevel; } set { _armorLevel = value; } }
	public Dictionary<int, DSocketable> modifiers { get { return _modifiers; } }

	public int VehicleID { get { return SpecialID; } }
	public float DefensePoint	{
		get	{
			// Passes -1 where DWeapon.AttackPoint passes its part ID and levels, and keeps only HP
			// from the result.
			return GW_Manager.GetBaseHpAndAP(VehicleID, evolveLevel, fuelLevel, armorLevel, -1, -1, -1, -1, false, _itemsString).HP;
		}
	}

	/// <summary>
	/// Skips CheckValues and RefreshItemsString, so the levels stay 0 and the items string stays
	/// empty.
	/// </summary>
	public DVehicle() : base(eItemID.vehicle, 0)
	{
	}

	public DVehicle(int vehicleID) : this(vehicleID, 0, 0, 0, new Dictionary<int, DSocketable>())
	{
	}

	public DVehicle(int vID, int evl, int fl, int arl, Dictionary<int, DSocketable> md) : base(eItemID.vehicle, vID)
	{
		_evolveLevel = evl;
		_fuelLevel = fl;
		_armorLevel = arl;

		// Stored by reference, so the caller's dictionary and this vehicle's modifiers are the
		// same object.
		_modifiers = md;

		CheckValues();
		RefreshItemsString();
	}

	/// <summary>
	/// Levels are parsed from strings under eL, fL and aL, and int.Parse throws on a present
	/// non-numeric value. A missing eL is marked -1 so the check below can tell it apart from a
	/// stored 0. Modifiers are not read and stay empty.
	/// </summary>
	public DVehicle(int vID, Hashtable data) : base(eItemID.vehicle, vID)
	{
		evolveLevel = data["eL"] != null ? int.Parse(data["eL"].ToString()) : -1;
		fuelLevel = data["fL"] != null ? int.Parse(data["fL"].ToString()) : 0;
		armorLevel = data["aL"] != null ? int.Parse(data["aL"].ToString()) : 0;

		// Example: fL 3 with no eL gives evolve 3, fuel 0 and armor 0. With no eL and fL 0, evolve
		// becomes 0.
		if (evolveLevel == -1) {
			if (fuelLevel > 0) {
				// This is migration data
				evolveLevel = fuelLevel;
				fuelLevel = 0;
				armorLevel = 0;
			}
			else {
				evolveLevel = 0;
			}
		}

		CheckValues();
		RefreshItemsString();
	}

	public override eItemCategory Category { get { return eItemCategory.vehicle; } }
	/// <summary>
	/// A null lookup result is not cached, so every access retries the lookup until a record is
	/// found.
	/// </summary>
	public VehicleDatas Data {
		get {
			if (_data == null) {
				_data = VehicleDatas.GetVehicleDatas(VehicleID);
			}
			return _data;
		}
	}

	/// <summary>
	/// Copies the ID and levels without clamping. With needToSetModifier, the dictionary is shared
	/// with dv rather than copied, and only this object's items string is rebuilt.
	/// </summary>
	public void Set(DVehicle dv, bool needToSetModifier = true)
	{
		if (_specialID1 != dv.SpecialID) {
			_data = null;
		}
		_specialID1 = dv.SpecialID;
		_evolveLevel = dv.evolveLevel;
		_fuelLevel = dv.fuelLevel;
		_armorLevel = dv.armorLevel;

		if (needToSetModifier) {
			_modifiers = dv.modifiers;
			RefreshItemsString();
		}
	}

	public override int GetPrestigePointToGet()
	{
		return Data != null ? Data.prestigePoint : 0;
	}

	/// <summary>
	/// Modifiers are not written, so a round trip through the Hashtable constructor drops them.
	/// </summary>
	public Hashtable ToHashtable()
	{
		return new Hashtable {
			{"aL", armorLevel.ToString()},
			{"fL", fuelLevel.ToString()},
			{"eL", evolveLevel.ToString()}
		};
	}

	/// <summary>
	/// Clamps armor and fuel to the last index of their upgrade lists for the current evolve level,
	/// and then clamps evolve to the last index of evolveRequirement. Negative levels become 0, and
	/// a null or empty list leaves its level as it is. Example: with 5 armor values, armor 7
	/// becomes 4. Armor and fuel are checked against the lists for evolve as it was before evolve's
	/// own clamp.
	/// </summary>
	private void CheckValues()
	{
		if (Data != null) {
			if (Data.GetArmorUpgradeValues(evolveLevel) != null && Data.GetArmorUpgradeValues(evolveLevel).Count > 0) {
				if (armorLevel >= Data.GetArmorUpgradeValues(evolveLevel).Count) {
					armorLevel = Math.Max(Data.GetArmorUpgradeValues(evolveLevel).Count-1, 0);
				}
				if (armorLevel < 0) {
					armorLevel = 0;
				}
			}

			if (Data.GetFuelUpgradeValues(evolveLevel) != null && Data.GetFuelUpgradeValues(evolveLevel).Count > 0) {
				if (fuelLevel >= Data.GetFuelUpgradeValues(evolveLevel).Count) {
					fuelLevel = Math.Max(Data.GetFuelUpgradeValues(evolveLevel).Count-1, 0);
				}
				if (fuelLevel < 0) {
					fuelLevel = 0;
				}
			}

			if (Data.evolveRequirement != null && Data.evolveRequirement.Count > 0) {
				if (evolveLevel >= Data.evolveRequirement.Count) {
					evolveLevel = Math.Max(Data.evolveRequirement.Count-1, 0);
				}
				if (evolveLevel < 0) {
					evolveLevel = 0;
				}
			}
		}
	}

	public static DVehicle GetStock(int vehicleID)
	{
		return new DVehicle(vehicleID);
	}
	
	/// <summary>
	/// Only armor and fuel carry levels; any other parameter gives 0.
	/// </summary>
	public int GetVehicleParameterValue(eVehicleParameters p)
	{
		switch (p) 
		{
		case eVehicleParameters.armor:
			return armorLevel;
		case eVehicleParameters.fuel:
			return fuelLevel;
		}
		return 0;
	}

	/// <summary>
	/// A slot at or beyond socketSlotCount is ignored without notice, as is any slot when Data is
	/// null. An occupied slot is overwritten.
	/// </summary>
	public void SetSocket(int slot, DSocketable socket)
	{
		if (_modifiers == null) {
			_modifiers = new Dictionary<int, DSocketable>();
		}

		if (Data != null && Data.socketSlotCount > slot) {
			if (!_modifiers.ContainsKey(slot)) {
				_modifiers.Add(slot, socket);
			}
			else {
				_modifiers[slot] = socket;
			}

			RefreshItemsString();
		}
	}

	public DSocketable GetModifier(int slot)
	{
		if (_modifiers != null && _modifiers.ContainsKey(slot)) {
			return _modifiers[slot];
		}
		return null;
	}

	public VehicleParameters GetModifierParameters()
	{
		VehicleParameters vp = new VehicleParameters();

		foreach (DSocketable ds in modifiers.Values) {
			vp.Set(ds);
		}

		return vp;
	}

	/// <summary>
	/// Multiplies from 1 or sums from 0 the effect values of user items of itemID. Example: effects
	/// 1.1 and 1.2 give 1.32 as a multiplier or 2.3 as a sum. No match gives 1 or 0.
	/// </summary>
	public float GetModifierItemValue(eItemID itemID, bool isMultiplier)
	{
		float value = isMultiplier ? 1 : 0;
		foreach (DSocketable ds in modifiers.Values) {
			if (ds.ItemID == itemID && ds.IsUserItem()) {
				if (isMultiplier) {
					value *= ds.GetEffectValue();
				}
				else {
					value += ds.GetEffectValue();
				}
			}
		}
		return value;
	}

	/// <summary>
	/// Returns -1 when level is negative, when level is past the list for the current evolve level,
	/// when the list or Data is missing, or when the parameter is neither armor nor fuel.
	/// </summary>
	public float GetVehicleParameterOnLevel(eVehicleParameters vehicleParam, int level)
	{
		if (level < 0) {
			return -1f;
		}

		switch (vehicleParam) {
		case eVehicleParameters.armor: {
				if (Data != null) {
					List<float> values = Data.GetArmorUpgradeValues(evolveLevel);
					if (values != null && values.Count > level) {
						return Data.GetArmorUpgradeValue(evolveLevel, level);
					}
				}
			}
			break;
		case eVehicleParameters.fuel: {
				if (Data != null) {
					List<float> values = Data.GetFuelUpgradeValues(evolveLevel);
					if (values != null && values.Count > level) {
						return Data.GetFuelUpgradeValue(evolveLevel, level);
					}
				}
			}
			break;
		}

		return -1f;
	}

	/// <summary>
	/// The vip bonus is added only to a real value, so a level value of 50 with vip 5 gives 55. The
	/// -1 result is returned unchanged.
	/// </summary>
	public float GetFuelVehicleParameterOnLevelWithVIP(int level, float vip = 0f)
	{
		float v = GetVehicleParameterOnLevel(eVehicleParameters.fuel, level);
		if (v >= 0) {
			return v + vip;
		}
		return v;
	}

	public float GetArmorVehicleParameterOnLevelWithVIP(int level, float vip = 0f)
	{
		float v = GetVehicleParameterOnLevel(eVehicleParameters.armor, level);
		if (v >= 0) {
			return v + vip;
		}
		return v;
	}

	/// <summary>
	/// Both known parameters have no unit text; any other parameter yields null.
	/// </summary>
	public string GetVehicleParameterMetric(eVehicleParameters vehicleParam)
	{
		switch (vehicleParam) {
		case eVehicleParameters.armor: return string.Empty;
		case eVehicleParameters.fuel: return string.Empty;
		}
		return null;
	}

	/// <summary>
	/// Starts from an empty prefix, so the string reflects only the current modifiers.
	/// </summary>
	private void RefreshItemsString()
	{
		_itemsString = GW_Manager.AppendSocketItemString(string.Empty, modifiers);
	}
}
