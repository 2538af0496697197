/*
 * Runs the pre-match weapon picker. Show stores the mode and role flags, copies the committed
 * weapon IDs into temporary ones, and falls back to a default part when the current weapon does
 * not fit the list. It then builds one card per allowed weapon through InitSlots and slides the
 * list in. Update sends taps to the handlers. OnSelect writes the chosen ID into the slot for the
 * active role, and Refresh rebuilds the buttons, ammo panel and recommendation labels from the
 * static SelectedWeapon. OnContinue applies the guild-war temporary IDs and starts the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_WeaponSelect_Popup : GUI_Base
{
	/// <summary>
	/// Horizontal position of the first card; InitSlots uses the same value as a literal.
	/// </summary>
	public const float FIRST_POS_X = 185f;

	/// <summary>
	/// Spacing between neighbouring cards; InitSlots uses 280 directly.
	/// </summary>
	public const float CARD_WIDTH = 280f;

	/// <summary>
	/// Offset of the scroll container; Show and ScrollInToWeapon use 1000 directly as the
	/// container's start position and temporary upper limit.
	/// </summary>
	public const float SCROLL_LIST_WIDTH = 1000f;

	public GameObject goAnim;

	[Header("Navigation")]
	public Transform btnClose;

	public Transform goContinueBig;

	public Transform btnContinueBig;

	public Transform goUpgradeWeaponBig;

	public Transform btnUpgradeWeaponBig;

	public Transform goBuyWeapon;

	public Transform btnBuyWeapon;

	public GameObject goBuyWeaponFX;

	public Transform goContinueSmall;

	public Transform btnContinueSmall;

	public Transform goUpgradeWeaponSmall;

	public Transform btnUpgradeWeaponSmall;

	/// <summary>
	/// Refresh points this at goContinueBig or goContinueSmall, depending on which continue layout
	/// the selected weapon needs.
	/// </summary>
	[HideInInspector]
	public Transform goContinue;

	[Header("Recommendation")]
	public GameObject goRecommendation;

	/// <summary>
	/// Captured in Show so Refresh can move the reload row into the damage row's place when only
	/// reload is shown.
	/// </summary>
	private Vector3 damageOriginalPos;

	private Vector3 reloadOriginalPos;

	public Transform Damage;

	public Transform Reload;

	public TextMesh lblRecommendationDamage;

	public TextMesh lblRecommendationReload;

	public TextMesh lblRecommendation;

	[Header("Zombie HP")]
	public GameObject goZombieHP;

	public TextMesh lblZombieHP;

	[Header("Buy Ammo")]
	public GameObject goStatAmmo;

	public ZZSprite zzAmmoIcon;

	public TextMesh lblAmmo;

	public TextMesh lblAmmoPrice;

	public GUI_BuyButton btnUpgradeAmmo;

	[NonSerialized]
	public GameMode gameMode;

	[NonSerialized]
	public List<GUI_BattleCard_Weapon> slots = new List<GUI_BattleCard_Weapon>();

	/// <summary>
	/// Static, so it is shared by every instance. InitSlots and Refresh clear it, and Show scrolls
	/// to it when it is set.
	/// </summary>
	[NonSerialized]
	public static GUI_BattleCard_Weapon SelectedSlot;

	/// <summary>
	/// Speed of the scroll-in animation: t grows by deltaTime times this, so the slide takes about
	/// a third of a second.
	/// </summary>
	private float scrollSpeed = 3f;

	public MeshRenderer RecomendedGradient;

	public GUI_ScrollList_Simple scrollList;

	public AnimationCurve scrollInCurve;

	/// <summary>
	/// Set only when Show receives a bool in values[1]; otherwise it keeps its earlier value.
	/// InitSlots lists turrets only when true and non-turrets only when false.
	/// </summary>
	private bool showTurretOnly = false;

	/// <summary>
	/// Static recommendation values that Refresh copies from the damage and reload upgrade
	/// properties when they are above zero.
	/// </summary>
	public static int requirementValueDamage;

	public static int requirementValueReload;

	/// <summary>
	/// Static selection that drives Refresh; OnSelect sets it, InitSlots clears it, and Refresh
	/// falls back to part 2001's data when it is null.
	/// </summary>
	[NonSerialized]
	public static WeaponDatas SelectedWeapon = null;

	/// <summary>
	/// Collection of the selected weapon, stored whenever a damage or reload recommendation exists.
	/// </summary>
	public static eWeaponCollection requirementType;

	/// <summary>
	/// Ammo upgrade logic fetched in Show; Refresh and OnUpgradeAmmo read it.
	/// </summary>
	private GUI_Upgrade_Component.UpgradeLogic_Ammo ammoLogic;

	/// <summary>
	/// Role flags, checked in the order defender, attacker, central defender. Each decides which
	/// temporary weapon ID is read and written, and each keeps its value unless Show is given a
	/// bool in its slot.
	/// </summary>
	private bool selectDefender = false;

	private bool selectAttacker = false;

	private bool selectCentralDefender = false;

	/// <summary>
	/// Taken from values[5] when that is not null; OnContinue passes it to the guild-war defender
	/// call.
	/// </summary>
	private int buildingID;

	/// <summary>
	/// values[0] must be a GameMode. Optional arguments are: values[1] turret-only, values[2]
	/// defender, values[3] attacker, values[4] central defender, values[5] building ID.
	/// </summary>
	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		damageOriginalPos = Damage.localPosition;
		reloadOriginalPos = Reload.localPosition;
		base.gameObject.SetActive(true);
		OnCloseAction = OnClose;
		CGame.needToLoadNewScreen = true;
		gameMode = (GameMode)values[0];
		if (values.Length > 1 && values[1] != null && values[1] is bool)
		{
			showTurretOnly = (bool)values[1];
		}
		if (values.Length > 2 && values[2] != null && values[2] is bool)
		{
			selectDefender = (bool)values[2];
		}
		if (values.Length > 3 && values[3] != null && values[3] is bool)
		{
			selectAttacker = (bool)values[3];
		}
		if (values.Length > 4 && values[4] != null && values[4] is bool)
		{
			selectCentralDefender = (bool)values[4];
		}
		if (values.Length > 5 && values[5] != null)
		{
			buildingID = (int)values[5];
		}
		// Temporary IDs start as copies of the committed ones, so choices made here change only
		// the temporaries until OnContinue commits them in guild mode.
		User.Me.TempDefensiveWeaponID = User.Me.DefensiveWeaponID;
		User.Me.TempAttackingWeaponID = User.Me.AttackingWeaponID;
		User.Me.TempCentralDefensiveWeaponID = User.Me.CentralDefensiveWeaponID;
		ammoLogic = GUI_Upgrade_Component.UpgradeLogic.Get(GUI_Upgrade_Component.eUpgradeType.ammo) as GUI_Upgrade_Component.UpgradeLogic_Ammo;
		// Reads the current weapon for the active role, or the general selection when no role flag
		// is set.
		WeaponDatas wd = null;
		if (selectDefender)
		{
			wd = WeaponDatas.GetDatas(User.Me.TempDefensiveWeaponID);
		}
		else if (selectAttacker)
		{
			wd = WeaponDatas.GetDatas(User.Me.TempAttackingWeaponID);
		}
		else if (selectCentralDefender)
		{
			wd = WeaponDatas.GetDatas(User.Me.TempCentralDefensiveWeaponID);
		}
		else
		{
			wd = WeaponDatas.GetDatas(User.Me.SelectedWeapon);
		}
		// Makes the current weapon match the list type. In normal mode, a missing weapon or a
		// turret is replaced by part 2001. In turret mode, a missing weapon or a non-turret is
		// replaced by part 2011.
		if (!showTurretOnly)
		{
			if (wd == null || wd.IsTurret())
			{
				if (selectDefender)
				{
					User.Me.TempDefensiveWeaponID = 2001;
				}
				else if (selectAttacker)
				{
					User.Me.TempAttackingWeaponID = 2001;
				}
				else if (selectCentralDefender)
				{
					User.Me.TempCentralDefensiveWeaponID = 2001;
				}
				else
				{
					User.Me.SelectedWeapon = 2001;
				}
			}
		}
		else if (wd == null || !wd.IsTurret())
		{
			if (selectDefender)
			{
				User.Me.TempDefensiveWeaponID = 2011;
			}
			else if (selectAttacker)
			{
				User.Me.TempAttackingWeaponID = 2011;
			}
			else if (selectCentralDefender)
			{
				User.Me.TempCentralDefensiveWeaponID = 2011;
			}
			else
			{
				User.Me.SelectedWeapon = 2011;
			}
		}
		// InitSlots clears SelectedWeapon and rebuilds the cards, so Refresh runs with nothing
		// selected. It hides the action buttons and leaves SelectedWeapon set to part 2001's data.
		InitSlots();
		Refresh();
		lblRecommendationDamage.SetText("-", eFont.Font1);
		lblRecommendationReload.SetText("-", eFont.Font1);
		goRecommendation.SetActive(false);
		// Shows the required damage and cooldown from the mode's mission requirements; the panel
		// stays hidden when there are none.
		List<MissionRequirement> reqs = gameMode.GetMissionRequirements();
		foreach (MissionRequirement item in reqs)
		{
			if (item.rType == RequirementType.damage)
			{
				lblRecommendationDamage.SetText(string.Empty + item.param, eFont.Font1);
				goRecommendation.SetActive(true);
			}
			if (item.rType == RequirementType.cooldown)
			{
				lblRecommendationReload.SetText(string.Empty + item.param, eFont.Font1);
				goRecommendation.SetActive(true);
			}
		}
		goZombieHP.SetActive(gameMode.IsZombieHPEnabled);
		// Shows zombie HP as a percentage: a zombieHP of 0.25 gives 100 × 1.25 = 125.
		lblZombieHP.SetText(Mathf.RoundToInt(100f * (1f + gameMode.zombieHP)).ToString(), eFont.Font1);
		// Scrolling is off and the container starts at x 1000 so that ScrollInToWeapon can slide
		// it into place. Scrolling is turned back on once the slide ends.
		scrollList.isScrollingEnabled = false;
		scrollList.container.localPosition = new Vector3(1000f, 0f, scrollList.container.localPosition.z);
		gmTier = gameMode.tier;
		yield return base.Show(values);
		// Taps are blocked through the base show, the delay, the slide and the tutorial calls, and
		// allowed again 0.1 s later.
		inputEnabled = false;
		yield return new WaitForSeconds(0.25f);
		// Scrolls to SelectedSlot when something has set it, otherwise to the first card.
		yield return ScrollInToWeapon((!(SelectedSlot != null)) ? slots[0] : SelectedSlot);
		scrollList.isScrollingEnabled = true;
		MenuTutorial.Show(MenuTutorial.eID.showGameModeEndurance, 3, false);
		MenuTutorial.Show(MenuTutorial.eID.showGameModeTurret, 2, false);
		yield return new WaitForSeconds(0.1f);
		inputEnabled = true;
	}

	/// <summary>
	/// Slides the container from its current x to a target along scrollInCurve. The target is
	/// clamped to the list limits before maxContainerPos is raised to 1000, so the start x of 1000
	/// set in Show is not clamped down. maxContainerPos ends at 0 whichever branch runs.
	/// </summary>
	private IEnumerator ScrollInToWeapon(GUI_BattleCard_Weapon actual)
	{
		Vector3 curPos2 = scrollList.container.localPosition;
		if (actual != null)
		{
			// Centres the card around x 500. For example, the fourth card sits at 185 + 280 × 3 =
			// 1025, giving a target of −525 before clamping.
			float targetPosX2 = 500f - actual.transform.localPosition.x;
			targetPosX2 = Mathf.Clamp(targetPosX2, scrollList.minContainerPos, scrollList.maxContainerPos);
			scrollList.maxContainerPos = 1000f;
			float startPosX3 = Mathf.Clamp(curPos2.x, scrollList.minContainerPos, scrollList.maxContainerPos);
			float t3 = 0f;
			while (t3 < 1f)
			{
				// t is clamped to 1, so the loop ends after the frame that reaches it; the curve
				// output is clamped to 0–1 so the lerp never overshoots.
				t3 = Mathf.Clamp01(t3 + Time.deltaTime * scrollSpeed);
				curPos2.x = Mathf.Lerp(startPosX3, targetPosX2, Mathf.Clamp01(scrollInCurve.Evaluate(t3)));
				scrollList.container.localPosition = curPos2;
				yield return null;
			}
			// Snaps to the exact target in case the curve's end value is not exactly 1.
			curPos2.x = targetPosX2;
			scrollList.container.localPosition = curPos2;
		}
		else
		{
			// With no card, the target is the upper limit that was in place before it is raised to
			// 1000.
			float targetPosX2 = scrollList.maxContainerPos;
			scrollList.maxContainerPos = 1000f;
			float startPosX3 = Mathf.Clamp(curPos2.x, scrollList.minContainerPos, scrollList.maxContainerPos);
			float t3 = 0f;
			while (t3 < 1f)
			{
				t3 = Mathf.Clamp01(t3 + Time.deltaTime * scrollSpeed);
				curPos2.x = Mathf.Lerp(startPosX3, targetPosX2, Mathf.Clamp01(scrollInCurve.Evaluate(t3)));
				scrollList.container.localPosition = curPos2;
				yield return null;
			}
			curPos2.x = targetPosX2;
			scrollList.container.localPosition = curPos2;
		}
		scrollList.maxContainerPos = 0f;
	}

	protected override void Update()
	{
		base.Update();
		// Acts only on frames where input is enabled and something was tapped.
		if (!inputEnabled || !(GUI_2D.Instance.tappedObject != null))
		{
			return;
		}
		if (GUI_2D.Instance.tappedObject == btnClose)
		{
			GUI_2D.Instance.StartCoroutine(OnClose());
		}
		else if (GUI_2D.Instance.tappedObject == btnContinueBig || GUI_2D.Instance.tappedObject == btnContinueSmall)
		{
			GUI_2D.Instance.StartCoroutine(OnContinue());
		}
		else if (GUI_2D.Instance.tappedObject == btnBuyWeapon)
		{
			GUI_2D.Instance.StartCoroutine(OnWeapons());
		}
		else if (GUI_2D.Instance.tappedObject == btnUpgradeWeaponBig || GUI_2D.Instance.tappedObject == btnUpgradeWeaponSmall)
		{
			GUI_2D.Instance.StartCoroutine(OnWeapons());
		}
		else if (GUI_2D.Instance.tappedObject == btnUpgradeAmmo.btn)
		{
			GUI_2D.Instance.StartCoroutine(OnUpgradeAmmo());
		}
		else
		{
			// Card taps are ignored until the inventory holds part 2001.
			if (!User.Me.Inventory.HasWeapon(2001))
			{
				return;
			}
			foreach (GUI_BattleCard_Weapon slot in slots)
			{
				if (GUI_2D.Instance.tappedObject == slot.btnBgr)
				{
					GUI_2D.Instance.StartCoroutine(OnSelect(slot));
				}
			}
		}
	}

	/// <summary>
	/// When the popup returns to the front, resets the scroll to the start and refreshes the
	/// existing cards without rebuilding them.
	/// </summary>
	public override void OnReactivate()
	{
		base.OnReactivate();
		User.Me.CheckWeapon();
		scrollList.maxContainerPos = 0f;
		scrollList.SetScrollPositionX(0f);
		Refresh();
	}

	/// <summary>
	/// Destroys the old cards and creates one per weapon that is enabled for the user, allowed by
	/// the mode and of the right turret type. In guild-war roles it also leaves out weapons already
	/// given to another role: central defender excludes the defender's weapon, and the defender and
	/// attacker exclude the central defender's weapon only while the player is in the central
	/// building.
	/// </summary>
	private void InitSlots()
	{
		for (int n = 0; n < slots.Count; n++)
		{
			UnityEngine.Object.Destroy(slots[n].gameObject);
		}
		slots.Clear();
		List<WeaponDatas> sortedWeaponList = WeaponDatas.GetSortedWeaponList();
		List<WeaponDatas> availableWeapons = new List<WeaponDatas>();
		for (int i = 0; i < sortedWeaponList.Count; i++)
		{
			if (!User.Me.IsWeaponEnabled(sortedWeaponList[i]))
			{
				continue;
			}
			if (gameMode != null && !gameMode.IsWeaponAvailable(sortedWeaponList[i]))
			{
				continue;
			}
			if (showTurretOnly && !sortedWeaponList[i].IsTurret())
			{
				continue;
			}
			if (!showTurretOnly && sortedWeaponList[i].IsTurret())
			{
				continue;
			}
			if (selectDefender && GuildWarManager.Instance.IsMyPlayerInCentralBuilding() && sortedWeaponList[i].partID == User.Me.TempCentralDefensiveWeaponID)
			{
				continue;
			}
			if (selectCentralDefender && sortedWeaponList[i].partID == User.Me.TempDefensiveWeaponID)
			{
				continue;
			}
			if (selectAttacker && (sortedWeaponList[i].partID == User.Me.TempDefensiveWeaponID || (GuildWarManager.Instance.IsMyPlayerInCentralBuilding() && sortedWeaponList[i].partID == User.Me.TempCentralDefensiveWeaponID)))
			{
				continue;
			}
			availableWeapons.Add(sortedWeaponList[i]);
		}
		// Owned weapons come before unowned ones; within each group the order is ascending by
		// GetSortValue.
		availableWeapons.Sort(delegate(WeaponDatas i, WeaponDatas j)
		{
			bool hasI = User.Me.Inventory.HasWeapon(i.partID);
			bool hasJ = User.Me.Inventory.HasWeapon(j.partID);
			if (hasI && hasJ)
			{
				return i.GetSortValue().CompareTo(j.GetSortValue());
			}
			if (hasI)
			{
				return -1;
			}
			if (hasJ)
			{
				return 1;
			}
			return i.GetSortValue().CompareTo(j.GetSortValue());
		});
		// Clears the static selection so nothing from an earlier list stays highlighted.
		SelectedWeapon = null;
		SelectedSlot = null;
		for (int k = 0; k < availableWeapons.Count; k++)
		{
			GUI_BattleCard_Weapon card = GUI_BattleCard_Weapon.Spawn(scrollList.container);
			card.Init(User.Me.Inventory.GetWeaponSaveData(availableWeapons[k].partID), gameMode, selectDefender, selectAttacker, selectCentralDefender, false);
			// Cards are laid out at x = 185 + 280k, so the third card (k = 2) sits at 745.
			card.transform.localPosition = new Vector3(185f + 280f * (float)k, 0f, 0.1f);
			slots.Add(card);
		}
		// Lowest scroll offset is 1000 + (1 − n) × 280 − 370, capped at 0. Five cards give −490;
		// two cards give 350, which is capped to 0, so short lists do not scroll left.
		scrollList.minContainerPos = Mathf.Min(1000f + (float)(1 - availableWeapons.Count) * 280f - 370f, 0f);
	}

	/// <summary>
	/// Hides every action group first, then shows the right ones for SelectedWeapon, so calling it
	/// more than once gives the same result.
	/// </summary>
	public void Refresh()
	{
		SelectedSlot = null;
		foreach (GUI_BattleCard_Weapon slot in slots)
		{
			slot.Refresh();
		}
		goBuyWeapon.gameObject.SetActive(false);
		goContinueBig.gameObject.SetActive(false);
		goContinueSmall.gameObject.SetActive(false);
		goUpgradeWeaponBig.gameObject.SetActive(false);
		goUpgradeWeaponSmall.gameObject.SetActive(false);
		goContinue = goContinueBig;
		RecomendedGradient.enabled = false;
		goStatAmmo.SetActive(false);
		// An owned weapon gets continue or upgrade buttons; an unowned one gets the buy button.
		if (SelectedWeapon != null)
		{
			bool hasWeapon = User.Me.Inventory.HasWeapon(SelectedWeapon.partID);
			if (hasWeapon)
			{
				ammoLogic.whichAmmoPatch = eItemID.none;
				goStatAmmo.SetActive(true);
				// A recommendation exists when the damage or reload upgrade properties report a
				// value above zero.
				bool noRecommendation = true;
				GUI_Upgrade_Component.UpgradeLogic damageLogic = GUI_Upgrade_Component.UpgradeLogic.Get(GUI_Upgrade_Component.eUpgradeType.weapon_damage);
				GUI_Upgrade_Component.UpgradeProperties damageProperties = damageLogic.GetProperties();
				if (damageProperties.recommendation_value > 0f)
				{
					noRecommendation = false;
					requirementValueDamage = (int)damageProperties.recommendation_value;
					requirementType = SelectedWeapon.collection;
				}
				GUI_Upgrade_Component.UpgradeLogic reloadLogic = GUI_Upgrade_Component.UpgradeLogic.Get(GUI_Upgrade_Component.eUpgradeType.weapon_reload);
				GUI_Upgrade_Component.UpgradeProperties reloadProperties = reloadLogic.GetProperties();
				if (reloadProperties.recommendation_value > 0f)
				{
					noRecommendation = false;
					requirementValueReload = (int)reloadProperties.recommendation_value;
					requirementType = SelectedWeapon.collection;
				}
				// Only in turret mode: the weapon can still improve if it has evolve levels left
				// or if damage or reload is not maxed.
				bool canUpgrade = false;
				if (gameMode.LevelMode == eLevelMode.turret)
				{
					DWeapon weaponSaveData = User.Me.Inventory.GetWeaponSaveData(SelectedWeapon.partID);
					int evolveLevels = SelectedWeapon.GetEvolveLevels();
					int evolveLevel = (weaponSaveData != null) ? weaponSaveData.evolveLevel : 0;
					canUpgrade = (evolveLevels > evolveLevel || ((damageProperties != null && !damageProperties.IsMaxed()) || (reloadProperties != null && !reloadProperties.IsMaxed())));
				}
				// With no recommendation, turret mode uses the small continue button beside a
				// small upgrade button, which is hidden while the turret tutorial is active. Other
				// cases use the big continue button.
				if (noRecommendation)
				{
					if (gameMode.LevelMode == eLevelMode.turret && canUpgrade)
					{
						goContinue = goContinueSmall;
						goContinue.gameObject.SetActive(true);
						goUpgradeWeaponSmall.gameObject.SetActive(User.Me.ActualTutorialId != MenuTutorial.eID.showGameModeTurret);
					}
					else
					{
						goContinue.gameObject.SetActive(true);
					}
				}
				else
				{
					// With a recommendation, GameDatas.USE_REQUIREMENT shows only the big upgrade
					// button; otherwise the small continue and upgrade buttons appear. Either way
					// the gradient is turned on.
					if (GameDatas.USE_REQUIREMENT)
					{
						goUpgradeWeaponBig.gameObject.SetActive(true);
					}
					else
					{
						goContinue = goContinueSmall;
						goContinue.gameObject.SetActive(true);
						goUpgradeWeaponSmall.gameObject.SetActive(true);
					}
					RecomendedGradient.enabled = true;
				}
			}
			else
			{
				goBuyWeapon.gameObject.SetActive(true);
				goBuyWeaponFX.SetActive(SelectedWeapon.partID == 2001);
			}
			// The ammo panel shows only in pvp and endurance modes. It shows the owned count, the
			// first buy-price item and an upgrade button while ammo upgrades are not maxed; other
			// modes hide it.
			if (gameMode.LevelMode == eLevelMode.pvp || gameMode.LevelMode == eLevelMode.endurance)
			{
				WeaponDatas weapon = SelectedWeapon;
				if (weapon != null)
				{
					goStatAmmo.SetActive(true);
					zzAmmoIcon.Set(weapon.AmmoData.AmmoIcon);
					lblAmmo.SetText("x" + User.Me.Inventory.GetAmmo(weapon.ammoID), eFont.Font1);
					lblAmmoPrice.SetText(Util.FormatCash(weapon.AmmoData.GetBuyPrice().GetFirstItem().Value, false), eFont.Font1);
					GUI_Upgrade_Component.UpgradeProperties ammoProperties = ammoLogic.GetProperties();
					if (ammoProperties != null && !ammoProperties.IsMaxed())
					{
						btnUpgradeAmmo.Refresh(string.Format("{0}", ammoProperties.upgradeValue), ammoProperties.upgradeRequirement, false);
						btnUpgradeAmmo.gameObject.SetActive(true);
					}
					else
					{
						btnUpgradeAmmo.gameObject.SetActive(false);
					}
				}
				else
				{
					goStatAmmo.SetActive(false);
				}
			}
			else
			{
				goStatAmmo.SetActive(false);
			}
		}
		lblRecommendationDamage.SetText("-", eFont.Font1);
		lblRecommendationReload.SetText("-", eFont.Font1);
		goRecommendation.SetActive(false);
		bool showReload = false;
		bool showDamage = false;
		List<MissionRequirement> reqs = gameMode.GetMissionRequirements();
		// Fallback used by later calls when nothing is selected.
		if (SelectedWeapon == null)
		{
			SelectedWeapon = WeaponDatas.GetDatas(2001);
		}
		// Only requirements with a positive parameter show their row.
		foreach (MissionRequirement item in reqs)
		{
			if (item.rType == RequirementType.damage && item.param > 0f)
			{
				lblRecommendationDamage.SetText(string.Empty + item.param, eFont.Font1);
				showDamage = true;
				Damage.gameObject.SetActive(showDamage);
				goRecommendation.SetActive(true);
			}
			if (item.rType == RequirementType.cooldown && item.param > 0f)
			{
				lblRecommendationReload.SetText(string.Empty + item.param, eFont.Font1);
				showReload = true;
				Reload.gameObject.SetActive(showReload);
				goRecommendation.SetActive(true);
			}
		}
		Reload.gameObject.SetActive(showReload);
		Damage.gameObject.SetActive(showDamage);
		// When damage is hidden, the reload row moves into the damage row's original place.
		Reload.localPosition = ((!showDamage) ? damageOriginalPos : reloadOriginalPos);
	}

	public IEnumerator OnClose()
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
		yield return GUI_2D.Instance.CloseIE(this);
		// After closing, the guild-war attack popup (if open) checks its attacker vehicle and
		// weapon again.
		if (selectAttacker && GUI_2D.Instance.Get<GUI_GuildWar_AttackPopup>() != null)
		{
			GUI_2D.Instance.Get<GUI_GuildWar_AttackPopup>().CheckAttackerVehicleAndWeapon();
		}
	}

	public IEnumerator OnContinue()
	{
		// Continue works only for an owned weapon. Clearing inputEnabled stops a second tap from
		// starting the game twice.
		if (SelectedWeapon == null || !User.Me.Inventory.HasWeapon(SelectedWeapon.partID))
		{
			yield break;
		}
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			switch (gameMode.LevelMode)
			{
			// In pvp the popup is not closed here; it only sends the play quest events and the
			// analytics event before the game starts.
			case eLevelMode.pvp:
				QuestSystem.OnEvent(Mission.eType.Play, 1f, true);
				QuestSystem.OnEvent(Mission.eType.PlayXPVP, 1f, true);
				PluginManager.analytics.TrackEvent(eEvent.PlayPVP, false);
				break;
			case eLevelMode.guild:
				yield return GUI_CrossFader.Show();
				yield return GUI_2D.Instance.CloseIE<GUI_WeaponSelect_Popup>();
				if (selectAttacker && GUI_2D.Instance.Get<GUI_GuildWar_AttackPopup>() != null)
				{
					GUI_2D.Instance.Get<GUI_GuildWar_AttackPopup>().CheckAttackerVehicleAndWeapon();
				}
				// Commits the defender only when the temporary vehicle or weapon differs from the
				// committed one and both are owned.
				if (selectDefender && (User.Me.TempDefensiveVehicleID != User.Me.DefensiveVehicleID || User.Me.TempDefensiveWeaponID != User.Me.DefensiveWeaponID) && User.Me.Inventory.HasVehicle(User.Me.TempDefensiveVehicleID) && User.Me.Inventory.HasWeapon(User.Me.TempDefensiveWeaponID))
				{
					GuildWarManager.Instance.GuildWar_SetPlayerDefenders(buildingID, User.Me.TempDefensiveVehicleID, User.Me.TempDefensiveWeaponID);
				}
				// The central defender is updated when the player already holds the central
				// building and something changed. Otherwise, when a war is active, the player
				// tries to conquer the building with these parts.
				if (selectCentralDefender && User.Me.Inventory.HasVehicle(User.Me.TempCentralDefensiveVehicleID) && User.Me.Inventory.HasWeapon(User.Me.TempCentralDefensiveWeaponID))
				{
					if (GuildWarManager.Instance.IsMyPlayerInCentralBuilding())
					{
						if (User.Me.TempCentralDefensiveVehicleID != User.Me.CentralDefensiveVehicleID || User.Me.TempCentralDefensiveWeaponID != User.Me.CentralDefensiveWeaponID)
						{
							GuildWarManager.Instance.GuildWar_SetPlayerDefenders(buildingID, User.Me.TempCentralDefensiveVehicleID, User.Me.TempCentralDefensiveWeaponID);
						}
					}
					else if (GuildWarManager.Instance.actualGuildWar_WarInfo != null)
					{
						GuildWarManager.Instance.GuildWar_AttemptConquerCentralBuilding(GuildWarManager.Instance.actualGuildWar_WarInfo.WarID, User.Me.TempCentralDefensiveVehicleID, User.Me.TempCentralDefensiveWeaponID);
					}
				}
				break;
			default:
				yield return GUI_CrossFader.Show();
				yield return GUI_2D.Instance.CloseIE<GUI_WeaponSelect_Popup>();
				break;
			}
			yield return GUI_2D.Instance.OnStartGame(gameMode);
		}
		else
		{
			yield break;
		}
	}

	/// <summary>
	/// Copies the active role's temporary weapon into User.Me.SelectedWeapon, so the screen that
	/// opens shows that weapon. An unowned IAP-only weapon leads to the store; anything else opens
	/// the weapons screen on its upgrade tab.
	/// </summary>
	public IEnumerator OnWeapons()
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
		if (selectAttacker && User.Me.SelectedWeapon != User.Me.TempAttackingWeaponID)
		{
			User.Me.SelectedWeapon = User.Me.TempAttackingWeaponID;
		}
		if (selectDefender && User.Me.SelectedWeapon != User.Me.TempDefensiveWeaponID)
		{
			User.Me.SelectedWeapon = User.Me.TempDefensiveWeaponID;
		}
		if (selectCentralDefender && User.Me.SelectedWeapon != User.Me.TempCentralDefensiveWeaponID)
		{
			User.Me.SelectedWeapon = User.Me.TempCentralDefensiveWeaponID;
		}
		WeaponDatas wd = WeaponDatas.GetDatas(User.Me.SelectedWeapon);
		if (!User.Me.Inventory.HasWeapon(User.Me.SelectedWeapon) && wd != null && wd.isOnlyIAP)
		{
			yield return GUI_2D.Instance.OnStoreCars();
		}
		else
		{
			GUI_Weapons.isFirstVisit = false;
			GUI_Weapons.selectedBottomMenuForGun = GUI_Weapons.eBottomMenu.upgrade;
			yield return GUI_2D.Instance.OnWeapons();
		}
	}

	/// <summary>
	/// Opens the get-more dialog for the ammo of the weapon the ammo logic reports, then refreshes
	/// once the dialog finishes.
	/// </summary>
	private IEnumerator OnUpgradeAmmo()
	{
		if (ammoLogic != null)
		{
			yield return GUI_2D.Instance.ShowGetMore(new DItem(ammoLogic.GetWeaponDatas().ammoID));
			RefreshAfterUpgrade();
		}
	}

	/// <summary>
	/// Besides the popup, refreshes the in-game vehicle when a GameLogic instance exists.
	/// </summary>
	public void RefreshAfterUpgrade()
	{
		Refresh();
		if (GameLogic.Instance != null)
		{
			GameLogic.Instance.RefreshVehicle();
		}
	}

	/// <summary>
	/// Tapping the card that is already selected does nothing. Any other card stops scrolling,
	/// becomes SelectedWeapon, and has its part ID stored for the active role (or as the general
	/// selection). Unused assets are released after the refresh.
	/// </summary>
	public IEnumerator OnSelect(GUI_BattleCard_Weapon slot)
	{
		if (SelectedWeapon != null && slot != null && slot.Weapon != null && slot.Weapon.Data == SelectedWeapon)
		{
			yield break;
		}
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
		scrollList.SetScrolling(false);
		SelectedWeapon = slot.Weapon.Data;
		if (selectDefender)
		{
			User.Me.TempDefensiveWeaponID = slot.Weapon.PartID;
		}
		else if (selectAttacker)
		{
			User.Me.TempAttackingWeaponID = slot.Weapon.PartID;
		}
		else if (selectCentralDefender)
		{
			User.Me.TempCentralDefensiveWeaponID = slot.Weapon.PartID;
		}
		else
		{
			User.Me.SelectedWeapon = slot.Weapon.PartID;
		}
		Refresh();
		Resources.UnloadUnusedAssets();
	}
}
