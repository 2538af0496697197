/*
 * Draws one endurance card. Refresh(gm, isJustUnlocked) stores the mode and redraws the name, lock
 * state, live-ops duration, tier or car restriction, eligible car count, background, league icons
 * and the player's rank. Update keeps the duration label ticking. OnStart makes the mode the
 * actual endurance level and opens car selection, and does nothing while the mode is locked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Endurance_Panel : MonoBehaviour 
{	
	public Transform btnBgr;
	public TextMesh lblName;
	public TextMesh lblLockInfo;
	public TextMesh lbl_carcount;
	public MeshRenderer bgr_image;
	public GameObject goLocked;
	public GameObject goNotPlayed;
	public GameObject goHasPlayed;
	public ZZSprite zzLeagueIcon;
	public ZZSprite zzLeagueIcon2;
	public TextMesh lblMyRank;
	[Header("Duration")]
	public GameObject goDuration;
	public TextMesh lblDuration;
	[Header("Restriction")]
	public GameObject goRestrictionTier;
	public ZZSprite zz_cartier;
	public GameObject goRestrictionCar;
	public MeshRenderer msh_car;
	public Animation animUnlock;
	GMEndurance gameMode;
	LiveOpsDatas liveOpsData;
	bool isJustUnlocked;
	[System.NonSerialized]public bool IsActual;
	/// <summary>
	/// Returns -1 before the first Refresh, so an empty card matches no level lookup.
	/// </summary>
	public int LevelID { 
		get { return gameMode!=null ? gameMode.levelID : -1 ; }
	}

	public void Refresh(GMEndurance gm, bool isJustUnlocked)
	{
		gameMode = gm;
		this.isJustUnlocked=isJustUnlocked;
		Refresh();
	}
	public void Refresh()
	{
		if(gameMode==null){
			return;
		}
		lblName.SetText(string.Empty+ gameMode.Name);
		// A just-unlocked card is drawn as locked even when the mode is unlocked.
		bool isLocked=! gameMode.IsUnlocked() || isJustUnlocked;

		if(goLocked!=null){
			goLocked.SetActive(isLocked);
		}
		if(lblLockInfo!=null){
			lblLockInfo.SetText(RC4.LocalizeFormatted("LBL_chapter_stage",(int)gameMode.RequiredTier,gameMode.RequiredLevel));
		}
		// The live-ops entry is keyed by the level ID minus the game-mode offset.
		liveOpsData=LiveOpsDatas.Get(LiveOpsDatas.eType.daily_showdown, gameMode.levelID-gameMode.LEVELID_GAMEMODE_OFFSET);
		// The duration badge shows only on unlocked cards whose live-ops window is active at
		// server time.
		bool hasDuration=! isLocked && LiveOpsDatas.IsActiveNow(liveOpsData,ServerCommunication.Instance.GetServerTime());
		if(goDuration!=null){
			goDuration.SetActive(hasDuration);
		}
		if(lblDuration!=null){
			lblDuration.SetText(LiveOpsDatas.GetDuration(liveOpsData,ServerCommunication.Instance.GetServerTime()));
		}
		List<eTier> availableTiers=gameMode.GetAvailableTiers();
		List<int> availableCars=gameMode.GetAvailableCarIDs();
		// A non-empty car list shows the car restriction; otherwise the first available tier's
		// icon is shown, so availableTiers must then be non-empty.
		if(availableCars!=null && availableCars.Count>0){
			goRestrictionCar.SetActive(true);
			goRestrictionTier.SetActive(false);
		}else{
			goRestrictionCar.SetActive(false);
			goRestrictionTier.SetActive(true);
			TierData td= CGame.Instance.storage.GetTierData(availableTiers[0]);
			if(td!=null){
				zz_cartier.Set(td.spriteId);
			}
		}
		List<VehicleDatas> vehicles= User.Me.GetAvailableCarsForTier(availableTiers, true);
		lbl_carcount.SetText(string.Empty+ vehicles.Count);
		// The background texture is reloaded from Resources on every Refresh.
		bgr_image.material.mainTexture = Resources.Load<Texture2D>(gameMode.GetTexturePath());
        eLeagueID leaID = EnduranceManager.Instance.GetLeagueID(gameMode.levelID);
		zzLeagueIcon.Set(EnduranceManager.GetLeagueIcon(leaID));
		if(zzLeagueIcon2!=null){
            zzLeagueIcon2.Set(EnduranceManager.GetLeagueIcon(leaID));
        }
		RankData rd=EnduranceManager.Instance.GetMyRank(gameMode.levelID);
		// Exactly one of the two rank states is visible; the played state shows the rank as "#"
		// plus the number, for example "#4".
		goNotPlayed.SetActive(rd==null);
		goHasPlayed.SetActive(rd!=null);
		if(rd!=null){
			lblMyRank.SetText("#"+rd.rank);
		}
	}
	
	void Update()
	{
		if(liveOpsData!=null && lblDuration!=null){
			lblDuration.SetText(LiveOpsDatas.GetDuration(liveOpsData,ServerCommunication.Instance.GetServerTime()));
		}
	}
	public IEnumerator PlayUnlockAnim()
	{
		// Waits for the clip's length so the caller can resume after the unlock animation ends.
		if(animUnlock!=null){
			float len=animUnlock.GetClip("GUI_Endurance_Unlock_Card").length;
			animUnlock.Play("GUI_Endurance_Unlock_Card");
			yield return new WaitForSeconds(len);
		}
	}

	public IEnumerator OnStart()
	{
		// gameMode must already be set by Refresh; taps on locked modes do nothing.
		if(gameMode.IsUnlocked())
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			User.Me.SetActualMissionLevel(eTier.gm_endurance, gameMode.levelID, true);
			User.Me.AddTiersToBulk();
			yield return GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(gameMode);
		}
	}
}
