/*
 * Builds a card showing one vehicle, owned or offered: name, level, fuel, armor, defense, tier,
 * abilities and socketed modifiers, plus a picture that loads asynchronously. Spawn clones the
 * stored prefab, Init stores the vehicle, its parts, an optional game mode and the selection mode,
 * and Refresh fills the labels from the inventory and computed vehicle parameters. Outside offers,
 * Refresh also registers the card in the car-select popup's static selection fields. The picture
 * arrives later through OnVehiclePicArrived, and Update flips between the normal and info faces
 * when GUI_2D reports a tap on an info button.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DradeLio;
using Brirario.Game;
using Brirario.Game.VehicleManaging;

public class GUI_BattleCard_Vehicle : MonoBehaviour {
	#region instance
	public Transform btnBgr;

	[Header("GameObjects")]
	public GameObject go_normal;
	public GameObject go_info;
	public Transform btn_info;
	public Transform btn_info_back;
	public GameObject go_mask;

	public GameObject goSelected;
	public GameObject goLevel;
	public GameObject goHasYes;
	public GameObject goHasNo;

	public GameObject goIsRecommended;
	public GameObject goIsNotRecommended;
	public GameObject goBattleLock;

	public TextMesh lblName;
	public TextMesh lblLevel;
	public TextMesh lblArmor;
	public TextMesh lblFuel;
	public TextMesh lblDefense;
	public TextMesh lblRequiredTier;
	public ZZSprite zzSpriteTier;
	
	public MeshRenderer mshCar;
	public GameObject goLoading;
	public GameObject goLoadingFinished;

	[Header("Infos")]
	public TextMesh lbl_vhcName2;
	public TextMesh[] vehicle_basic_abilities;
	public TextMesh[] vehicle_item_abilities;

	[Header("Slots")]
	public GUI_ItemDisplaySlot[] vehicleSocketSlots;

	[Header("Tooltip")]
	public GameObject go_tooltip;
	public Transform btn_tooltip_hp;
	public Transform btn_tooltip_level;

	#endregion instance

	/// <summary>
	/// Clones the storage prefab under the parent and resets local position and scale, so the card
	/// sits at the parent's origin at unit size whatever the prefab's own transform held.
	/// </summary>
	public static GUI_BattleCard_Vehicle Spawn(Transform parent) {
		GUI_BattleCard_Vehicle card = Instantiate (CGame.Instance.storage.pBattleCardVehicle, parent);
		card.transform.localPosition = V3.zero;
		card.transform.localScale = V3.one;
		card.gameObject.SetActive(true);
		return card;
	}

	/// <summary>
	/// When gm is null, Refresh skips the mission-requirement checks; the select flags choose which
	/// pending vehicle ID of the user Refresh compares against.
	/// </summary>
	private GameMode gm;
	private bool hasVehicle;
	private bool isUnlocked;
	private bool selectDefender;
	private bool selectAttacker;
	private bool selectCentralDefender;
	private bool isOffer;

	private DVehicle dVehicle;
	private List<DPart> dParts;
	/// <summary>
	/// Handle of the picture load, which runs on GUI_2D; while it is non-null Refresh starts no
	/// second load, and OnDestroy uses it to stop the load.
	/// </summary>
	private Coroutine coroutineVehicleLoader;
	public DVehicle Vehicle { get { return dVehicle; } }
	/// <summary>
	/// dVehicle must be non-null, since Refresh reads its Data at once; the card is reset to the
	/// normal face with loading and selection markers hidden first.
	/// </summary>
	public void Init(DVehicle dVehicle, List<DPart> dParts, GameMode gm = null, bool selectDefender = false, bool selectAttacker = false, bool selectCentralDefender = false, bool isOffer = false) {
		this.dVehicle = dVehicle;
		this.dParts = dParts;
		this.gm = gm;
		this.selectDefender = selectDefender;
		this.selectAttacker = selectAttacker;
		this.selectCentralDefender = selectCentralDefender;
		this.isOffer = isOffer;

		goLoadingFinished.SetActive (false);
		goSelected.SetActive(false);
		go_normal.SetActive (true);
		go_info.SetActive (false);
		Refresh ();
	}

	/// <summary>
	/// Checks the tap reported by GUI_2D every frame; each face flip runs as a coroutine on GUI_2D
	/// and ends after one yield.
	/// </summary>
	private void Update () {
		if (GUI_2D.Instance.tappedObject != null) {
			if (GUI_2D.Instance.tappedObject == btn_info) {
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				GUI_2D.Instance.StartCoroutine(OnInfo());
			} else if (GUI_2D.Instance.tappedObject == btn_info_back) {
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				GUI_2D.Instance.StartCoroutine(OnInfoBack());
			}
		}
	}

	/// <summary>
	/// Locked or unowned vehicles are drawn with a greyscale shader at contrast 0.7 unless the card
	/// is an offer. The negative x scale mirrors the quad horizontally. For offers, unreferenced
	/// assets are unloaded even when no sprite arrived.
	/// </summary>
	private void OnVehiclePicArrived(Sprite sprite) {

		if (sprite != null && mshCar != null) {
			if ((!isUnlocked || !hasVehicle) && !isOffer) {
				mshCar.material.shader = Shader.Find ("GardeMex/Greyscale_AlphaBlended_NoSplit");
				mshCar.material.SetFloat ("_Contrast", 0.7f);
			} else {
				mshCar.material.shader = Shader.Find ("GardeMexGames/GUI/cgTransparentAlphablended");
			}

			mshCar.material.mainTexture = sprite.GetTextureRGB();
			mshCar.transform.localScale = new Vector3 (-315, 157, 1f);

			goLoading.SetActive(false);
			goLoadingFinished.SetActive(true);
		}

		if (isOffer) {
			Resources.UnloadUnusedAssets();
		}
	}
	/// <summary>
	/// With needToRefreshVehicle, the vehicle is fetched again from the inventory by ID and the
	/// loader handle is cleared, so the load block below starts a new picture for the fresh data.
	/// </summary>
	public void Refresh(bool needToRefreshVehicle = false) {
		if (needToRefreshVehicle && dVehicle != null) {
			coroutineVehicleLoader = null;
			dVehicle = User.Me.Inventory.GetVehicle(dVehicle.VehicleID);
		}
		// The card whose vehicle ID matches the user's pending choice for its mode (defender,
		// attacker, central defender, or plain selected vehicle) records itself as the popup's
		// selected vehicle and slot.
		if (!isOffer){
		if (selectDefender) {
			if (dVehicle.Data.vehicleID == User.Me.TempDefensiveVehicleID) {
				GUI_CarSelect_Popup.SelectedVehicle = dVehicle.Data;	
				GUI_CarSelect_Popup.SelectedSlot = this;
			}
		} else if(selectAttacker) {
			if (dVehicle.Data.vehicleID == User.Me.TempAttackingVehicleID) {
				GUI_CarSelect_Popup.SelectedVehicle = dVehicle.Data;	
				GUI_CarSelect_Popup.SelectedSlot = this;
			}
		} else if (selectCentralDefender) {
			if (dVehicle.Data.vehicleID == User.Me.TempCentralDefensiveVehicleID) {
				GUI_CarSelect_Popup.SelectedVehicle = dVehicle.Data;	
				GUI_CarSelect_Popup.SelectedSlot = this;
			}
		} else {
			if (dVehicle.Data.vehicleID == User.Me.SelectedVehicle && dVehicle.Data.vehicleID == User.Me.SelectedVehicle) {
				GUI_CarSelect_Popup.SelectedVehicle = dVehicle.Data;	
				GUI_CarSelect_Popup.SelectedSlot = this;	
			}
		}
		}
		// The selection marker appears only while the car-select popup is open and this card is
		// its selected slot.
		bool isPopupExisting = GUI_2D.Instance.Get<GUI_CarSelect_Popup>() != null;

		hasVehicle = User.Me.Inventory.HasVehicle(dVehicle.Data.vehicleID);
		// An offered vehicle counts as unlocked and shows the owned marker, so it is never greyed
		// out.
		isUnlocked = User.Me.IsVehicleUnlocked(dVehicle.Data) || hasVehicle || isOffer;

		goSelected.SetActive(GUI_CarSelect_Popup.SelectedSlot == this && isPopupExisting);
		goHasYes.SetActive(hasVehicle || isOffer);
		goHasNo.SetActive(!goHasYes.activeSelf);
		goBattleLock.SetActive(!User.Me.IsGuildUnlocked());
		lblName.SetText(dVehicle.Data.Name(), eFont.Font1, true);
		lbl_vhcName2.SetText(dVehicle.Data.Name(), eFont.Font1, true);

		// Fuel and armor come from parameters computed with this vehicle's parts and are truncated
		// to int. The level label is one-based, so evolveLevel 0 shows 1.
		VehicleParameters vp = VehicleParameters.GetVehicleParameter(dVehicle, null, dParts);
		int fuel = (int)vp.getFuel();
		int armor = (int)vp.getArmor();
		int defense = (int)dVehicle.DefensePoint;

		lblFuel.SetText(fuel.FormatCash(), eFont.Font1, true);
		lblArmor.SetText(armor.FormatCash(), eFont.Font1, true);
		lblDefense.SetText (defense.FormatCash(), eFont.Font1, true);
		lblLevel.SetText((dVehicle.evolveLevel+1).ToString(), eFont.Font1, true);

		goIsRecommended.SetActive(false);
		goIsNotRecommended.SetActive(false);

		// Both markers stay hidden for unowned vehicles. With a fuel requirement of 100 and fuel
		// 80, the card shows as not recommended and the fuel label is recolored through
		// Colorize(5).
		if (gm != null) {
			MissionRequirement fuelRequirement = gm.GetMissionRequirements().Find(r => r.rType == RequirementType.fuel);
			MissionRequirement armorRequirement = gm.GetMissionRequirements().Find (r => r.rType == RequirementType.armor);
			if (fuelRequirement != null && armorRequirement != null) {
				goIsRecommended.SetActive(fuelRequirement.param <= fuel && armorRequirement.param <= armor && hasVehicle);
				goIsNotRecommended.SetActive(!goIsRecommended.activeSelf && hasVehicle);
				if (fuelRequirement.param > fuel) {
					lblFuel.SetText(fuel.FormatCash().Colorize(5), eFont.Font1, true);
				}
				if (armorRequirement.param > armor) {
					lblArmor.SetText(armor.FormatCash().Colorize(5), eFont.Font1, true);
				}
			} else if (fuelRequirement != null) {
				goIsRecommended.SetActive(fuelRequirement.param <= fuel && hasVehicle);
				goIsNotRecommended.SetActive(!goIsRecommended.activeSelf && hasVehicle);
				if (fuelRequirement.param > fuel) {
					lblFuel.SetText(fuel.FormatCash().Colorize(5), eFont.Font1, true);
				}
			} else if (armorRequirement != null) {
				goIsRecommended.SetActive(armorRequirement.param <= armor && hasVehicle);
				goIsNotRecommended.SetActive(!goIsRecommended.activeSelf && hasVehicle);
				if (armorRequirement.param > armor) {
					lblArmor.SetText(armor.FormatCash().Colorize(5), eFont.Font1, true);
				}
			}
		}

		TierData tierData = CGame.Instance.storage.GetTierData(dVehicle.Data.tier);
		if (tierData != null) {
			zzSpriteTier.Set(tierData.spriteId);
		}

		// Loads a 256-size picture from the bundle source, cached only on disk; the result comes
		// back through OnVehiclePicArrived.
		if (coroutineVehicleLoader == null) {
			coroutineVehicleLoader = GUI_2D.Instance.StartCoroutine(
					VehicleImageLoader.Load(
						dVehicle.Data.vehicleID, 
						dParts, 
						256,
						VehicleImageLoader.eVehicleSource.Bundle,
						OnVehiclePicArrived
						,
                        VehicleImageLoader.eCacheMode.OnlyDisk
					)
			);
		}

		// A requiredLevelId of 0 picks the chapter-only text; any other value uses the
		// chapter-and-stage text.
		if (dVehicle.Data.requiredLevelId == 0) {
			lblRequiredTier.SetText(RC4.LocalizeFormatted("LBL_chapter", (int)dVehicle.Data.tier, dVehicle.Data.requiredLevelId), eFont.Font1, true);
		} else {
			lblRequiredTier.SetText(RC4.LocalizeFormatted("LBL_chapter_stage",(int)dVehicle.Data.tier, dVehicle.Data.requiredLevelId), eFont.Font1, true);
		}

		// Ability descriptions fill the basic-ability labels in the order the collection yields
		// them; every label left over gets a dash.
		int abilityIdx = 0;
		if (dVehicle != null && dVehicle.Data.stockParameters.abilities != null) {
			foreach (KeyValuePair<DItem, int> kvp in dVehicle.Data.stockParameters.abilities.Items) {
				vehicle_basic_abilities[abilityIdx].SetText(kvp.Key.Description, eFont.Font1, true);					
				abilityIdx++;
			}
		}

		for (; abilityIdx < vehicle_basic_abilities.Length; abilityIdx++) {
			vehicle_basic_abilities[abilityIdx].SetText("-", eFont.Font1, true);
		}

		// A slot holding a modifier at its index shows that item and its description; an empty
		// slot is shown only when its index is below the socket count. Item-ability labels past
		// the slot array then get a dash.
		int modifierIdx = 0;
		for (; modifierIdx < vehicleSocketSlots.Length; modifierIdx++)
		{
			if (dVehicle != null && dVehicle.modifiers != null && dVehicle.modifiers.ContainsKey(modifierIdx) && dVehicle.modifiers[modifierIdx] != null)
			{
				vehicleSocketSlots[modifierIdx].gameObject.SetActive(true);
				vehicleSocketSlots[modifierIdx].SetItem(dVehicle.modifiers[modifierIdx], 1, false, false, false, true);
				if (vehicle_item_abilities.Length > modifierIdx) {
					vehicle_item_abilities[modifierIdx].SetText(dVehicle.modifiers[modifierIdx].Description, eFont.Font1, true);
				}
			} 
			else
			{
				vehicleSocketSlots[modifierIdx].gameObject.SetActive(modifierIdx < dVehicle.Data.socketSlotCount);
				vehicleSocketSlots[modifierIdx].SetEmptySocket(true);
				if (vehicle_item_abilities.Length > modifierIdx) {
					vehicle_item_abilities[modifierIdx].SetText("-", eFont.Font1, true);
				}
			}
		}

		for (; modifierIdx < vehicle_item_abilities.Length; modifierIdx++) {
			vehicle_item_abilities[modifierIdx].SetText("-", eFont.Font1, true);
		}

		// Centers the used sockets on x = 0, 55 units apart: three sockets give lineWidth 165 and
		// x = -55, 0 and 55. Only x changes.
		int modifiersCount = dVehicle.Data.socketSlotCount;
		if (modifiersCount > 0) {
			float lineWidth = modifiersCount * (float)55;
			float blockWidth = lineWidth / modifiersCount;

			for (int slotIdx = 0; slotIdx < modifiersCount; slotIdx++)
			{
				Vector3 modifierSocketPosition = vehicleSocketSlots[slotIdx].transform.localPosition;
				modifierSocketPosition.x = - lineWidth / 2 + (blockWidth / 2) + slotIdx * blockWidth;
				vehicleSocketSlots[slotIdx].transform.localPosition = modifierSocketPosition;
			}
		}
	}

	/// <summary>
	/// The load was started on GUI_2D, so it has to be stopped there; otherwise it would run on
	/// after this card is gone.
	/// </summary>
	private void OnDestroy() {
		if (coroutineVehicleLoader != null) {
			GUI_2D.Instance.StopCoroutine(coroutineVehicleLoader);
		}
	}

	public IEnumerator OnInfo()
	{
		go_info.SetActive(true);
		go_normal.SetActive (false);
		yield return 0;
	}

	public IEnumerator OnInfoBack()
	{
		go_info.SetActive(false);
		go_normal.SetActive (true);
		yield return 0;
	}

	public void SetMaskEnabled(bool enable)
	{
		if (go_mask != null)
		{
			go_mask.SetActive(enable);
		}
	}

	/// <summary>
	/// When the button is disabled while the info face is open, the card flips back to the normal
	/// face.
	/// </summary>
	public void SetInfoEnabled(bool enable)
	{
		if (btn_info != null)
		{
			btn_info.gameObject.SetActive(enable);
		}

		if (!enable && go_info.activeSelf)
		{
			GUI_2D.Instance.StartCoroutine(OnInfoBack());
		}
	}

	/// <summary>
	/// The tooltip object is optional, but the socket colliders always get the same state.
	/// </summary>
	public void SetTooltipEnabled(bool enable)
	{
		if (go_tooltip != null)
		{
			go_tooltip.SetActive(enable);
		}

		SetSocketTooltipsEnabled(enable);
	}

	public void SetSocketTooltipsEnabled(bool enable)
	{
		SetSocketTooltipsEnabled(this.vehicleSocketSlots, enable);
	}

	/// <summary>
	/// Switches the BoxCollider2D on each slot's item display, which decides whether socketed items
	/// take taps; null slots, displays and colliders are skipped.
	/// </summary>
	private void SetSocketTooltipsEnabled(GUI_ItemDisplaySlot[] socketSlots, bool enable)
	{
		if (socketSlots != null)
		{
			GUI_ItemDisplay modifierDisplay = null;
			BoxCollider2D itemCollider = null;

			foreach (GUI_ItemDisplaySlot modifierSlot in socketSlots)
			{
				if (modifierSlot != null)
				{
					modifierDisplay = modifierSlot.GetItemDisplay();

					if (modifierDisplay != null)
					{
						itemCollider = modifierDisplay.GetComponent<BoxCollider2D>();
					
						if (itemCollider != null)
						{
							itemCollider.enabled = enable;
						}
					}
				}
			}
		}
	}
}
