/*
 * Builds a card for one weapon, owned or offered: name, level, attack, damage, reload, category
 * icon, abilities and socketed modifiers, plus a picture that loads asynchronously. Spawn clones
 * the stored prefab, Init stores the weapon, an optional game mode and the selection mode, and
 * Refresh fills the labels and, outside offers, registers the card in the weapon-select popup's
 * static selection fields. The picture arrives through OnWeaponImageLoaded, and Update flips
 * between the normal and info faces when GUI_2D reports a tap on an info button.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DradeLio;
using Brirario.Game;
using Brirario.Game.WeaponManaging;

public class GUI_BattleCard_Weapon : MonoBehaviour
{
	#region instance
	public Transform btnBgr;

	[Header("GameObjects")]
	public GameObject go_normal;
	public GameObject go_info;
	public Transform btn_info;
	public Transform btn_info_back;

	public GameObject goSelected;
	public GameObject goLevel;
	public GameObject goHasYes;
	public GameObject goHasNo;

	public GameObject goIsRecommended;
	public GameObject goIsNotRecommended;
	public GameObject goBattleLock;

	public TextMesh lblName;
	public TextMesh lblLevel;
	public TextMesh lblAttack;
	public TextMesh lblDamage;
	public TextMesh lblReload;
	public TextMesh lblDesc;
	public TextMesh lblRequiredTier;
	public ZZSprite zzsWeaponCategory;
	public MeshRenderer mshWeapon;
	public GameObject goLoading;
	public GameObject goLoadingFinished;

	[Header("Infos")]
	public TextMesh lbl_wpnName2;
	public TextMesh[] weapon_basic_abilities;
	public TextMesh[] weapon_item_abilities;

	[Header("Slots")]
	public GUI_ItemDisplaySlot[] weaponSocketSlots;
	#endregion instance

	/// <summary>
	/// Clones the storage prefab under the parent and places it at the local origin at unit scale.
	/// </summary>
	public static GUI_BattleCard_Weapon Spawn(Transform parent) {
		GUI_BattleCard_Weapon card = Instantiate (CGame.Instance.storage.pBattleCardWeapon, parent);
		card.transform.localPosition = V3.zero;
		card.transform.localScale = V3.one;
		card.gameObject.SetActive(true);
		return card;
	}

	private GameMode gm;
	private bool hasWeapon;
	private bool selectDefender;
	private bool selectAttacker;
	private bool selectCentralDefender;
	private bool isOffer;

	private DWeapon dWeapon;
	public DWeapon Weapon { get { return dWeapon; } }
	/// <summary>
	/// dWeapon must be non-null, since Refresh reads its Data at once; the card is reset to the
	/// normal face with loading and selection markers hidden first.
	/// </summary>
	public void Init(DWeapon dWeapon, GameMode gm = null, bool selectDefender = false, bool selectAttacker = false, bool selectCentralDefender = false, bool isOffer = false) {
		this.dWeapon = dWeapon;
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
	/// Tap handling reads GUI_2D's tapped object every frame and runs the face flips as coroutines
	/// on GUI_2D.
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
	/// Outside offers, the card whose part ID matches the user's pending weapon choice for its mode
	/// records itself as the popup's selected weapon and slot; its marker shows only while that
	/// popup is open.
	/// </summary>
	public void Refresh() {
		if (!isOffer){
			if (selectDefender) {
				if (dWeapon.Data.partID == User.Me.TempDefensiveWeaponID) {
					GUI_WeaponSelect_Popup.SelectedWeapon = dWeapon.Data;	
					GUI_WeaponSelect_Popup.SelectedSlot = this;
				}
			} else if (selectAttacker) {
				if (dWeapon.Data.partID == User.Me.TempAttackingWeaponID) {
					GUI_WeaponSelect_Popup.SelectedWeapon = dWeapon.Data;	
					GUI_WeaponSelect_Popup.SelectedSlot = this;
				}
			} else if (selectCentralDefender) {
				if (dWeapon.Data.partID == User.Me.TempCentralDefensiveWeaponID) {
					GUI_WeaponSelect_Popup.SelectedWeapon = dWeapon.Data;	
					GUI_WeaponSelect_Popup.SelectedSlot = this;
				}
			} else {
				if (dWeapon.Data.partID == User.Me.SelectedWeapon) {
					GUI_WeaponSelect_Popup.SelectedWeapon = dWeapon.Data;	
					GUI_WeaponSelect_Popup.SelectedSlot = this;
				}
			}
		}

		bool isPopupExisting = GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>() != null;

		hasWeapon = User.Me.Inventory.HasWeapon(dWeapon.Data.partID);

		goSelected.SetActive(GUI_WeaponSelect_Popup.SelectedSlot == this && isPopupExisting);
		goHasYes.SetActive(hasWeapon || isOffer);
		goHasNo.SetActive(!goHasYes.activeSelf);
		goBattleLock.SetActive(!User.Me.IsGuildUnlocked());

        // Damage and reload come from parameters computed for this weapon alone. A positive
        // AttackPoint on the weapon wins; with AttackPoint 0 and a computed value of 120, the
        // label shows 120.
        VehicleParameters vp = VehicleParameters.GetVehicleParameter(null, dWeapon, null);
	    int damage = (int)vp.getDamage();
	    int reload = (int)vp.getReload();

        int attackPoints = (int)(dWeapon.AttackPoint > 0 ? dWeapon.AttackPoint : vp.getAttackPoint());

		lblName.SetText(dWeapon.Data.Name(), eFont.Font1, true);
		lbl_wpnName2.SetText(dWeapon.Data.Name(), eFont.Font1, true);
		WeaponCollectionData weaponCollection = CGame.Instance.storage.GetWeaponCollectionData(dWeapon.Data.collection);
		if (weaponCollection != null) {
			zzsWeaponCategory.Set(weaponCollection.spriteId);
		}

		lblAttack.SetText(attackPoints.FormatCash(), eFont.Font1, true);
		lblDamage.SetText(damage.FormatCash(), eFont.Font1, true);
		lblReload.SetText(reload.FormatCash(), eFont.Font1, true);

		lblLevel.SetText((dWeapon.evolveLevel+1).ToString(), eFont.Font1, true);

		goIsRecommended.SetActive(false);
		goIsNotRecommended.SetActive(false);

		// The fuel requirement is compared with damage and the armor requirement with reload; a
		// shortfall recolors that label through Colorize(5), and both markers stay hidden when the
		// weapon is not owned.
		if (gm != null) {
			MissionRequirement fuelRequirement = gm.GetMissionRequirements().Find(r => r.rType == RequirementType.fuel);
			MissionRequirement armorRequirement = gm.GetMissionRequirements().Find(r => r.rType == RequirementType.armor);
			if (fuelRequirement != null && armorRequirement != null) {
				goIsRecommended.SetActive(fuelRequirement.param <= damage && armorRequirement.param <= reload && hasWeapon);
				goIsNotRecommended.SetActive(!goIsRecommended.activeSelf && hasWeapon);
				if (fuelRequirement.param > damage) {
					lblDamage.SetText(damage.FormatCash().Colorize(5), eFont.Font1, true);
				}
				if (armorRequirement.param > reload) {
					lblReload.SetText(reload.FormatCash().Colorize(5), eFont.Font1, true);
				}
			} else if (fuelRequirement != null) {
				goIsRecommended.SetActive(fuelRequirement.param <= damage && hasWeapon);
				goIsNotRecommended.SetActive(!goIsRecommended.activeSelf && hasWeapon);
				if (fuelRequirement.param > damage) {
					lblDamage.SetText(damage.FormatCash().Colorize(5), eFont.Font1, true);
				}
			} else if (armorRequirement != null) {
				goIsRecommended.SetActive(armorRequirement.param <= reload && hasWeapon);
				goIsNotRecommended.SetActive(!goIsRecommended.activeSelf && hasWeapon);
				if (armorRequirement.param > reload) {
					lblReload.SetText(reload.FormatCash().Colorize(5), eFont.Font1, true);
				}
			}
		}

		// A fresh image load starts on every Refresh and no handle is kept; its result comes back
		// through OnWeaponImageLoaded.
		GUI_2D.Instance.StartCoroutine(WeaponImageLoader.LoadImage(dWeapon.Data.partID, OnWeaponImageLoaded));

		// Basic ability descriptions fill labels in collection order; leftover labels get a dash.
		int abilityIdx = 0;
		abilityIdx = 0;
		if (dWeapon != null && dWeapon.Data.stockParameters.abilities != null) {
			foreach (KeyValuePair<DItem, int> kvp in dWeapon.Data.stockParameters.abilities.Items) {
				weapon_basic_abilities[abilityIdx].SetText(kvp.Key.Description, eFont.Font1, true);					
				abilityIdx++;
			}
		}

		for (; abilityIdx < weapon_basic_abilities.Length; abilityIdx++) {
			weapon_basic_abilities[abilityIdx].SetText("-", eFont.Font1, true);
		}

		// A slot with a modifier at its index shows that item and its description; an empty slot
		// is shown only below the weapon's socket count. Labels past the slot array then get a
		// dash.
		int modifierIdx = 0;
		for (; modifierIdx < weaponSocketSlots.Length; modifierIdx++)
		{
			if (dWeapon != null && dWeapon.modifiers != null && dWeapon.modifiers.ContainsKey(modifierIdx) && dWeapon.modifiers[modifierIdx] != null)
			{
				weaponSocketSlots[modifierIdx].gameObject.SetActive(true);
				weaponSocketSlots[modifierIdx].SetItem(dWeapon.modifiers[modifierIdx], 1, false, false, false, true);
				if (weapon_item_abilities.Length > modifierIdx) {
					weapon_item_abilities[modifierIdx].SetText(dWeapon.modifiers[modifierIdx].Description, eFont.Font1, true);
				}
			} 
			else
			{
				weaponSocketSlots[modifierIdx].gameObject.SetActive(modifierIdx < dWeapon.Data.socketSlotCount);
				weaponSocketSlots[modifierIdx].SetEmptySocket(true);

				if (weapon_item_abilities.Length > modifierIdx) {
					weapon_item_abilities[modifierIdx].SetText("-", eFont.Font1, true);
				}
			}
		}

		for (; modifierIdx < weapon_item_abilities.Length; modifierIdx++) {
			weapon_item_abilities[modifierIdx].SetText("-", eFont.Font1, true);
		}

		// Spaces the used sockets 55 units apart around x = 0: two sockets give lineWidth 110 and
		// x = -27.5 and 27.5.
		int modifiersCount = dWeapon.Data.socketSlotCount;
		if (modifiersCount > 0) {
			float lineWidth = modifiersCount * (float)55;
			float blockWidth = lineWidth / modifiersCount;

			for (int slotIdx = 0; slotIdx < modifiersCount; slotIdx++)
			{
				Vector3 modifierSocketPosition = weaponSocketSlots[slotIdx].transform.localPosition;
				modifierSocketPosition.x = - lineWidth / 2 + (blockWidth / 2) + slotIdx * blockWidth;
				weaponSocketSlots[slotIdx].transform.localPosition = modifierSocketPosition;
			}
		}
	}

	/// <summary>
	/// Owned or offered weapons use the alpha-split shader with the sprite's alpha texture in
	/// _Alpha; others use a greyscale shader at contrast 0.7 with it in _AlphaTex. The negative x
	/// scale mirrors the quad horizontally.
	/// </summary>
	public void OnWeaponImageLoaded(Sprite sprite) {
		if (sprite != null) {
			if (mshWeapon == null) return;

			mshWeapon.gameObject.SetActive(true);

			if (hasWeapon || isOffer) {
				mshWeapon.material.shader = Shader.Find ("GardeMexGames/GUI/cgTransparentAlphablendedAlphaSplit");
				mshWeapon.material.SetTexture(ShProperties._Alpha, sprite.GetTextureA());
			} else {
				mshWeapon.material.shader = Shader.Find ("GardeMex/Greyscale_AlphaBlended");
				mshWeapon.material.SetFloat("_Contrast", 0.7f);
				mshWeapon.material.SetTexture(ShProperties._AlphaTex, sprite.GetTextureA());
			}

			mshWeapon.material.mainTexture = sprite.GetTextureRGB();
			mshWeapon.material.color = Color.white;
			mshWeapon.transform.localScale = new Vector3 (-230, 115, 1f);
			goLoading.SetActive(false);
			goLoadingFinished.SetActive(true);
		}

		// For offer cards, asks Unity to unload assets that nothing references any more, even when
		// no sprite arrived.
		if (isOffer) {
			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// Each face toggle sets both faces at once and ends after a single yield.
	/// </summary>
	public System.Collections.IEnumerator OnInfo()
	{
		go_info.SetActive(true);
		go_normal.SetActive (false);
		yield return 0;
	}

	public System.Collections.IEnumerator OnInfoBack()
	{
		go_info.SetActive(false);
		go_normal.SetActive (true);
		yield return 0;
	}
}
