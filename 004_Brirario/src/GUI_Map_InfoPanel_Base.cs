/*
 * Base for the map's level info panel, which shows a GameMode's rewards and slides in and out; it
 * also holds two serializable helpers for tier requirements and upgrade recommendations.
 * Refresh(GameMode) stores the mode and fills the reward slots, and the parameterless Refresh
 * repeats this with the stored mode. DisplayOn and DisplayOff are coroutines that move
 * goDisplayAnim between x = -250 and x = 400 and update isDisplayOn and isDisplaying, which map
 * buttons read through IsDisplayed and IsDisplaying. Subclasses hook per-frame work through
 * OnUpdate, and RefreshRanking, OnReactivate and SetStartGame are virtual extension points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Brirario.Game.VehicleManaging;
using Brirario.Game.WeaponManaging;

public class GUI_Map_InfoPanel_Base : MonoBehaviour {

	public GameObject goBgr;
	public Transform goDisplayAnim;
	public Transform btnStart;

	//________________________________________________________________________________
	[Header("Reward")] 
	public TextMesh[] lbl_rewards;

	/// <summary>
	/// Parallel to lbl_rewards. Refresh uses the same index into both, so this array must be at
	/// least as long as lbl_rewards.
	/// </summary>
	public GameObject[] go_rewards;

	public List<GUI_Button_Highlight> highlight_buttons;
	
	[System.Serializable]
	public class CompReward{
		public RewardType type;
		public int param;
		public GameObject go;
		public TextMesh lbl;
	}

	protected GameMode gm;
	public GameMode GameMode{
		get{ return gm;}
	}

	/// <summary>
	/// isDisplayOn turns true partway through DisplayOn and false partway through DisplayOff.
	/// isDisplaying is true only while either coroutine is still working.
	/// </summary>
	bool isDisplayOn;
	bool isDisplaying;

	public virtual void Refresh(GameMode _gm){
		gm = _gm;

		// All slots are hidden first, so slots beyond the number of rewards shown stay hidden.
		for (int i = 0; i<lbl_rewards.Length; i++){
			lbl_rewards[i].gameObject.SetActive(false);
			go_rewards[i].SetActive(false);
		}

		//Show rewards
		int index_lbl = 0;
		// index_lbl is both the number of rewards shown so far and the next free slot. It advances
		// only for rewards that pass the filters below.
		if (gm != null) {
			LevelUpReward reward = gm.GetReward ();

			if (reward != null) {
				foreach (var pair in reward) {

					// Rewards beyond the slot count are dropped; with three slots, a fourth
					// displayable reward is not shown.
					if (index_lbl >= lbl_rewards.Length){
						break;
					}

					// Game mode unlocks, tier, forge and none never take a reward slot.
					if (pair.Key == RewardType.none ||
						pair.Key == RewardType.gameMode_challenge ||
						pair.Key == RewardType.gameMode_endurance ||
						pair.Key == RewardType.gameMode_explore ||
						pair.Key == RewardType.tier || 
						pair.Key == RewardType.forge) {
						continue;
					}

					// Zero or negative values are skipped before the switch, which also skips a
					// vehicle or weapon whose id is 0.
					if(pair.Value <= 0){
						continue;
					}

					switch (pair.Key) {
						case RewardType.vehicle:
							// For vehicle and weapon rewards the value holds the vehicle or weapon
							// id rather than an amount.
							GameObject goVehicle = go_rewards[index_lbl];
							ZZSprite zzs = go_rewards[index_lbl].GetComponent<ZZSprite>();
							if(zzs == null ){
								zzs= go_rewards[index_lbl].AddComponent<ZZSprite>();
							}
							

							// Called before the texture setup, clearing the ZZSprite state this
							// slot may hold from an earlier icon reward.
							zzs.DestroyAndResetMesh();
							
							go_rewards[index_lbl].SetActive(true);
							
							// An offset of 0 and a scale of 1 make the material show the whole
							// loaded texture.
							go_rewards[index_lbl].GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.0f,0.0f);
							go_rewards[index_lbl].GetComponent<Renderer>().material.mainTextureScale = new Vector2(1f,1f);
							// The picture is rendered by the loader and set when it arrives.
							GUI_2D.Instance.StartCoroutine(VehicleImageLoader.Load(pair.Value, new List<DPart>(), 256, VehicleImageLoader.eVehicleSource.Opponent, sp => goVehicle.GetComponent<Renderer>().material.mainTexture = sp.GetTexture(), VehicleImageLoader.eCacheMode.None));

							// Vehicle and weapon images use a wide 80 by 40 slot, while icon
							// rewards use a square 64 by 64 one. No amount label is shown for
							// them.
							go_rewards[index_lbl].transform.localScale = new Vector3 (80,40,1);
							
							break;
						case RewardType.weapon:
							GameObject goWeapon = go_rewards[index_lbl];
							ZZSprite zzs1 = go_rewards[index_lbl].GetComponent<ZZSprite>();
							
							if(zzs1 == null ){
								zzs1= go_rewards[index_lbl].AddComponent<ZZSprite>();
							}
							
							zzs1.DestroyAndResetMesh();
							
							go_rewards[index_lbl].SetActive(true);
							
							go_rewards[index_lbl].GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.0f,0.0f);
							go_rewards[index_lbl].GetComponent<Renderer>().material.mainTextureScale = new Vector2(1f,1f);
							// Same flow as the vehicle case, with the weapon id in pair.Value
							// passed to WeaponImageLoader.
							GUI_2D.Instance.StartCoroutine(WeaponImageLoader.LoadImage(pair.Value, sp => goWeapon.GetComponent<Renderer>().material.mainTexture = sp.GetTexture()));

							go_rewards[index_lbl].transform.localScale = new Vector3 (80,40,1);
							
							
							break;
						default:
							
							go_rewards[index_lbl].SetActive(true);
							
							go_rewards[index_lbl].transform.localScale = new Vector3(64,64,1);
							
							ZZSprite zzs2 = go_rewards[index_lbl].GetComponent<ZZSprite>();
							if(zzs2 == null ){
								zzs2 = go_rewards[index_lbl].AddComponent<ZZSprite>();
							}
							// Other rewards draw their icon from sprite data and show the amount,
							// formatted by Util.FormatCash, in the matching label.
							zzs2.bUseSpriteData = true;
							zzs2.Set (CGame.Instance.storage.GetRewardIcon(pair.Key, true));
							lbl_rewards[index_lbl].gameObject.SetActive(true);
							lbl_rewards[index_lbl].SetText(Util.FormatCash(pair.Value)); 
							
							break;
					}


					index_lbl ++;

				}
			}
		}
	}

	/// <summary>
	/// Reruns the reward layout with the mode from the last Refresh(GameMode), and does nothing
	/// before one has run.
	/// </summary>
	public virtual void Refresh(){
		if (gm != null) {
			Refresh (gm);
		}
	}

	public virtual void RefreshRanking(){

	}

	public virtual void OnReactivate(){
		
	}

	/// <summary>
	/// Parks the panel at x = 400, where DisplayOff also ends, so the first DisplayOn slides in
	/// from there.
	/// </summary>
	protected void Awake() {
		Vector3 vPos = goDisplayAnim.localPosition;
		vPos.x = 400;
		goDisplayAnim.localPosition = vPos;
	}
	
	/// <summary>
	/// The base only hides the background object.
	/// </summary>
	public virtual void SetStartGame(Transform parent = null){
		goBgr.SetActive (false);
	}


	//________________________________________________________________________________
	protected virtual void Update(){
		OnUpdate ();
	}

	protected virtual void OnUpdate(){
		
	}
	//________________________________________________________________________________



	public bool IsDisplayed() {
		return isDisplayOn;
	}

	public bool IsDisplaying() {
		return isDisplaying;
	}

	/// <summary>
	/// Activates the panel and, unless it is already shown, slides goDisplayAnim from its current x
	/// to -250 over 0.4 s (t grows by 2.5 per second). The curve uses Sqrt(t), so the move starts
	/// fast and eases into place. With immediate set, it skips the sound and the slide and jumps to
	/// the end position.
	/// </summary>
	public IEnumerator DisplayOn(bool immediate = false) {
		isDisplaying = true;
		gameObject.SetActive (true);
		// When the panel is already shown, isDisplaying is reset and the coroutine ends with no
		// sound or movement.
		if (isDisplayOn) {
			isDisplaying = false;
			yield break;
		}

		if (!immediate) {
			SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		}
		
		// Set before the animation, so IsDisplayed is already true while the panel is still
		// sliding in.
		isDisplayOn = true;

		Vector3 from = goDisplayAnim.localPosition;
		Vector3 to = goDisplayAnim.localPosition;
		to.x = -250;

		if (!immediate) {
			float t = 0;
			while (t<1.0f) {
				t += Time.deltaTime * 2.5f;

				t = Mathf.Clamp01 (t);
				// Hermite curve from the start point, with tangent Vector3.left * 100, to the
				// target with zero tangent. For example, at t = 0.25 the curve parameter is 0.5.
				goDisplayAnim.localPosition = Util.Hermite (from, Vector3.left * 100f, to, Vector3.zero, Mathf.Sqrt (t));

				yield return 0;
			}
		}

		// Snaps to the exact target; this is the only move when immediate is true.
		goDisplayAnim.localPosition = to;

		// Tutorials are checked only once the panel has arrived.
		MenuTutorial.CheckMapShowedTutorials ();
		isDisplaying = false;
	}
	
	/// <summary>
	/// Slides the panel back to x = 400 over 0.25 s (t grows by 4 per second) using t*t, so it
	/// starts slowly and speeds up, then deactivates it. If the panel is not shown, it is
	/// deactivated at once.
	/// </summary>
	public IEnumerator DisplayOff() {
		isDisplaying = true;
		if (!isDisplayOn) {
			isDisplaying = false;
			gameObject.SetActive (false);
			yield break;
		}

		SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

		// Cleared before the slide, so IsDisplayed is already false while the panel leaves.
		isDisplayOn = false;

		Vector3 from = goDisplayAnim.localPosition;
		Vector3 to = goDisplayAnim.localPosition;
		to.x = 400;

		float t=0;
		while (t<1.0f) {
			t += Time.deltaTime * 4;
			
			t = Mathf.Clamp01(t);
			goDisplayAnim.localPosition = Util.Hermite(from, Vector3.zero, to, Vector3.zero, t*t);
			yield return 0;
			
		}

		gameObject.SetActive (false);
		isDisplaying = false;
	}


	[System.Serializable]
	public class CompRequirements{
		public GameObject go;
		public TextMesh lbl;
		public TextMesh lbl_tier_title;
		public ZZSprite zzSprite;
		public MeshRenderer mshBgr;
		public Transform btn_showme;

		GameMode gameMode;

		public void Refresh(GameMode gm){

			if (gm == null) {
				return;
			}
			gameMode = gm;

			// Labels, sprite and background colour change only when tier data exists; otherwise
			// they keep their previous content.
			TierData tierData = CGame.Instance.storage.GetTierData (gm.tier);
			if (tierData != null) {
					lbl_tier_title.SetText(string.Format("{0} category", tierData.GetName()));
					lbl.SetText(string.Format(Localization.Localize("LEVELINFO_requirement_desc"),Util.Colorize(tierData.GetName(),2)));
					zzSprite.Set (tierData.spriteId);
					mshBgr.material.color = tierData.bgColor;
			}

		}

		public void OnUpdate(){

			if (GUI_2D.Instance.tappedObject == btn_showme && gameMode != null) {
				// The choice is saved to User before the garage opens, so the garage shows that
				// vehicle (SetSelectedVehicle also loads it into the garage when there is one).
				GUI_2D.Instance.StartCoroutine(User.Me.SetSelectedVehicle(User.Me.GetBestVehicleForTier(new List<eTier> { gameMode.tier }, null)));
                GUI_2D.Instance.StartCoroutine (GUI_TopBar.OnGarage ());
			}
		}

	}

	[System.Serializable]
	public class CompRecommendations{
		
		public GameObject go;
		public Transform[] recommendation_slots;
		public GameObject[] recommendation_empty;

		[System.Serializable]
		public class CompRecommendation{
			public RequirementType type;
			public GameObject go;
			public TextMesh lbl_need;
			public Transform btn;
			public GameObject[] special;

			public System.Action OnBtn;
		}
		public List<CompRecommendation> compRecommendations;


		public GameObject[] recommendationParents;
		
		public GUI_Recommendation_Component pRecommendationComponent;
		private GUI_Recommendation_Component vehicleRecommendationComponent;
		private GUI_Recommendation_Component weaponRecommendationComponent;
		
		private GUI_Upgrade_Component upgrFuel;
		private GUI_Upgrade_Component upgrArmor;
		private GUI_Upgrade_Component upgrReload;
		private GUI_Upgrade_Component upgrDamage;
		private GUI_Upgrade_Component upgrAmmo;
		
		/// <summary>
		/// Static, so every instance shares one list; Refresh clears it at the start.
		/// </summary>
		public static List<MissionRequirement> reqs = new List<MissionRequirement>();

		GameMode _gm;
		
		/// <summary>
		/// Each widget is created only while its field is null, so repeated calls reuse the same
		/// objects. They start hidden, and Refresh decides which ones to show.
		/// </summary>
		public void Init(){
			
			if (upgrFuel == null) {
				upgrFuel = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.car_fuel, go.transform);
				// Each upgrade widget rebuilds the whole recommendation row after an upgrade,
				// using the mode stored by Refresh.
				upgrFuel.OnUpgraded = () => RefreshAfterUpgrade();

				upgrFuel.gameObject.SetActive(false);
			}
			if (upgrArmor == null) {
				upgrArmor = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.car_armor, go.transform);
						upgrArmor.OnUpgraded = () => RefreshAfterUpgrade();
				upgrArmor.gameObject.SetActive(false);
			}
			
			if (upgrReload == null) {
				upgrReload = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.weapon_reload, go.transform);
						upgrReload.OnUpgraded = () => RefreshAfterUpgrade();
				upgrReload.gameObject.SetActive(false);
			}
			if (upgrDamage == null) {
				upgrDamage = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.weapon_damage, go.transform);
						upgrDamage.OnUpgraded = () => RefreshAfterUpgrade();
				upgrDamage.gameObject.SetActive(false);
			}
			if (upgrAmmo == null) {
				upgrAmmo = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.ammo, go.transform);
						upgrAmmo.OnUpgraded = () => RefreshAfterUpgrade();
				upgrAmmo.gameObject.SetActive(false);
			}
			
			if(vehicleRecommendationComponent == null){
				// Two copies of one prefab: one is used for a required vehicle and the other for a
				// required weapon.
				vehicleRecommendationComponent = GameObject.Instantiate(pRecommendationComponent) as GUI_Recommendation_Component;
				vehicleRecommendationComponent.transform.parent = go.transform;
				vehicleRecommendationComponent.gameObject.SetActive(false);
			}
			if(weaponRecommendationComponent == null){
				weaponRecommendationComponent = GameObject.Instantiate(pRecommendationComponent) as GUI_Recommendation_Component;
				weaponRecommendationComponent.transform.parent = go.transform;
				weaponRecommendationComponent.gameObject.SetActive(false);
			}
		}
		
		public void Refresh(GameMode gm){

			if (gm == null) {
				return;
			}

			_gm = gm;
			// Init runs on every Refresh so the widgets exist before they are used below; after
			// the first call it creates nothing.
			Init();
			
			reqs.Clear();


			if (GUI_2D.Instance.Get<GUI_StartGame> () != null) {
				GUI_2D.Instance.Get<GUI_StartGame> ().ResetHighlights ();
			}

			if(gm.requirements != null){
				foreach (MissionRequirement r in gm.requirements) {
					reqs.Add(r);	
				}
			

				// Walks back through previous game modes until one has a fuel requirement. It adds
				// that requirement only when it comes from an earlier mode, because the current
				// mode's own requirements are already in reqs. For example, if only the mode two
				// steps back has one, it is added once and the loop stops; if none has one, the
				// walk ends when GetPreviousGameMode returns null.
				GameMode gmRequirement = gm;
				MissionRequirement tmpFuelReq = null;
				do{
					if(gmRequirement.requirements != null){
						tmpFuelReq = gmRequirement.requirements.Find(r => r.rType == RequirementType.fuel);
						if(tmpFuelReq != null && gmRequirement != gm){
							reqs.Add(tmpFuelReq);	
						}
					}
					gmRequirement = MissionSystem.GetPreviousGameMode(gmRequirement);
				}while(tmpFuelReq == null && gmRequirement != null);

				// Same backward walk for the nearest armor requirement.
				gmRequirement = gm;
				MissionRequirement tmpArmorReq = null;
				do{
					if(gmRequirement.requirements != null){
						tmpArmorReq = gmRequirement.requirements.Find(r => r.rType == RequirementType.armor);
						if(tmpArmorReq != null && gmRequirement != gm){
							reqs.Add(tmpArmorReq);	
						}
					}
					gmRequirement = MissionSystem.GetPreviousGameMode(gmRequirement);
				}while(tmpArmorReq == null && gmRequirement != null);

				for(int i =0; i <recommendation_empty.Length; i++){
					recommendation_empty[i].SetActive(false);
				}
				
				// Each requirement is reset, then skipped if all its listed missions are finished
				// or the level is the last one; otherwise Set binds it to this mode. For example,
				// with missionIDs {3, 5} both finished, diffCount goes from 2 to 0 and Set is not
				// called. Negative ids never count as finished.
				foreach (MissionRequirement r in reqs) {
					r.Reset();

					if (r.missionIDs != null && r.missionIDs.Count > 0) {
						
						int diffCount = r.missionIDs.Count;
						foreach(int levelId in r.missionIDs){
							if(levelId >= 0 &&  gm.IsMissionFinished(levelId)){
								diffCount--;
							}
						}
						if (diffCount == 0) {
							continue;
						}
					}

					if (gm.IsLastLevel()){
						continue;
					}

					if (!r.Set(gm)) {
						continue;
					}

				}
			}
			
			// Each widget is refreshed before its HasRecommendation is read below.
			upgrFuel.Refresh();
			upgrArmor.Refresh();
			upgrDamage.Refresh();
			upgrReload.Refresh();
			upgrAmmo.Refresh();
			
			// Turret-mode and non-story levels show no widgets.
			if (gm.LevelMode == eGameModeType.story && !gm.IsTurretMode) {
				// iAdd is both the next free slot in recommendationParents and the number of
				// widgets shown; goLast is the last widget placed.
				int iAdd = 0;
				GameObject goLast = null;

				//Vehicle
				MissionRequirement vReq = reqs.Find(r => r.rType == RequirementType.vehicle);
				// A vehicle requirement is shown only when the user's selected vehicle differs
				// from param. When it gets a slot, it hides the fuel and armor upgrades.
				if (vReq != null && User.SelectedVehicle != (int)vReq.param) {
					if(iAdd < recommendationParents.Length){
						goLast = vehicleRecommendationComponent.gameObject;

						vehicleRecommendationComponent.Init (VehicleDatas.GetVehicleDatas ((int)vReq.param));
						vehicleRecommendationComponent.gameObject.SetActive (true);
						vehicleRecommendationComponent.transform.localPosition = recommendationParents [iAdd].transform.localPosition;
						
						upgrFuel.gameObject.SetActive (false);
						upgrArmor.gameObject.SetActive (false);
						iAdd ++;
					}
				} else {//Fuel
					vehicleRecommendationComponent.gameObject.SetActive (false);

					//Upgrades
					if (upgrFuel.HasRecommendation() && iAdd < recommendationParents.Length) {
						goLast = upgrFuel.gameObject;

						upgrFuel.gameObject.SetActive (true);
						upgrFuel.transform.localPosition = recommendationParents [iAdd].transform.localPosition;
						iAdd ++;
					} else {
						upgrFuel.gameObject.SetActive (false);
					}
					//Armor
					if (upgrArmor.HasRecommendation() && iAdd < recommendationParents.Length) {
						goLast = upgrArmor.gameObject;
								
						upgrArmor.gameObject.SetActive (true);
						upgrArmor.transform.localPosition = recommendationParents [iAdd].transform.localPosition;
						iAdd ++;
					} else {
						upgrArmor.gameObject.SetActive (false);
					}
				}
				
				//Weapon
				MissionRequirement wReq = reqs.Find(r => r.rType == RequirementType.weapon);
				// Mirrors the vehicle block: a required weapon that is not selected takes a slot
				// and hides the damage, reload and ammo upgrades.
				if (wReq != null && User.SelectedWeapon != (int)wReq.param) {
					if(iAdd < recommendationParents.Length){
						goLast = weaponRecommendationComponent.gameObject;

						weaponRecommendationComponent.Init (null, WeaponDatas.GetDatas((ePartType)wReq.param));
						weaponRecommendationComponent.gameObject.SetActive (true);
						weaponRecommendationComponent.transform.localPosition = recommendationParents [iAdd].transform.localPosition;
						
						upgrDamage.gameObject.SetActive (false);
						upgrReload.gameObject.SetActive (false);
						upgrAmmo.gameObject.SetActive (false);

						iAdd ++;
					}
				} else {

					weaponRecommendationComponent.gameObject.SetActive (false);
					//Upgrades
					//Damage
					if (upgrDamage.HasRecommendation() && iAdd < recommendationParents.Length) {
						goLast = upgrDamage.gameObject;

						upgrDamage.gameObject.SetActive (true);
						upgrDamage.transform.localPosition = recommendationParents [iAdd].transform.localPosition;
						iAdd ++;
					} else {
						upgrDamage.gameObject.SetActive (false);
					}
					//Reload
					if (upgrReload.HasRecommendation() && iAdd < recommendationParents.Length) {
						goLast = upgrReload.gameObject;

						upgrReload.gameObject.SetActive (true);
						upgrReload.transform.localPosition = recommendationParents [iAdd].transform.localPosition;
						iAdd ++;
					} else {
						upgrReload.gameObject.SetActive (false);
					}

					//Ammo
					if (upgrAmmo.HasRecommendation() && iAdd < recommendationParents.Length) {
						goLast = upgrAmmo.gameObject;
						
						upgrAmmo.gameObject.SetActive (true);
						upgrAmmo.transform.localPosition = recommendationParents [iAdd].transform.localPosition;
						iAdd ++;
					} else {
						upgrAmmo.gameObject.SetActive (false);
					}
				}



				// A single widget is centred by setting its x to 0; for example, one fuel upgrade
				// moves from its slot's x to the middle of the row.
				if (iAdd > 0) {
					go.SetActive (true);
					
					if (iAdd == 1 && goLast != null) {
						Vector3 v = goLast.transform.localPosition;
						v.x = 0;
						goLast.transform.localPosition = v;
					}
				}
				
			}

			else {
				vehicleRecommendationComponent.gameObject.SetActive (false);
				weaponRecommendationComponent.gameObject.SetActive (false);
				upgrFuel.gameObject.SetActive (false);
				upgrArmor.gameObject.SetActive (false);
				
				upgrDamage.gameObject.SetActive (false);
				upgrReload.gameObject.SetActive (false);
				upgrAmmo.gameObject.SetActive (false);
			}
		}
		
		/// <summary>
		/// Uses the mode stored by the last Refresh. Before any Refresh, _gm is null and Refresh
		/// returns at once.
		/// </summary>
		public void RefreshAfterUpgrade(){
			Refresh(_gm);
		}
	}
}
