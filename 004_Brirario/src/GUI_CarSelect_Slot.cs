/*
 * Shows one vehicle as a slot in the car-select popup. The slot shows whether the vehicle is
 * locked, owned, selected and recommended, its fuel, armor, level and tier, and a picture that
 * loads in the background. Init stores the vehicle, the game mode and a purpose flag: defender,
 * attacker, central defender, or none for the normal selected vehicle. It then runs Refresh and
 * starts the picture load on GUI_2D.Instance, which calls back OnVehiclePicArrived. Refresh and
 * OnSelect test the flags in the same order and read or write the matching User.Me vehicle ID for
 * that purpose, so both sides must stay in step when a purpose is added.
 */
using Brirario.Game.VehicleManaging;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_CarSelect_Slot: MonoBehaviour
{
	public Transform  btnBgr;
	public GameObject goNormal;
	public GameObject goSelected;
	public GameObject goLocked;
	public GameObject goHasYes;
	public GameObject goHasNo;
	public GameObject goIsRecommended;
	public GameObject goIsNotRecommended;
	public TextMesh   lblName;
	public TextMesh   lblArmor;
	public TextMesh   lblFuel;
	public TextMesh   lblLevel;
	public TextMesh   lblRequiredTier;
	public ZZSprite   zzSpriteTier;
	public MeshRenderer mshCar;
	public GameObject goLoading;
	public GameObject goLoadingFinished;

	protected VehicleDatas vehicleData;
	protected GameMode     gameMode;
	protected bool         hasVehicle;
	protected bool         isUnlocked;
	protected bool         selectDefender = false;
	protected bool         selectAttacker = false;
	protected bool         selectCentralDefender = false;


	public void Init(GameMode gm, VehicleDatas vhcd, bool selectDefender = false, bool selectAttacker = false, bool selectCentralDefender = false)
	{
		vehicleData = vhcd;
		gameMode    = gm;
		this.selectDefender = selectDefender;
		this.selectAttacker = selectAttacker;
		this.selectCentralDefender = selectCentralDefender;

		goLoadingFinished.SetActive(false);

		Refresh();

		GUI_2D.Instance.StartCoroutine ( VehicleImageLoader.Load(vehicleData.vehicleID, User.Me.Inventory.GetParts(vehicleData.vehicleID), 256, VehicleImageLoader.eVehicleSource.Player, OnVehiclePicArrived, VehicleImageLoader.eCacheMode.OnlyDisk));
	}

	private void OnVehiclePicArrived(Sprite sp)
	{
		if(sp != null)
		{
			if(!isUnlocked)
			{
				// Locked vehicles are drawn greyscale. This reads isUnlocked, which Init sets
				// through Refresh before it starts the load.
				mshCar.material.shader = Shader.Find("GardeMex/Greyscale_AlphaBlended_NoSplit");
				mshCar.material.SetFloat("_Contrast", 0.7f);
			}

			mshCar.material.mainTexture   = sp.GetTextureRGB();
			// The negative x scale mirrors the picture horizontally, and 350 by 175 gives a 2:1
			// aspect. If sp is null, none of this runs and the loading indicator stays up.
			mshCar.transform.localScale   = new Vector3(-350, 175, 1);

			goLoading.SetActive(false);
			goLoadingFinished.SetActive(true);
		}
	}

	public void Refresh()
	{
		// Only the first set flag is checked. If this slot's vehicle matches the ID stored for
		// that purpose, it becomes the popup's selected vehicle.
		if (selectDefender)
		{
			if (vehicleData.vehicleID == User.Me.TempDefensiveVehicleID)
			{
				GUI_CarSelect_Popup.SelectedVehicle = vehicleData;
			}
		}
		else if (selectAttacker)
		{
			if (vehicleData.vehicleID == User.Me.TempAttackingVehicleID)
			{
				GUI_CarSelect_Popup.SelectedVehicle = vehicleData;
			}
		}
		else if (selectCentralDefender)
		{
			if (vehicleData.vehicleID == User.Me.TempCentralDefensiveVehicleID)
			{
				GUI_CarSelect_Popup.SelectedVehicle = vehicleData;
			}
		}
		else if (vehicleData.vehicleID == User.Me.SelectedVehicle)
		{
			GUI_CarSelect_Popup.SelectedVehicle = vehicleData;
		}

		hasVehicle = User.Me.Inventory.HasVehicle(vehicleData.vehicleID);
		// An owned vehicle counts as unlocked even if the unlock check itself returns false.
		isUnlocked = User.Me.IsVehicleUnlocked(vehicleData) || hasVehicle;

		// goSelected depends only on the popup's selected slot, so a locked slot can still show as
		// selected, while goNormal needs the slot to be unlocked and not selected.
		goNormal.SetActive(GUI_CarSelect_Popup.SelectedSlot != this && isUnlocked);
		goSelected.SetActive(GUI_CarSelect_Popup.SelectedSlot == this);
		goLocked.SetActive(!isUnlocked);
		goHasYes.SetActive(hasVehicle && isUnlocked);
		goHasNo.SetActive(!hasVehicle && isUnlocked);

		DVehicle vhc      = User.Me.Inventory.GetVehicle(vehicleData.vehicleID);
		List<DPart> parts = User.Me.Inventory.GetParts(vehicleData.vehicleID);
		
		lblName.SetText(vehicleData.Name(), eFont.Font1);
		
		VehicleParameters vp = VehicleParameters.GetVehicleParameter(vhc, null, parts);

		// Fuel and armor are cut to whole numbers before they are shown and compared with the
		// mission needs.
		int fuel   = (int)vp.getFuel();
		int armor  = (int)vp.getArmor();

		lblFuel.SetText(Util.FormatCash(fuel, false), eFont.Font1);
		lblArmor.SetText(Util.FormatCash(armor, false), eFont.Font1);
		// evolveLevel starts at zero, so a vehicle with evolveLevel 0 is shown as level 1.
		lblLevel.SetText(string.Format(Localization.Localize("LBL_level"), vhc.evolveLevel + 1), eFont.Font1);

		// Find returns null when the mission has no requirement of that type, and each null
		// requirement drops its branch below.
		MissionRequirement mr = gameMode.GetMissionRequirements().Find(r => r.rType == RequirementType.fuel);
		MissionRequirement ar = gameMode.GetMissionRequirements().Find(r => r.rType == RequirementType.armor);

		goIsRecommended.SetActive(false);
		goIsNotRecommended.SetActive(false);

		// Only owned vehicles get either mark. For example, with a fuel need of 100 and fuel of
		// 80, goIsNotRecommended is shown and the fuel label is redrawn through Util.Colorize with
		// code 5.
		if(mr != null && ar != null)
		{
			goIsRecommended.SetActive(mr.param <= fuel && ar.param <= armor && hasVehicle);
			goIsNotRecommended.SetActive(!goIsRecommended.activeSelf && hasVehicle);

			if(mr.param > fuel)
			{
				lblFuel.SetText(Util.Colorize(Util.FormatCash(fuel, false), 5), eFont.Font1);
			}

			if(ar.param > armor)
			{
				lblArmor.SetText(Util.Colorize(Util.FormatCash(armor, false), 5), eFont.Font1);
			}
		}
		else if(mr != null)
		{
			goIsRecommended.SetActive(mr.param <= fuel && hasVehicle);
			goIsNotRecommended.SetActive(!goIsRecommended.activeSelf && hasVehicle);

			if(mr.param > fuel)
			{
				lblFuel.SetText(Util.Colorize(Util.FormatCash(fuel, false), 5), eFont.Font1);
			}
		}
		else if(ar != null)
		{
			goIsRecommended.SetActive(ar.param <= armor && hasVehicle);
			goIsNotRecommended.SetActive(!goIsRecommended.activeSelf && hasVehicle);

			if(ar.param > armor)
			{
				lblArmor.SetText(Util.Colorize(Util.FormatCash(armor, false), 5), eFont.Font1);
			}
		}

		TierData td = CGame.Instance.storage.GetTierData(vehicleData.tier);
		
		if(td != null)
		{
			zzSpriteTier.Set(td.spriteId);
		}

		GUI_2D.Instance.StartCoroutine ( VehicleImageLoader.Load(vehicleData.vehicleID, User.Me.Inventory.GetParts(vehicleData.vehicleID), 256, VehicleImageLoader.eVehicleSource.Player, OnVehiclePicArrived, VehicleImageLoader.eCacheMode.OnlyDisk));

		// A requiredLevelId of 0 uses the chapter-only text key. Both keys are given the tier and
		// the level ID.
		if(vehicleData.requiredLevelId == 0)
		{
			lblRequiredTier.SetText(RC4.LocalizeFormatted("LBL_chapter", (int)vehicleData.tier, vehicleData.requiredLevelId), eFont.Font1);
		}
		else
		{
			lblRequiredTier.SetText(RC4.LocalizeFormatted("LBL_chapter_stage", (int)vehicleData.tier, vehicleData.requiredLevelId), eFont.Font1);
		}
	}
	
	/// <summary>
	/// Runs as a coroutine. The ID for the chosen purpose is stored right away, except the normal
	/// case, which waits for SetSelectedVehicle before the popup refreshes.
	/// </summary>
	public IEnumerator OnSelect()
	{
		// The inventory is checked again here because isUnlocked was worked out at the last
		// Refresh and may be out of date.
		if(User.Me.Inventory.HasVehicle(vehicleData.vehicleID) || isUnlocked)
		{
			GUI_CarSelect_Popup.SelectedVehicle = vehicleData;
			if (selectDefender)
			{
				User.Me.TempDefensiveVehicleID = vehicleData.vehicleID;
			}
			else if(selectAttacker)
			{
				User.Me.TempAttackingVehicleID = vehicleData.vehicleID;
			}
			else if(selectCentralDefender)
			{
				User.Me.TempCentralDefensiveVehicleID = vehicleData.vehicleID;
			}
			else
			{
				yield return User.Me.SetSelectedVehicle(vehicleData.vehicleID);
			}
			
			GUI_2D.Instance.Get<GUI_CarSelect_Popup>().Refresh(false);
		}
		
		yield return 0;
	}
}
