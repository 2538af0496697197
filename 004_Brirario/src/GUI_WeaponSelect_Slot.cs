/*
 * Drives one slot in the weapon selection popup. Init stores the weapon data, the game mode and
 * which of three user fields the slot edits (defensive, attacking, or the normal selected weapon),
 * then calls Refresh. Refresh reads ownership and unlock state to toggle the slot's overlays and
 * fills the stat labels. It also compares damage and cooldown with the mission's requirements to
 * show a recommended or not-recommended marker. The weapon picture loads through a coroutine
 * started on GUI_2D and arrives in OnWeaponImageLoaded. OnSelect writes the choice back to the
 * user and refreshes the popup.
 */
using UnityEngine;
using System.Collections;
using Brirario.Game.WeaponManaging;

public class GUI_WeaponSelect_Slot : MonoBehaviour 
{
	public Transform btnBgr;
	public GameObject goNormal;
	public GameObject goSelected;
	public GameObject goLocked;
	public GameObject goHasYes;
	public GameObject goHasNo;
	public GameObject goIsRecommended;
	public GameObject goIsNotRecommended;
	public TextMesh lblName;
	public TextMesh lblLevel;
	public TextMesh lblDamage;
	public TextMesh lblReload;
	public TextMesh lblUnlockInfo;
	public ZZSprite zzSpriteCollection;
	public MeshRenderer mshWeapon;
	
	/// <summary>
	/// Set by Init. Refresh and OnSelect dereference it, so Init must run before either of them.
	/// </summary>
	private WeaponDatas weaponData;
	private GameMode gameMode;
	/// <summary>
	/// Both flags are cached by Refresh. isUnlocked is true whenever the weapon is owned, and
	/// OnWeaponImageLoaded and OnSelect read the value from the last Refresh.
	/// </summary>
	private bool hasWeapon;
	private bool isUnlocked;

	/// <summary>
	/// Only one target takes effect: Refresh and OnSelect test selectDefender first, so if both
	/// flags are true the defensive weapon field is used.
	/// </summary>
	private bool selectDefender;
    private bool selectAttacker;
	
	/// <summary>
	/// Both flags default to false, which makes the slot edit User.Me.SelectedWeapon.
	/// </summary>
	public void Init(GameMode gm, WeaponDatas wd, bool selectDefender = false, bool selectAttacker = false)
	{
		weaponData = wd;
		gameMode = gm;
		this.selectDefender = selectDefender;
        this.selectAttacker = selectAttacker;
		Refresh();
	}
	
	public void Refresh()
	{
		// If the user field for this slot's target matches this weapon, it becomes the popup's
		// SelectedWeapon. If it does not match, the static value is left as it was.
		if(selectDefender)
		{
			if (weaponData.partID == User.Me.TempDefensiveWeaponID)
	    	{
				GUI_WeaponSelect_Popup.SelectedWeapon = weaponData;
			}
		}
        else if(selectAttacker)
		{
			if (weaponData.partID == User.Me.TempAttackingWeaponID)
	    	{
				GUI_WeaponSelect_Popup.SelectedWeapon = weaponData;
			}
		}
		else
		{
			if (weaponData.partID == User.Me.SelectedWeapon)
	    	{
				GUI_WeaponSelect_Popup.SelectedWeapon = weaponData;
			}
		}

		// The save data supplies the evolve, damage and reload levels used below. It is read
		// whether or not the weapon is owned.
		var weapon = User.Me.Inventory.GetWeaponSaveData(weaponData.partID);
		
		hasWeapon = User.Me.Inventory.HasWeapon(weaponData.partID);
		isUnlocked = hasWeapon || User.Me.IsWeaponUnlocked(weaponData);
		
		// Selection is decided by reference against the popup's SelectedSlot, not SelectedWeapon.
		// A selected slot hides its normal frame, and a locked, unselected slot shows only the
		// locked overlay.
		goNormal.SetActive( (GUI_WeaponSelect_Popup.SelectedSlot != this) && isUnlocked);
		goSelected.SetActive(GUI_WeaponSelect_Popup.SelectedSlot == this);
		goLocked.SetActive(!isUnlocked);
		// The owned and not-owned markers appear only for unlocked weapons, so a locked slot shows
		// neither.
		goHasYes.SetActive(hasWeapon && isUnlocked);
		goHasNo.SetActive(!hasWeapon && isUnlocked);
		
		// Upgrade values are truncated to int before they are compared with requirement params.
		// For example, a damage of 99.9 becomes 99 and fails a requirement of 100.
		int damage = (int)weaponData.GetDamageUpgradeValue(weapon.evolveLevel, weapon.damageLevel);
		int cooldown = (int)weaponData.GetCooldownUpgradeValue(weapon.evolveLevel, weapon.reloadLevel);

        lblName.SetText(weaponData.Name(), eFont.Font1);
        lblDamage.SetText(Util.FormatCash(damage), eFont.Font1);
        lblReload.SetText(Util.FormatCash(cooldown), eFont.Font1);
        // evolveLevel is zero-based, so it is shown plus one: level 0 displays as 1.
        lblLevel.SetText(RC4.LocalizeFormatted("UPGRADE_completed_level", weapon.evolveLevel + 1), eFont.Font1);

		// Find returns null when the mission has no requirement of that type. The three branches
		// below cover both requirements, damage only, and cooldown only.
		MissionRequirement damageRequirement = gameMode.GetMissionRequirements().Find( r => r.rType == RequirementType.damage );
		MissionRequirement cooldownRequirement = gameMode.GetMissionRequirements().Find( r => r.rType == RequirementType.cooldown );
		
		// Both markers start hidden, so a mission with neither requirement shows no
		// recommendation.
		goIsRecommended.SetActive(false);
		goIsNotRecommended.SetActive(false);
		
		// The weapon is recommended only if it meets every present requirement and is owned; an
		// unowned weapon gets neither marker. A stat below its requirement is written again
		// through Colorize with value 5, which replaces the plain text set above.
		if (damageRequirement != null && cooldownRequirement != null) {
			// Example: requirements of damage 100 and cooldown 5, against damage 120 and cooldown
			// 4, fail on cooldown (5 <= 4 is false). The not-recommended marker shows and the
			// reload label is colorized.
			goIsRecommended.SetActive(damageRequirement.param <= damage && cooldownRequirement.param <= cooldown && hasWeapon);
			goIsNotRecommended.SetActive(!goIsRecommended.activeSelf && hasWeapon);
			if (damageRequirement.param > damage)
            {
                lblDamage.SetText(Util.Colorize(Util.FormatCash(damage), 5), eFont.Font1);
            }
			if (cooldownRequirement.param > cooldown)
            {
                lblReload.SetText(Util.Colorize(Util.FormatCash(cooldown), 5), eFont.Font1);
            }
		}
		else if (damageRequirement != null) {
			goIsRecommended.SetActive(damageRequirement.param <= damage && hasWeapon);
			goIsNotRecommended.SetActive(!goIsRecommended.activeSelf && hasWeapon);
			if (damageRequirement.param > damage)
            {
                lblDamage.SetText(Util.Colorize(Util.FormatCash(damage), 5), eFont.Font1);
            }
		}
		else if (cooldownRequirement != null) {
			goIsRecommended.SetActive(cooldownRequirement.param <= cooldown && hasWeapon);
			goIsNotRecommended.SetActive(!goIsRecommended.activeSelf && hasWeapon);
			if (cooldownRequirement.param > cooldown)
            {
                lblReload.SetText(Util.Colorize(Util.FormatCash(cooldown), 5), eFont.Font1);
            }
		}
		
		// A requiredLevelId of 0 shows only the tier. Otherwise both tier and stage are formatted
		// into the label.
		if (weaponData.requiredLevelId == 0)
        {
            lblUnlockInfo.SetText(RC4.LocalizeFormatted("LBL_chapter_short", (int)weaponData.requiredTier), eFont.Font1);
        }
        else
        {
            lblUnlockInfo.SetText(RC4.LocalizeFormatted("LBL_chapter_stage", (int)weaponData.requiredTier, weaponData.requiredLevelId), eFont.Font1);
        }
			
		// The collection icon is set only when storage has data for the weapon's collection.
		// Otherwise the sprite keeps what it showed before.
		WeaponCollectionData collectionData = CGame.Instance.storage.GetWeaponCollectionData (weaponData.collection);
		if(collectionData != null) {
			zzSpriteCollection.Set(collectionData.spriteId);
		}
		
		// Kép beolvasása
		GUI_2D.Instance.StartCoroutine(WeaponImageLoader.LoadImage(weaponData.partID, OnWeaponImageLoaded));
	}
	
	/// <summary>
	/// Callback for the image loader. Locked weapons switch the material to a greyscale shader with
	/// contrast 0.7 and receive the alpha texture under _AlphaTex, while unlocked ones use _Alpha.
	/// The RGB texture goes to mainTexture in both cases.
	/// </summary>
	void OnWeaponImageLoaded (Sprite sprite) {
		if (!isUnlocked) {
			mshWeapon.material.shader = Shader.Find("GardeMex/Greyscale_AlphaBlended");
			mshWeapon.material.SetFloat(ShProperties._Contrast, 0.7f);
		}
		mshWeapon.material.mainTexture = sprite.GetTextureRGB();
		mshWeapon.material.SetTexture(isUnlocked ? ShProperties._Alpha : ShProperties._AlphaTex, sprite.GetTextureA());
	}
	
	/// <summary>
	/// A coroutine that yields once. Ownership is checked fresh here, while isUnlocked is the value
	/// cached at the last Refresh. A slot that fails both checks does nothing.
	/// </summary>
	public IEnumerator OnSelect()
	{
		// Fegyver csak akkor választható, ha a játékos birtokolja azt, vagy ha nem használható rajta, de annak bármekkora szintje van ( tehát nem locked )
		if (User.Me.Inventory.HasWeapon(weaponData.partID) || isUnlocked)
		{			
			// The popup's SelectedWeapon is set first. The same three-way choice as in Refresh
			// then picks which user field stores the part ID, so the next Refresh marks this
			// weapon.
			GUI_WeaponSelect_Popup.SelectedWeapon = weaponData;
			if(selectDefender)
            {
				User.Me.TempDefensiveWeaponID = weaponData.partID;
			}
			else if(selectAttacker)
            {
				User.Me.TempAttackingWeaponID = weaponData.partID;
			}
            else
            {
				User.Me.SelectedWeapon = weaponData.partID;
			}
			GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>().Refresh();
		}
		
		yield return 0;
	}
}
