/*
 * Fills and runs a PvP loading screen that shows the local player and the selected opponent side
 * by side. Show reads the tournament from PvPManager.gameMode and fills in each player's name,
 * rank, sub-rank, rank colour and score. It then spawns an avatar and vehicle and weapon battle
 * cards for each player before running the base show. A boolean first argument tells the two calls
 * apart: the start call stores the time in a static field. The later call waits until three
 * seconds have passed since then, hides the cards and loading panel, and then starts the title
 * animation, arena sound, engine animations and VFX.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

//	Loading screen for new PvP modes

//================================================================================
//--------------------------------------------------------------------------------
public class GUI_Loading_PVP : GUI_Base
{
	//	---------------------------------------------------
	//	Public Variables
	//	---------------------------------------------------
	static float lastLoadingStart = 0;
	
	/// <summary>
	/// Switched on at the start of every Show and switched off only in the later call, before the
	/// title animation plays.
	/// </summary>
	public GameObject goLoading;

	//	---------------------------------------------------
	//	Header 1
	//	---------------------------------------------------
	[Header("Info")]
	public TextMesh lblPVPName;				//	Name of the PVP
	public TextMesh lblMission;				//	Mission
	

	//	---------------------------------------------------
	//	Header 2
	//	---------------------------------------------------
	[Header("Player1")]
	public TextMesh lblPlayerName1;			//	Player Name
	public TextMesh lblPlayerRank1;			//	Player Ranking
	public TextMesh lblPlayerScore1;		//	Player Score
	public ZZSprite zzPlayerRank1;
	public TextMesh lblPlayerSubRank1;
	public TextMesh lblPlayerVehicle1;		//	Player Vehicle
	public TextMesh lblPlayerWeapon1;		//	Player Weapon

	public GameObject goAvatarParentPlayer1;
	private GUI_Avatar avatarPlayer1;
	
	public GameObject goVehicleSlot1;
	public GameObject goWeaponSlot1;

	//	---------------------------------------------------
	//	Header 2
	//	---------------------------------------------------
	[Header("Player2")]
	public TextMesh lblPlayerName2;			//	Player Name
	public TextMesh lblPlayerRank2;			//	Player Ranking
	public TextMesh lblPlayerScore2;		//	Player Score
	public ZZSprite zzPlayerRank2;
	public TextMesh lblPlayerSubRank2;
	public TextMesh lblPlayerVehicle2;		//	Player Vehicle
	public TextMesh lblPlayerWeapon2;		//	Player Weapon

	public GameObject goAvatarParentPlayer2;
	private GUI_Avatar avatarPlayer2;
	
	public GameObject goVehicleSlot2;
	public GameObject goWeaponSlot2;


	//	---------------------------------------------------
	//	Header 3
	//	---------------------------------------------------
	[Header("Animations")]
	public Animation aniTitle;
	/// <summary>
	/// Played only on the later call when sound is enabled, five seconds after the engine
	/// animations start.
	/// </summary>
	public Animation animVFX;
	
	//	---------------------------------------------------
	//	Header 4
	//	---------------------------------------------------
	[Header("Prefabs")]
	public GUI_Avatar pAvatarPlayer;

	/// <summary>
	/// Spawned in every Show; the later call only hides them.
	/// </summary>
	GUI_BattleCard_Vehicle battleCardVehicle1;
	GUI_BattleCard_Weapon battleCardWeapon1;
	GUI_BattleCard_Vehicle battleCardVehicle2;
	GUI_BattleCard_Weapon battleCardWeapon2;

	//--------------------------------------------------------------------------------
	//--------------------------------------------------------------------------------
	public override IEnumerator Show(params object[] values)
	{
		GUI_2D.Instance.MoveTopBarToBack();

		PVPTournamentData _td = PvPManager.gameMode.tournamentData;
		
		// The cast needs a boolean first argument; true is the call that records the loading start
		// time.
		bool isStartGame = (bool)values[0];
		
		goLoading.SetActive(true);

		//we should wait the remaining time till aniTitle is played if battle end comes too soon. For this we need to start before ending
		float waitTime = 0.5f;
		// Example: the start call waits 0.5 s. A later call 1.2 s after the start waits 3.0 - 1.2
		// = 1.8 s, and one made 4 s after the start waits 0.
		if (isStartGame)
			lastLoadingStart = Time.time;
		else
		{
			waitTime = Time.time - lastLoadingStart;
			if (waitTime < 3.0f)
				waitTime = 3.0f - waitTime;
			else
				waitTime = 0.0f;
		}

		// ui mission name
		lblPVPName.SetText(_td.Name, eFont.Font1, true, true);
		lblMission.SetText(PvPManager.gameMode.mission.GetName(true), eFont.Font1, true, true);

		// The player's stored score for this tournament picks the rank range shown for player 1.
		PVPSaveData psd = User.Me.GetPVPSaveData(_td.ID);

		//-----------------------------------------------------------------
		lblPlayerName1.SetText(User.Me.GetFullName(), eFont.Font1, true, true);
		PVPTournamentRange tr = _td.GetTournamentRange(psd.Score);
		lblPlayerRank1.SetText(PvPManager.GetRankName(tr.Rank, tr.SubRank), eFont.Font1, true, true);
		zzPlayerRank1.Set(PvPManager.GetRankSprite(tr.Rank));
		lblPlayerSubRank1.SetText(PvPManager.GetSubRankName(tr.SubRank), eFont.Font1, true, true);
		lblPlayerSubRank1.color = PvPManager.GetRankColor(tr.Rank);
		// The score is cast to int before formatting.
		lblPlayerScore1.SetText(RC4.LocalizeFormatted("PVP_user_score", new object[] { Util.FormatCash((int)psd.Score, false) }), eFont.Font1, true, true);
		
		DVehicle dVehicle = User.Me.Vehicle;
		if ( dVehicle != null && dVehicle.Data != null)
		{
		}
		
		DWeapon dWeapon = User.Me.Weapon;
		if ( dWeapon != null && dWeapon.Data != null)
		{
		}
		
		avatarPlayer1 = Instantiate(pAvatarPlayer, goAvatarParentPlayer1.transform) as GUI_Avatar;
		avatarPlayer1.transform.localPosition = Vector3.zero;
		// Scaled up by 1.35 in x and y, with z left at 1.
		avatarPlayer1.transform.localScale = new Vector3(1.35f, 1.35f, 1.0f);
		
		//  set avatar
		avatarPlayer1.Init(User.Me.AvatarID);
		
		// battle cards
		battleCardVehicle1 = GUI_BattleCard_Vehicle.Spawn(goVehicleSlot1.transform);
		battleCardVehicle1.transform.localScale = Vector3.one;
		// The last flag is false for the local player and true for the opponent's cards.
		battleCardVehicle1.Init(dVehicle, User.Me.Parts, PvPManager.gameMode, false, false, false, false);
		
		battleCardWeapon1 = GUI_BattleCard_Weapon.Spawn(goWeaponSlot1.transform);
		battleCardWeapon1.transform.localScale = Vector3.one;
		battleCardWeapon1.Init(dWeapon, PvPManager.gameMode, false, false, false, false);

		
		//-----------------------------------------------------------------
		{
			PVPTournamentRange tr2 = _td.GetTournamentRange(PvPManager.selectedOpponent.Score);
			lblPlayerName2.SetText(PvPManager.selectedOpponent.GetFullName(), eFont.Font1, true, true);
			lblPlayerRank2.SetText(PvPManager.GetRankName(tr2.Rank, tr2.SubRank), eFont.Font1, true, true);
			zzPlayerRank2.Set(PvPManager.GetRankSprite(tr2.Rank));
			lblPlayerSubRank2.SetText(PvPManager.GetSubRankName(tr2.SubRank), eFont.Font1, true, true);
			lblPlayerSubRank2.color = PvPManager.GetRankColor(tr2.Rank);
			lblPlayerScore2.SetText(RC4.LocalizeFormatted("PVP_user_score", new object[] { Util.FormatCash((int)PvPManager.selectedOpponent.Score, false) }), eFont.Font1, true, true);
			
			//get evolve level of vehicle and weapon
			int vehicleEvolveLevel = 1;
			// The vehicle level is the highest vehicleLevelRequired among the opponent's parts,
			// starting at 1. For example, parts requiring 2 and 4 give 4.
			if (PvPManager.selectedOpponent.Parts != null)
			{
				foreach (DPart dPart in PvPManager.selectedOpponent.Parts)
				{
					if (dPart != null && dPart.PartData != null)
					{
						if ( dPart.PartData.vehicleLevelRequired > vehicleEvolveLevel)
						{
							vehicleEvolveLevel = dPart.PartData.vehicleLevelRequired;
						}
					}
				}
			}
			
			dVehicle = PvPManager.selectedOpponent.Vehicle;
			if (dVehicle != null && dVehicle.Data != null)
			{
				// Writes the level onto the opponent's vehicle object before its battle card is
				// built from it.
				dVehicle.evolveLevel = vehicleEvolveLevel;
			}
			
			dWeapon = PvPManager.selectedOpponent.Weapon;
			if (PvPManager.selectedOpponent.Weapon != null && PvPManager.selectedOpponent.Weapon.Data != null)
			{
				// The weapon gets one level below the vehicle, kept within 1 to 7. Example:
				// vehicle level 4 gives 3; vehicle level 1 gives 1.
				dWeapon.evolveLevel = Mathf.Clamp(vehicleEvolveLevel - 1, 1, 7);
			}
			
			avatarPlayer2 = Instantiate(pAvatarPlayer, goAvatarParentPlayer2.transform) as GUI_Avatar;
			avatarPlayer2.transform.localPosition = Vector3.zero;
			avatarPlayer2.transform.localScale = new Vector3(1.35f, 1.35f, 1.0f);
			
			// set avatar
			avatarPlayer2.Init(PvPManager.selectedOpponent.AvatarID);
			
			// battle cards
			battleCardVehicle2 = GUI_BattleCard_Vehicle.Spawn(goVehicleSlot2.transform);
			battleCardVehicle2.transform.localScale = Vector3.one;
			battleCardVehicle2.Init(dVehicle, PvPManager.selectedOpponent.Parts, PvPManager.gameMode, false, false, false, true);
			
			battleCardWeapon2 = GUI_BattleCard_Weapon.Spawn(goWeaponSlot2.transform);
			battleCardWeapon2.transform.localScale = Vector3.one;
			battleCardWeapon2.Init(dWeapon, PvPManager.gameMode, false, false, false, true);
		}

		yield return base.Show();

		// Runs after the base show has finished.
		GUI_2D.Instance.HideBackgrounds(true);

		yield return new WaitForSeconds(waitTime);
		
		// On the start call the coroutine ends here and the cards stay visible.
		if (!isStartGame)
		{
			battleCardVehicle1.gameObject.SetActive(false);
			battleCardVehicle2.gameObject.SetActive(false);
			battleCardWeapon1.gameObject.SetActive(false);
			battleCardWeapon2.gameObject.SetActive(false);

			goLoading.SetActive(false);
			if (aniTitle != null)
				aniTitle.Play();

			//enable involved start animations
			GameLogic.Instance.startPVPAnim = true;
			
			//battle sound (moved from GameManager.cs (enableSound))
			if (User.IsSoundEnabled == true)
			{
				// Found by object name; if it is absent, no ambient sound plays.
				GameObject go = GameObject.Find("AMB_Arena");
				if (go != null)
				{
					go.GetComponent<AudioSource>().volume = 1;
					go.GetComponent<AudioSource>().Play();
				}
				
				//start VEH animations
				VehicleAnimation[] v_anims = FindObjectsOfType<VehicleAnimation>();
				// Engines start only when exactly two VehicleAnimation objects exist. The first
				// one found gets the player-1 start and the second gets the other.
				if (v_anims != null && v_anims.Length == 2)
				{
					v_anims[0].StartPVPEngineP1();
					v_anims[1].StartPVPEngine2();
				}

				
				// When sound is disabled this wait, the VFX and the start sound are all skipped,
				// but startPVPAnim is still set.
				yield return new WaitForSeconds(5.0f);

				if (animVFX != null)
				{
					animVFX.Play();
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_PVP_Start_01);
				}
			}
		}
	}
}
