/*
 * Shows a map marker for a feature that a level unlocks, and shows the feature's name when the
 * marker is tapped. Init stores the feature, activates only the configured objects whose
 * CompFeature type matches it, and clears the label. Each frame Update checks whether the shared
 * GUI_2D tap target is this transform; if so, it writes the text from GetFeatureName into the
 * label and schedules HideName to blank it three seconds later. GetFeatureName is static, so other
 * code can also turn a feature value into display text without an instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Timers;

public class GUI_MapButton_NewFeature : MonoBehaviour {

	/// <summary>
	/// Pairs set in the Inspector. Init shows the go of every entry whose type equals the feature
	/// and hides the rest, so several entries may share a type and all of them show.
	/// </summary>
	public List<CompFeature> compFeatures;

	public TextMesh lblName;

	/// <summary>
	/// Not serialized, so it holds only what the last Init call set; until then it keeps the enum
	/// default.
	/// </summary>
	[NonSerialized]public eNewFeatureOnLevel newFeature;

	public void Init(eNewFeatureOnLevel f){
		this.newFeature = f;
		
		// For f = none, only entries whose type is none stay active.
		compFeatures.ForEach(c =>{
			c.go.SetActive(c.type == f);
		});

		// Clears any name left from an earlier tap, for example when the button is reused for
		// another level.
		HideName ();
	}
	
	void Update(){
		if (GUI_2D.Instance.tappedObject == transform){

			lblName.SetText(GetFeatureName(newFeature));

			// Invoke finds the method by its name, so renaming HideName means changing this string
			// too. Each frame that sees a tap queues its own call three seconds later.
			Invoke("HideName",3);
		}
	}

	void HideName(){
		lblName.SetText("");
	}

	/// <summary>
	/// Builds the text from a localized template and a name. New cars and weapons insert the name
	/// from VehicleDatas or WeaponDatas, while zombies, locations and game modes insert another
	/// localized key. A few features use a single fixed key. none yields an empty string, which
	/// Update then shows as a blank label.
	/// </summary>
	public static string GetFeatureName(eNewFeatureOnLevel f){
		switch (f) {
		case eNewFeatureOnLevel.none:
			return string.Empty;
		case eNewFeatureOnLevel.car_upgrade:
			return Localization.Localize("NEWFEATURE_car_upgrade");
		case eNewFeatureOnLevel.customization:
			return Localization.Localize("NEWFEATURE_customization");
		case eNewFeatureOnLevel.beast_mode:
			return Localization.Localize("NEWFEATURE_beast");

		case eNewFeatureOnLevel.car_mustang:
			// The NEWFEATURE_new_car template takes the vehicle name as argument {0}. The feature
			// is mapped to an eVehicle, which is cast to int for the lookup.
			return string.Format(Localization.Localize("NEWFEATURE_new_car"),
				VehicleDatas.GetVehicleDatas((int)eVehicle.mustang).Name());
		case eNewFeatureOnLevel.car_hotrod:
			return string.Format(Localization.Localize("NEWFEATURE_new_car"),
				VehicleDatas.GetVehicleDatas((int)eVehicle.hotrod).Name());
		case eNewFeatureOnLevel.car_pickup:
			return string.Format(Localization.Localize("NEWFEATURE_new_car"),
				VehicleDatas.GetVehicleDatas((int)eVehicle.pickup).Name());
		case eNewFeatureOnLevel.car_camaro:
			return string.Format(Localization.Localize("NEWFEATURE_new_car"),
				VehicleDatas.GetVehicleDatas((int)eVehicle.camaro).Name());

		case eNewFeatureOnLevel.weapon_rifle:
			return string.Format(Localization.Localize("NEWFEATURE_new_weapon"),
				WeaponDatas.GetDatas(ePartType.weapon_rifle).Name());
		case eNewFeatureOnLevel.weapon_shotgun:
			return string.Format(Localization.Localize("NEWFEATURE_new_weapon"),
				WeaponDatas.GetDatas(ePartType.weapon_shotgun).Name());
		// The machinegun features look up the weapon_minigun part types.
		case eNewFeatureOnLevel.weapon_machinegun:
			return string.Format(Localization.Localize("NEWFEATURE_new_weapon"),
				WeaponDatas.GetDatas(ePartType.weapon_minigun).Name());
		case eNewFeatureOnLevel.weapon_rocket:
			return string.Format(Localization.Localize("NEWFEATURE_new_weapon"),
				WeaponDatas.GetDatas(ePartType.weapon_rocket).Name());

		// Zombie names come from their own localization keys rather than game data; for example,
		// zombie_fat inserts NEWFEATURE_zombie_crusher.
		case eNewFeatureOnLevel.zombie_fat:
			return string.Format(Localization.Localize("NEWFEATURE_new_zombie"),
				Localization.Localize("NEWFEATURE_zombie_crusher"));
		case eNewFeatureOnLevel.zombie_fat_strong:
			return string.Format(Localization.Localize("NEWFEATURE_new_zombie"),
				Localization.Localize("NEWFEATURE_zombie_super_crusher"));
		case eNewFeatureOnLevel.zombie_jumper:
			return string.Format(Localization.Localize("NEWFEATURE_new_zombie"),
				Localization.Localize("NEWFEATURE_zombie_grabber"));
		case eNewFeatureOnLevel.zombie_jumper_strong:
			return string.Format(Localization.Localize("NEWFEATURE_new_zombie"),
				Localization.Localize("NEWFEATURE_zombie_super_grabber"));
		case eNewFeatureOnLevel.zombie_striker:
			return string.Format(Localization.Localize("NEWFEATURE_new_zombie"),
				Localization.Localize("NEWFEATURE_zombie_striker"));
		case eNewFeatureOnLevel.zombie_striker_strong:
			return string.Format(Localization.Localize("NEWFEATURE_new_zombie"),
				Localization.Localize("NEWFEATURE_zombie_super_striker"));
				
		case eNewFeatureOnLevel.road_tunnel:
			return string.Format(Localization.Localize("NEWFEATURE_new_location"),
				Localization.Localize("NEWFEATURE_tunnel"));
		case eNewFeatureOnLevel.road_city:
			return string.Format(Localization.Localize("NEWFEATURE_new_location"),
				Localization.Localize("NEWFEATURE_city"));
		case eNewFeatureOnLevel.road_forest:
			return string.Format(Localization.Localize("NEWFEATURE_new_location"),
				Localization.Localize("NEWFEATURE_forest"));
				
				
		case eNewFeatureOnLevel.gamemode_explore:
			return string.Format(Localization.Localize("NEWFEATURE_new_mode"),
				Localization.Localize("NEWFEATURE_explorer"));
		case eNewFeatureOnLevel.gamemode_endurance:
			return string.Format(Localization.Localize("NEWFEATURE_new_mode"),
				Localization.Localize("NEWFEATURE_endurance"));
		case eNewFeatureOnLevel.gamemode_challenge:
			return string.Format(Localization.Localize("NEWFEATURE_new_mode"),
				Localization.Localize("NEWFEATURE_challenge"));
				
		case eNewFeatureOnLevel.weapon_rifle_2:
			return string.Format(Localization.Localize("NEWFEATURE_new_weapon"),
				WeaponDatas.GetDatas(ePartType.weapon_rifle_02).Name());
		case eNewFeatureOnLevel.weapon_rifle_3:
			return string.Format(Localization.Localize("NEWFEATURE_new_weapon"),
				WeaponDatas.GetDatas(ePartType.weapon_rifle_03).Name());
				
		case eNewFeatureOnLevel.weapon_shotgun_2:
			return string.Format(Localization.Localize("NEWFEATURE_new_weapon"),
				WeaponDatas.GetDatas(ePartType.weapon_shotgun_02).Name());
		case eNewFeatureOnLevel.weapon_shotgun_3:
			return string.Format(Localization.Localize("NEWFEATURE_new_weapon"),
				WeaponDatas.GetDatas(ePartType.weapon_shotgun_03).Name());
				
		case eNewFeatureOnLevel.weapon_machinegun_2:
			return string.Format(Localization.Localize("NEWFEATURE_new_weapon"),
				WeaponDatas.GetDatas(ePartType.weapon_minigun_02).Name());
		case eNewFeatureOnLevel.weapon_machinegun_3:
			return string.Format(Localization.Localize("NEWFEATURE_new_weapon"),
				WeaponDatas.GetDatas(ePartType.weapon_minigun_03).Name());
		}
		// Reached by any enum value that has no case above.
		return string.Empty;
	}

	[Serializable]
	public class CompFeature{
		public eNewFeatureOnLevel type;
		public GameObject go;
	}
}
