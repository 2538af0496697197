/*
 * Fills a What's New card for a new vehicle. It builds a DVehicle for the given ID with zero
 * levels and no sockets. If data exists for that vehicle, it spawns a battle card, writes the
 * name, fuel, armor, prestige and socket count, and lists the special abilities.
 */
using System.Collections.Generic;
using UnityEngine;
using Brirario.Recipe;
using Brirario.Game;
using Brirario.Game.Upgrades;
using UnityStore;
using UnityEngine.Purchasing;

public class GUI_WhatsNew_NewCar : MonoBehaviour
{
	public GameObject goCardParent;
    public TextMesh lbl_carName;
	[Header("Stats")]
    public TextMesh lbl_carStat_fuel_value_min_max;
    public TextMesh lbl_carStat_armor_value_min_max;
    public TextMesh lbl_carStat_prestige_value_min_max;
    public TextMesh lbl_carStat_socketslots;

    public GameObject[] go_spec_ability;
    public TextMesh[] lbl_carStat_spec_ability;
	
    public Transform tr_background;
	
	public float Width{get{return tr_background.localScale.x;}}
	public float Height{get{return tr_background.localScale.y;}}
	
	GUI_BattleCard_Vehicle battleCard;
	
	private int vehicleID;
	
	public void Init(int vehicleID)
	{
		this.vehicleID = vehicleID;
		
		// Zero levels and an empty socket dictionary give the base stats, which are shown against
		// the upgraded maximums.
		DVehicle dv = new DVehicle(vehicleID, 0, 0, 0, new Dictionary<int, DSocketable>());
		// An unknown vehicle ID leaves all labels untouched and spawns no battle card.
		if(dv.Data != null) {
			
			lbl_carName.SetText(dv.Data.Name(), eFont.Font1);
			
			battleCard = GUI_BattleCard_Vehicle.Spawn(goCardParent.transform);
            battleCard.Init(dv, new List<DPart>());
			
			
			var stats = VehicleParameters.GetVehicleParameter(dv, null, new List<DPart>());
			// Each stat reads current/max, with only the "/max" part colorized. For example, fuel
			// 120 of a maximum 300 shows 120 followed by a colored /300.
			lbl_carStat_fuel_value_min_max.SetText(Util.FormatCash((int)stats.getFuel()) + Util.Colorize("/" + Util.FormatCash((int)dv.Data.GetMaxFuelUpgradeValue()), 5), eFont.Font1);
			lbl_carStat_armor_value_min_max.SetText(Util.FormatCash((int)stats.getArmor()) + Util.Colorize("/" + Util.FormatCash((int)dv.Data.GetMaxArmorUpgradeValue()), 5), eFont.Font1);
			lbl_carStat_prestige_value_min_max.SetText(Util.FormatCash(User.GetVehiclePrestigeAlreadyGained(dv, dv.Data)) + Util.Colorize("/" + Util.FormatCash(User.GetVehiclePrestigeTotal(dv.Data), true), 5) + "", eFont.Font1);
			lbl_carStat_socketslots.SetText(Util.FormatCash(dv.Data.socketSlotCount), eFont.Font1);
			
			// All ability rows are hidden first. Then one row is shown per key of
			// stats.abilities.Items, in the dictionary's order, and the remaining labels are
			// blanked.
			foreach (GameObject g in go_spec_ability) {
				g.SetActive(false);
			}
			int idx = 0;
			if(stats != null && stats.abilities != null) {
				foreach (var key in stats.abilities.Items.Keys) {
					go_spec_ability[idx].SetActive(true);
					lbl_carStat_spec_ability[idx].SetText(key.Description, eFont.Font1);
					idx++;
				}
			}
			for(int i = idx; i < lbl_carStat_spec_ability.Length; i++) {
				lbl_carStat_spec_ability[i].SetText("", eFont.Font1);
			}
		}	
	}
}
