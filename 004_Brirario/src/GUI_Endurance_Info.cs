/*
 * Shows the detail screen for the single endurance game mode passed as Show's first argument. It
 * displays that mode's card, description, ranking, league, per-league rewards and energy cost, and
 * launches a run. Show stores gameMode and calls Refresh, which draws the card and then fills the
 * ranking and the energy labels. Update sends taps to close, start, join-and-play or a ranking
 * slot's user info, and ticks the daily countdown. OnStart checks endurance energy, spends it
 * unless the player owns unlimited endurance energy, records the player's pre-match rank for the
 * results screen, and starts the game.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Endurance_Info : GUI_Base {
    public Transform btnClose;
    public TextMesh lblNavigationTitle;
    public GUI_Endurance_Panel endurancePanel;
	[Header("Endurance Info")]
	public TextMesh lbl_description;
	public TextMesh lbl_time;
	public TextMesh lbl_league_name;
	public ZZSprite zzLeagueIcon;
	[Header("Slots")]
	public List<RankingSlot> rankingSlots;
	[Header("JoinInfo")]
	public GameObject[] leagueIcons;
	public TextMesh[] leagueNames;
	public ZZSprite[] leagueRewardIcons;
	public TextMesh[] leagueRewardValues;
	public GameObject goSelection;
	[Header("Components")]
	public GameObject go_loading;
	public GameObject go_ranking;
	public GameObject go_join_info;
	public GameObject go_league;
	public GameObject goHasPlayed;
	public GameObject goNotPlayed;
	[Header("Start Panel")]
	public GameObject goStart;
	public Transform btnStart;
	public TextMesh lbl_energy_1;
	public GameObject goJoinAndPlay;
	public Transform btnJoinAndPlay;
	public TextMesh lbl_energy_2;
	public GameObject goEnergyParticleJoin;
	public GameObject goEnergyParticlePlayed;
	/// <summary>
	/// Null until Show runs; Refresh and OnStart dereference it, so Show must come first.
	/// </summary>
	GMEndurance gameMode=null;
	/// <summary>
	/// Set once energy is spent or the game launches, and nothing in this class clears it, so this
	/// instance starts at most one run.
	/// </summary>
	bool isStarted;
	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		OnCloseAction=OnClose;
		// values[0] must be a GMEndurance, or the cast throws.
		gameMode=(GMEndurance)values[0];
		// Both energy effects start hidden; OnStart switches on one of them.
		goEnergyParticleJoin.SetActive(false);
		goEnergyParticlePlayed.SetActive(false);
		Refresh();
		yield return base.Show(values);
		MenuTutorial.Show(MenuTutorial.eID.showGameModeEndurance,4,false);
	}
	protected override void Update()
	{
		base.Update();
		if(inputEnabled && GUI_2D.Instance.tappedObject!=null)
		{
			if(GUI_2D.Instance.tappedObject==btnClose)
			{
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
			else if(GUI_2D.Instance.tappedObject==btnStart)
			{
				// Start and join-and-play share OnStart; the flag only picks which energy effect
				// plays.
				GUI_2D.Instance.StartCoroutine(OnStart(false));
			}
			else if(GUI_2D.Instance.tappedObject==btnJoinAndPlay)
			{
				GUI_2D.Instance.StartCoroutine(OnStart(true));
			}
			else
			{
				foreach(RankingSlot a in rankingSlots){
					// Tapping a ranking row opens that player's user info.
					if(a!=null && a!=null && a.btnBgr!=null && a.btnBgr==GUI_2D.Instance.tappedObject){
						GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowUserInfo(a.GetRankData().userID, eUserInfoDepth.common));
					}
				}
			}
		}
		DateTime t=ServerCommunication.Instance.GetServerTime();
		if(t==DateTime.MinValue){
			lbl_time.SetText(string.Empty);
		}else{
			lbl_time.SetText( Util.GetFormattedTime5(TimeSpan.FromHours(24) - t.TimeOfDay ));
		}
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	public override void OnReactivate()
	{
		base.OnReactivate();
		// On returning to this screen, the vehicle check runs for this mode along with the weapon
		// check, and the live vehicle is refreshed if GameLogic exists.
		if(gameMode!=null){
			GUI_2D.Instance.StartCoroutine(User.Me.CheckVehicle(gameMode));
		}
		User.Me.CheckWeapon();
		if(GameLogic.Instance!=null){
			GameLogic.Instance.RefreshVehicle();
		}
	} 
	public void Refresh(){
		endurancePanel.Refresh(gameMode, false);
		lblNavigationTitle.SetText(RC4.Localize("LBL_endurance")+" / "+gameMode.Name);
		lbl_description.SetText(gameMode.Description);
		RefreshRanking();
		RefreshEnergy();
	}
	public void RefreshEnergy(){
		lbl_energy_1.SetText("x"+EnergySystem.Colorize(Util.FormatCash(gameMode.Energy, false),gameMode.tier));
		lbl_energy_2.SetText("x"+EnergySystem.Colorize(Util.FormatCash(gameMode.Energy, false),gameMode.tier));
	}
	public void RefreshRanking(){
		// Ranks fill the slots in order, and any slots beyond the list are cleared with Set(null,
		// 0).
		List<RankData> listRanking=EnduranceManager.Instance.GetRanks(gameMode.levelID);
		for(int i=0;i<rankingSlots.Count;i++){
			if(listRanking!=null && i<listRanking.Count)
			{
				rankingSlots[i].Set(listRanking[i],listRanking.Count);
			}else{
				rankingSlots[i].Set(null,0);
			}
		}
		eLeagueID leaID= EnduranceManager.Instance.GetLeagueID(gameMode.levelID);
		lbl_league_name.SetText(EnduranceManager.GetLeagueName(leaID));
		lbl_league_name.color=PvPManager.GetRankColor((int)leaID);
		zzLeagueIcon.Set(EnduranceManager.GetLeagueIcon(leaID));
		// Index i maps to reward key i + 1 and league ID i + 1, so slot 0 shows league 1. Only the
		// first DReward per key is used; if it has several items, each writes the same icon and
		// label, so the last one wins.
		for(int i=0; i<leagueRewardIcons.Length; i++)
		{
			if(gameMode.Rewards.ContainsKey(i+1)){
				DReward reward=gameMode.Rewards[i+1][0];
				foreach (KeyValuePair<DItem, int> kvp in reward.Items)
     			{
					GUI_2D.Instance.SetRewardGUI( kvp.Key, kvp.Value, leagueRewardIcons[i], leagueRewardValues[i]);
				}
			}
			// The selection marker moves horizontally onto the icon of the player's current
			// league.
			if((int)leaID==i+1){
				Vector3 newpos=goSelection.transform.position;
				newpos.x=leagueIcons[i].transform.position.x;
				goSelection.transform.position=newpos;
			}
		}
		
		// Join info appears only when the level has no ranking yet.
		bool hasRanking=listRanking!=null && listRanking.Count>0;
		if(!hasRanking){
			goHasPlayed.SetActive(false);
			goNotPlayed.SetActive(true);
			go_join_info.SetActive(true);
		}else{
			goHasPlayed.SetActive(true);
			goNotPlayed.SetActive(false);
			go_join_info.SetActive(false);
		}
		// Any of these conditions shows the loading indicator in place of the start buttons and
		// ranking, and also hides join info: no user ID, a server error, no internet, or a group
		// still loading.
		bool hasError=User.ID<=0 || ServerCommunication.Instance.ErrorCode!=DradeLix.Enums.eErrorCodes.None || !GUI_2D.Instance.IsInternetReachable() || EnduranceManager.Instance.IsGroupLoading;
        Debug.Log("hasError = "+hasError);
        go_loading.SetActive(hasError);
		goStart.gameObject.SetActive(!hasError);
		goJoinAndPlay.gameObject.SetActive(!hasError);
		go_ranking.SetActive(!hasError);
		if(hasError){
			go_join_info.SetActive(false);
		}
	}
	public IEnumerator OnClose()
	{
		if(inputEnabled){
			inputEnabled=false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_CrossFader.Show();
			yield return GUI_2D.Instance.CloseIE(this);
			// After closing, the endurance list is reopened if it is not already open.
			if(GUI_2D.Instance.Get<GUI_Endurance>()==null){
				GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Endurance>());
			}
		}
	}
	public IEnumerator OnStart(bool isJoin)
	{
		if(inputEnabled && !isStarted){
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_TimerTicket_Use_01);
			// Without enough endurance energy, the out-of-energy popup is shown and the run does
			// not start.
			if(User.Energy_Endurance.GetEnergies() >= gameMode.Energy){
				inputEnabled=false;
				Dictionary<string, object> eventData = new Dictionary<string, object>();
				eventData.Add("Vehicle", User.Me.SelectedVehicle.ToString());
				eventData.Add("Level", gameMode.levelID);
				eventData.Add("Tier", ((int)User.LastSelectedTier).ToString());
				eventData.Add("UserLevel", User.LastSelectedLevelId.ToString());
				PluginManager.analytics.TrackEvent(eEvent.PlayEndurance, eventData);
				AchievementSystem.IncreaseValue(eAchievement.Endurance_Level1, 1);
				AchievementSystem.IncreaseValue(eAchievement.Endurance_Level2, 1);
				AchievementSystem.IncreaseValue(eAchievement.Endurance_Level3, 1);
				MenuTutorial.Complete(MenuTutorial.eID.showGameModeEndurance);
				// Owners of unlimited endurance energy skip spending energy and the effects;
				// isStarted is still set after StartGame.
				if((User.Me as User).HasIAP_UnlimitedEnduranceEnergy==false){
					goEnergyParticleJoin.SetActive(isJoin);
					goEnergyParticlePlayed.SetActive(!isJoin);
					User.Energy_Endurance.ConsumeEnergy(gameMode.Energy);
					isStarted=true;
					if(GUI_2D.Instance.guiTopBar!=null){
						GUI_2D.Instance.guiTopBar.RefreshEnergy();
						yield return GUI_2D.Instance.guiTopBar.PlayEnergyConsuming(User.Energy_Endurance.Type);
					}
				}
				// -1 means not ranked. Ranks are 1-based, so rank 3 is stored as index 2.
				GUI_Results_Endurance.myRankIdxBeforeMatch=-1;
				List<RankData> listRank=EnduranceManager.Instance.GetRanks(gameMode.levelID);
				if(listRank!=null){
					for(int i=0;i<listRank.Count;i++){	
						if(listRank[i].isMe){
							GUI_Results_Endurance.myRankIdxBeforeMatch = listRank[i].rank-1;
							break;
						}
					}
				}
			}else{
				yield return GUI_2D.Instance.ShowIE<GUI_OutOfEnergy_Popup>(gameMode,User.Energy_Endurance);
				yield break;
			}
			// The Play event goes to MissionSystem while events are enabled, and otherwise to
			// QuestSystem.
			if(MissionSystem.eventEnabled) {
				MissionSystem.OnEvent(Mission.eType.Play, 1.0f, true, false);
			} else {
				QuestSystem.OnEvent(Mission.eType.Play, 1.0f, true);
			}
			yield return GUI_2D.Instance.StartGame(gameMode);
			isStarted=true;
		}
	}
}
