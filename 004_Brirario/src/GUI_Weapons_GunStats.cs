/*
 * Shows the selected weapon's stats: a battle card, current and maximum damage and reload,
 * prestige gained and still available, socket count, and special abilities. Awake spawns the card
 * into its slot once and then calls Refresh, which reads the current weapon and fills every label.
 */
using UnityEngine;

public class GUI_Weapons_GunStats : GUI_Weapons_MenuBase 
{
	public GameObject go_anim_comp;
	
	[Space(10)]
	public TextMesh lbl_stat_damage_value_min_max;
    public TextMesh lbl_stat_reload_value_min_max;
	public TextMesh lbl_stat_prestige_value_min_max;

	public TextMesh lbl_stat_socketslots;
	
	public TextMesh lbl_prestigeStillAvailable;


	#region special_ability
	public GameObject[] go_spec_ability;
	public TextMesh[] lbl_carStat_spec_ability;
    #endregion

    GUI_BattleCard_Weapon battleCard = null;
    public GameObject go_battle_card_slot;
	
	void Awake()
	{
		if (battleCard == null)
		{
    		// The card is spawned once as a child of its slot, and later refreshes only call Init
    		// on it again.
    		battleCard = GUI_BattleCard_Weapon.Spawn(go_battle_card_slot.transform);
    		battleCard.transform.localPosition = new Vector3(0, 0, -0.1f);
    		battleCard.transform.localRotation = Quaternion.identity;
		}

		Refresh();
		ShowFullInfo(true);
	}

	void OnDestroy()
	{
	}

	void OnDisable()
	{
	}
		
	override public void OnReactivate()
	{
	}

    public void ShowFullInfo(bool b)
    {
    }

    /// <summary>
    /// Refresh the displayed part stats
    /// </summary>
    override public void Refresh()
    {
		DWeapon weapon = User.Me.Weapon;

		if (weapon == null || weapon.Data == null)
		{
			return;
		}

		// Current values come from a VehicleParameters built from the weapon alone, with null for
		// the other two arguments.
		VehicleParameters vehicleParam = VehicleParameters.GetVehicleParameter(null, weapon, null);
		battleCard.Init(weapon, null);

		// Each stat line reads "current/max", and Util.Colorize with 5 is applied only to the
		// "/max" part.
		lbl_stat_damage_value_min_max.SetText(Util.FormatCash((int)vehicleParam.getDamage()) + Util.Colorize("/" + Util.FormatCash((int)weapon.Data.GetMaxDamageUpgradeValue()), 5), eFont.Font1);
		lbl_stat_reload_value_min_max.SetText(Util.FormatCash((int)vehicleParam.getReload()) + Util.Colorize("/" + Util.FormatCash((int)weapon.Data.GetMaxCooldownUpgradeValue()), 5), eFont.Font1);
		// The prestige line shows prestige already gained, then the amount still available after
		// the slash.
		lbl_stat_prestige_value_min_max.SetText(Util.FormatCash(User.GetWeaponPrestigeAlreadyGained(weapon, weapon.Data)) + Util.Colorize("/" + Util.FormatCash(User.GetWeaponPrestigeStillAvailable(weapon, weapon.Data), true), 5) + "", eFont.Font1);
        
		lbl_stat_socketslots.SetText(Util.FormatCash(weapon.Data.socketSlotCount), eFont.Font1);


		// All ability rows are hidden first, so rows from a previously shown weapon do not stay
		// visible.
		foreach (GameObject go in go_spec_ability)
		{
			go.SetActive(false);
		}
		
		int count = 0;
		if (vehicleParam != null && vehicleParam.abilities != null)
		{
	    	// One row is filled per ability key in order, so go_spec_ability and
	    	// lbl_carStat_spec_ability need at least as many entries as there are abilities.
	    	foreach (DItem item in vehicleParam.abilities.Items.Keys)
	    	{
				go_spec_ability[count].SetActive(true);
				lbl_carStat_spec_ability[count].SetText(item.Description, eFont.Font1);
				count++;
			}
		}
    }

}
