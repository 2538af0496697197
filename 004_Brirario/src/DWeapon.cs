/*
 * Models a weapon part with evolve, damage and reload levels and socketed modifiers keyed by slot.
 * It is backed by a WeaponDatas record looked up by the part ID and cached. As in DVehicle, the
 * value constructors clamp the levels and build a socket-item string. AttackPoint passes that
 * string to GW_Manager to get AP, and SetSocket and Set rebuild it. The reload level is stored
 * under coL and is clamped against the cooldown upgrade list.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class DWeapon : DItem
{
	protected int _evolveLevel = 0;
	protected int _damageLevel = 0;
	protected int _reloadLevel = 0;
	protected Dictionary<int, DSocketable> _modifiers = new Dictionary<int, DSocketable>();
	/// <summary>
	/// Rebuilt from modifiers by RefreshItemsString. It goes stale if the dictionary is edited
	/// directly.
	/// </summary>
	private string _itemsString = string.Empty;

	private WeaponDatas _data = null;

	public int evolveLevel { get { return _evolveLevel; } set { _evolveLevel = value; } }
	public int damageLevel { get { return _damageLevel; } set { _damageLevel = value; } }
	public int reloadLevel { get { return _reloadLevel; } set { _reloadLevel = value; } }
	public Dictionary<int, DSocketable> modifiers { get { return _modifiers; } }

	public int PartID { get { return SpecialID; } }
	public float AttackPoint	{
		get	{
			// The four vehicle positions get -1, then come the part ID and levels, and an extra
			// null precedes the items string.
			return GW_Manager.GetBaseHpAndAP(-1, -1, -1, -1, PartID, evolveLevel, damageLevel, reloadLevel, false, null, _itemsString).AP; 
		}
	}

	/// <summary>
	/// Skips clamping and the string refresh, so all levels stay 0.
	/// </summary>
	public DWeapon() : base(eItemID.weapon, 0)
	{
	}

	public DWeapon(int partID, int evolveLevel, int damageLevel, int reloadLevel, Dictionary<int, DSocketable> md) : base(eItemID.weapon, partID)
	{
		_evolveLevel = evolveLevel;
		_damageLevel = damageLevel;
		_reloadLevel = reloadLevel;

		_modifiers = md;

		CheckValues();
		RefreshItemsString();
	}

	/// <summary>
	/// A missing eL means 0, and there is no migration step here. Damage is read from daL and
	/// reload from coL, and int.Parse throws on non-numeric text. Modifiers are not read.
	/// </summary>
	public DWeapon(int partID, Hashtable data) : base(eItemID.weapon, partID)
	{
		evolveLevel = data["eL"] != null ? int.Parse(data["eL"].ToString()) : 0;
		damageLevel = data["daL"] != null ? int.Parse(data["daL"].ToString()) : 0;
		reloadLevel = data["coL"] != null ? int.Parse(data["coL"].ToString()) : 0;

		CheckValues();
		RefreshItemsString();
	}

	public override eItemCategory Category { get { return eItemCategory.weapon; } }
	/// <summary>
	/// A null lookup result is not cached, so each access retries the lookup.
	/// </summary>
	public WeaponDatas Data {
		get {
			if (_data == null) {
				_data = WeaponDatas.GetDatas(PartID);
			}
			return _data;
		}
	}

	public override int GetPrestigePointToGet()
	{
		return Data != null ? Data.prestigePoint : 0;
	}

	public Hashtable ToHashtable()
	{
		return new Hashtable {
			{"eL", evolveLevel.ToString()},
			{"daL", damageLevel.ToString()},
			{"coL", reloadLevel.ToString()}
		};
	}

	/// <summary>
	/// Copies without clamping. With needToSetModifier, the modifier dictionary is shared with dw
	/// rather than copied.
	/// </summary>
	public void Set(DWeapon dw, bool needToSetModifier = true)
	{
		if (_specialID1 != dw.PartID) {
			_data = null;
		}
		_specialID1 = dw.PartID;
		_evolveLevel = dw.evolveLevel;
		_damageLevel = dw.damageLevel;
		_reloadLevel = dw.reloadLevel;

		if (needToSetModifier) {
			_modifiers = dw.modifiers;
			RefreshItemsString();
		}
	}

	/// <summary>
	/// Clamps reload to the cooldown list and damage to the damage list for the current evolve
	/// level, then clamps evolve to evolveRequirement. Negatives become 0, and null or empty lists
	/// skip the check. Example: with 3 requirements, evolve 5 becomes 2.
	/// </summary>
	private void CheckValues()
	{
		if (Data != null) {
			if (Data.GetCooldownUpgradeValues(evolveLevel) != null && Data.GetCooldownUpgradeValues(evolveLevel).Count > 0) {
				if (reloadLevel >= Data.GetCooldownUpgradeValues(evolveLevel).Count) {
					reloadLevel = Math.Max(Data.GetCooldownUpgradeValues(evolveLevel).Count-1, 0);
				}
				if (reloadLevel < 0) {
					reloadLevel = 0;
				}
			}

			if (Data.GetDamageUpgradeValues(evolveLevel) != null && Data.GetDamageUpgradeValues(evolveLevel).Count > 0) {
				if (damageLevel >= Data.GetDamageUpgradeValues(evolveLevel).Count) {
					damageLevel = Math.Max(Data.GetDamageUpgradeValues(evolveLevel).Count-1, 0);
				}
				if (damageLevel < 0) {
					damageLevel = 0;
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

	public static DWeapon GetStock(int partID)
	{
		DWeapon dw = new DWeapon(partID, 0, 0, 0, new Dictionary<int, DSocketable>());

		return dw;
	}

	/// <summary>
	/// Slots at or beyond socketSlotCount, or any slot when Data is null, are ignored. An occupied
	/// slot is overwritten.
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
	/// Multiplies from 1 or sums from 0 the effect values of matching user items. No match returns
	/// that starting value.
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

	private void RefreshItemsString()
	{
		_itemsString = GW_Manager.AppendSocketItemString(string.Empty, modifiers);
	}
}
