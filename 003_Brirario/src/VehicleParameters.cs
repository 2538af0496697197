/*
 * Holds a vehicle's combined stats as plain float fields plus two DReward collections, extras and
 * abilities; the getters add the modifier items from both on top of the base fields.
 * GetVehicleParameter builds a total by summing, in a fixed order, the vehicle's stock parameters,
 * its fuel and armor upgrade values, equipped parts, vehicle modifiers, weapon upgrade values,
 * weapon stock parameters and weapon modifiers. The + operator performs every one of these sums
 * and returns a new instance with fresh DRewards. Set folds a single socketable's effect into the
 * matching field.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class VehicleParameters
{
	// The stat rows of the garage's stats panel, in its order.
	public enum eStatGui { handling, speed, cash, score, hitResist, rageFillBonus, rageDuration, comboTime }

	public float armor;

	public float fuel;

	public float defensePoint;

	public float defensePointMultiplier;

	public float damage;

	public float reload;

	public float hitPoint;

	public float hitPointMultiplier;

	public float resist;

	public float handling;

	public float displayHandling;

	public float speed;

	public float displaySpeed;

	public float rageDuration;

	public float rageFillSpeedMultiplier;

	public float acceleration;

	public float hitSlowdown;

	public float cashMul;

	public float scoreMul;

	public float wheelSuspensionHeight;

	public float pvpWinPointsAdd;

	public float pvpPrestigePointsAdd;

	/// <summary>
	/// Extras and abilities start as empty DRewards, so the getters can query them without null
	/// checks when the parameterless constructor is used.
	/// </summary>
	public DReward extras = new DReward();

	public DReward abilities = new DReward();

	/// <summary>
	/// Adds the item's effect value to the field its ID maps to. A null item, the combo-time
	/// modifier and any unlisted ID change nothing. Calls accumulate, so applying the same item
	/// twice adds its value twice.
	/// </summary>
	public void Set(DSocketable item)
	{
		if (item != null)
		{
			switch (item.ItemID)
			{
			// Combo time has no base field, so this modifier is skipped here and GetComboTime
			// reads it only from extras and abilities.
			case eItemID.modifier_vhc_comboTimeAdd:
				return;
			case eItemID.modifier_vhc_armorAdd:
				this.armor += item.GetEffectValue();
				break;
			case eItemID.modifier_vhc_fuelAdd:
				this.fuel += item.GetEffectValue();
				break;
			case eItemID.modifier_vhc_hitResistMultiplier:
				this.resist += item.GetEffectValue();
				break;
			case eItemID.modifier_vhc_speedAdd:
				this.speed += item.GetEffectValue();
				break;
			case eItemID.modifier_vhc_beastModeTimeAdd:
				this.rageDuration += item.GetEffectValue();
				break;
			case eItemID.modifier_vhc_beastModeSpeedMultiplier:
				this.rageFillSpeedMultiplier += item.GetEffectValue();
				break;
			case eItemID.modifier_vhc_cashMultiplier:
				this.cashMul += item.GetEffectValue();
				break;
			case eItemID.modifier_vhc_scoreMultiplier:
				this.scoreMul += item.GetEffectValue();
				break;
			case eItemID.modifier_PVP_winPointsAdd:
				this.pvpWinPointsAdd += item.GetEffectValue();
				break;
			case eItemID.modifier_PVP_prestigeAdd:
				this.pvpPrestigePointsAdd += item.GetEffectValue();
				break;
			}
		}
	}

	public VehicleParameters()
	{
	}

	/// <summary>
	/// Fields missing from this list (defense, damage, reload, hit point, their multipliers and the
	/// PVP adds) stay at 0. Null DReward arguments are replaced by empty ones.
	/// </summary>
	public VehicleParameters(float _resist, float _handling, float _displayHandling, float _armor, float _fuel, float _speed, float _displaySpeed, float _rageDuration, float _rageFillSpeedMultiplier, float _acceletration, float _hitSlowDown, float _cashMul, float _scoreMul, float _wheelSuspensionHeight, DReward _extras = null, DReward _abilities = null)
	{
		this.resist = _resist;
		this.handling = _handling;
		this.displayHandling = _displayHandling;
		this.armor = _armor;
		this.fuel = _fuel;
		this.speed = _speed;
		this.displaySpeed = _displaySpeed;
		this.rageDuration = _rageDuration;
		this.rageFillSpeedMultiplier = _rageFillSpeedMultiplier;
		this.acceleration = _acceletration;
		this.hitSlowdown = _hitSlowDown;
		this.cashMul = _cashMul;
		this.scoreMul = _scoreMul;
		this.wheelSuspensionHeight = _wheelSuspensionHeight;
		this.extras = ((_extras != null) ? _extras : new DReward());
		this.abilities = ((_abilities != null) ? _abilities : new DReward());
	}

	/// <summary>
	/// Both speed getters return displaySpeed as stored, with no unit conversion.
	/// </summary>
	public float GetSpeedInKMH()
	{
		return this.GetSpeedInMPH();
	}

	public float GetSpeedInMPH()
	{
		return this.displaySpeed;
	}

	/// <summary>
	/// Each total getter below adds the base field to the value of the same modifier ID from extras
	/// and from abilities. For example, fuel 100 with a fuelAdd of 20 in extras gives 120.
	/// </summary>
	public float getFuel()
	{
		return this.fuel + this.extras.GetModifierItemValue(eItemID.modifier_vhc_fuelAdd) + this.abilities.GetModifierItemValue(eItemID.modifier_vhc_fuelAdd);
	}

	public float getArmor()
	{
		return this.armor + this.extras.GetModifierItemValue(eItemID.modifier_vhc_armorAdd) + this.abilities.GetModifierItemValue(eItemID.modifier_vhc_armorAdd);
	}

	/// <summary>
	/// Sums defensePoint with the modifier-inclusive fuel and armor totals before scaling. For
	/// example, defensePoint 0, a fuel total of 120 and an armor total of 50 give 170 times
	/// GUILD_WAR_HP_MULTILIER.
	/// </summary>
	public float getDefensePoint()
	{
		return (this.defensePoint + this.getFuel() + this.getArmor()) * GameDatas.GUILD_WAR_HP_MULTILIER;
	}

	public float getDefensePointMultiplier()
	{
		return this.defensePointMultiplier;
	}

	public float getDamage()
	{
		return this.damage;
	}

	public float getReload()
	{
		return this.reload;
	}

	/// <summary>
	/// Attack sums hitPoint, damage, reload and flat attack modifiers, then scales by the guild
	/// war multiplier.
	/// </summary>
	public float getAttackPoint()
	{
		// Only flat attack modifiers from extras and abilities are included; hitPointMultiplier is
		// not applied here.
		return (this.hitPoint + this.getDamage() + this.getReload() + this.extras.GetModifierItemValue(eItemID.modifier_battle_attackAdd) + this.abilities.GetModifierItemValue(eItemID.modifier_battle_attackAdd)) * GameDatas.GUILD_WAR_AP_MULTILIER;
	}

	/// <summary>
	/// Unlike getDefensePoint and getAttackPoint, this value is not scaled by a guild war
	/// multiplier.
	/// </summary>
	public float getHitPointMultiplier()
	{
		return this.hitPointMultiplier + this.extras.GetModifierItemValue(eItemID.modifier_battle_hitPointPercentage) + this.abilities.GetModifierItemValue(eItemID.modifier_battle_hitPointPercentage);
	}

	public float getHandling()
	{
		return this.handling;
	}

	public float getDisplayHandling()
	{
		return this.displayHandling;
	}

	public float getSpeed()
	{
		return this.speed;
	}

	public float getAcceleration()
	{
		return this.acceleration;
	}

	public float getHitSlowdown()
	{
		return this.hitSlowdown;
	}

	public float GetCashBonus()
	{
		return this.cashMul + this.extras.GetModifierItemValue(eItemID.modifier_vhc_cashMultiplier) + this.abilities.GetModifierItemValue(eItemID.modifier_vhc_cashMultiplier);
	}

	public float GetScoreBonus()
	{
		return this.scoreMul + this.extras.GetModifierItemValue(eItemID.modifier_vhc_scoreMultiplier) + this.abilities.GetModifierItemValue(eItemID.modifier_vhc_scoreMultiplier);
	}

	public float GetRageFillBonus()
	{
		return this.rageFillSpeedMultiplier + this.extras.GetModifierItemValue(eItemID.modifier_vhc_beastModeSpeedMultiplier) + this.abilities.GetModifierItemValue(eItemID.modifier_vhc_beastModeSpeedMultiplier);
	}

	public float GetComboTime()
	{
		return this.extras.GetModifierItemValue(eItemID.modifier_vhc_comboTimeAdd) + this.abilities.GetModifierItemValue(eItemID.modifier_vhc_comboTimeAdd);
	}

	public float GetRageDuration()
	{
		return this.rageDuration + this.extras.GetModifierItemValue(eItemID.modifier_vhc_beastModeTimeAdd) + this.abilities.GetModifierItemValue(eItemID.modifier_vhc_beastModeTimeAdd);
	}

	public float GetHitResist()
	{
		return this.resist + this.extras.GetModifierItemValue(eItemID.modifier_vhc_hitResistMultiplier) + this.abilities.GetModifierItemValue(eItemID.modifier_vhc_hitResistMultiplier);
	}

	public float getWheelSuspensionHeight()
	{
		return this.wheelSuspensionHeight;
	}

	public float GetPVPWinPointsAdd()
	{
		return this.pvpWinPointsAdd + this.extras.GetModifierItemValue(eItemID.modifier_PVP_winPointsAdd) + this.abilities.GetModifierItemValue(eItemID.modifier_PVP_winPointsAdd);
	}

	public float GetPVPPrestigePointsAdd()
	{
		return this.pvpPrestigePointsAdd + this.extras.GetModifierItemValue(eItemID.modifier_PVP_prestigeAdd) + this.abilities.GetModifierItemValue(eItemID.modifier_PVP_prestigeAdd);
	}

	/// <summary>
	/// Starts from an empty instance and adds each available source. A null vehicle, weapon, parts
	/// list or data object skips its step, so passing all nulls yields all-zero stats with empty
	/// rewards.
	/// </summary>
	public static VehicleParameters GetVehicleParameter(DVehicle dVehicle, DWeapon dWeapon, List<DPart> dParts = null)
	{
		VehicleParameters vehicleParameters = new VehicleParameters();
		if (dVehicle != null && dVehicle.Data != null)
		{
			vehicleParameters += dVehicle.Data.stockParameters;
			// Fuel and armor are assigned, not added, right after the stock sum. This replaces any
			// stock fuel and armor with the upgrade value for the evolve and upgrade levels, while
			// parts and modifiers added later still stack on top.
			vehicleParameters.fuel = dVehicle.Data.GetFuelUpgradeValue(dVehicle.evolveLevel, dVehicle.fuelLevel);
			vehicleParameters.armor = dVehicle.Data.GetArmorUpgradeValue(dVehicle.evolveLevel, dVehicle.armorLevel);
		}
		if (dParts != null)
		{
			using (List<DPart>.Enumerator enumerator = dParts.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DPart dPart = enumerator.Current;
					// Unequipped parts and parts without parameters contribute nothing.
					if (dPart != null && dPart.Equipped && dPart.Parameters != null)
					{
						vehicleParameters += dPart.Parameters;
					}
				}
			}
		}
		// This variable is reused, first for the vehicle's modifier parameters and then for the
		// weapon's.
		VehicleParameters vehicleParameters2 = null;
		if (dVehicle != null)
		{
			vehicleParameters2 = dVehicle.GetModifierParameters();
			if (vehicleParameters2 != null)
			{
				vehicleParameters += vehicleParameters2;
			}
		}
		if (dWeapon != null && dWeapon.Data != null)
		{
			// Reload and damage are assigned rather than added, so any reload or damage summed in
			// from the vehicle, parts or vehicle modifiers above is replaced. Weapon stock
			// parameters and weapon modifiers added after this still stack.
			vehicleParameters.reload = dWeapon.Data.GetCooldownUpgradeValue(dWeapon.evolveLevel, dWeapon.reloadLevel);
			vehicleParameters.damage = dWeapon.Data.GetDamageUpgradeValue(dWeapon.evolveLevel, dWeapon.damageLevel);
			if (dWeapon.Data.stockParameters != null)
			{
				vehicleParameters += dWeapon.Data.stockParameters;
			}
		}
		if (dWeapon != null)
		{
			vehicleParameters2 = dWeapon.GetModifierParameters();
			if (vehicleParameters2 != null)
			{
				vehicleParameters += vehicleParameters2;
			}
		}
		return vehicleParameters;
	}

	/// <summary>
	/// Returns a new instance with every numeric field summed, and only reads the operands' fields.
	/// The extras and abilities of both operands are copied item by item into fresh DRewards, with
	/// p1's items added before p2's.
	/// </summary>
	public static VehicleParameters operator +(VehicleParameters p1, VehicleParameters p2)
	{
		VehicleParameters vehicleParameters = new VehicleParameters
		{
			armor = p1.armor + p2.armor,
			fuel = p1.fuel + p2.fuel,
			defensePoint = p1.defensePoint + p2.defensePoint,
			defensePointMultiplier = p1.defensePointMultiplier + p2.defensePointMultiplier,
			damage = p1.damage + p2.damage,
			reload = p1.reload + p2.reload,
			hitPoint = p1.hitPoint + p2.hitPoint,
			hitPointMultiplier = p1.hitPointMultiplier + p2.hitPointMultiplier,
			resist = p1.resist + p2.resist,
			handling = p1.handling + p2.handling,
			displayHandling = p1.displayHandling + p2.displayHandling,
			speed = p1.speed + p2.speed,
			displaySpeed = p1.displaySpeed + p2.displaySpeed,
			rageDuration = p1.rageDuration + p2.rageDuration,
			rageFillSpeedMultiplier = p1.rageFillSpeedMultiplier + p2.rageFillSpeedMultiplier,
			acceleration = p1.acceleration + p2.acceleration,
			hitSlowdown = p1.hitSlowdown + p2.hitSlowdown,
			cashMul = p1.cashMul + p2.cashMul,
			scoreMul = p1.scoreMul + p2.scoreMul,
			wheelSuspensionHeight = p1.wheelSuspensionHeight + p2.wheelSuspensionHeight,
			pvpWinPointsAdd = p1.pvpWinPointsAdd + p2.pvpWinPointsAdd,
			pvpPrestigePointsAdd = p1.pvpPrestigePointsAdd + p2.pvpPrestigePointsAdd,
			extras = new DReward(),
			abilities = new DReward()
		};
		foreach (KeyValuePair<DItem, int> item in p1.extras.Items)
		{
			vehicleParameters.extras.AddItem(item.Key, item.Value);
		}
		foreach (KeyValuePair<DItem, int> item in p2.extras.Items)
		{
			vehicleParameters.extras.AddItem(item.Key, item.Value);
		}
		foreach (KeyValuePair<DItem, int> item in p1.abilities.Items)
		{
			vehicleParameters.abilities.AddItem(item.Key, item.Value);
		}
		foreach (KeyValuePair<DItem, int> item in p2.abilities.Items)
		{
			vehicleParameters.abilities.AddItem(item.Key, item.Value);
		}
		return vehicleParameters;
	}

	/// <summary>
	/// Lists only resist, handling, armor, fuel, speed, rage duration, acceleration and hit
	/// slowdown, using the base field values without modifier items.
	/// </summary>
	public override string ToString()
	{
		return string.Concat(new object[]
		{
			"VEHICLE PARAMS\n----------------",
			"\nResist: ",
			this.resist,
			"\nHandling: ",
			this.handling,
			"\nArmor: ",
			this.armor,
			"\nFuel: ",
			this.fuel,
			"\nSpeed: ",
			this.speed,
			"\nBeastmode: ",
			this.rageDuration,
			"\nAcceleration: ",
			this.acceleration,
			"\nHit slowdown: ",
			this.hitSlowdown
		});
	}
}
