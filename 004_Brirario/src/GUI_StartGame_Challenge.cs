/*
 * Lets the player start a challenge level. Show takes a tier and a level id, looks up the
 * GMChallenge, and fills its name, background texture, difficulty, energy cost and reward rows. It
 * may then play a video interstitial and a tutorial before enabling input. Update sends taps to
 * OnStart or OnBack. OnStart checks the connection, vehicle and weapon, then either spends
 * challenge energy and starts the game or opens the out-of-energy popup. Refresh, which is also
 * reached on reactivation, reloads the garage when a level-up is pending and redraws the energy
 * and missions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine; 

/** Class to start a Challenge.
 * When new-Energy is available, we have to refresh, and show it.
 * */
public class GUI_StartGame_Challenge : GUI_TabPage
{
	[Header("Navigation")]
	public Transform btn_back;
	public TextMesh lblNavigation;
	
	public GameObject go_start;
	public Transform btn_start;
	public TextMesh lblEnergy;
	public GameObject goEnergyParticle;
    
    [Header("Challenges")]
    public TextMesh lblName;
    public MeshRenderer bgr_image;
    
    public MissionElementChallenge[] missions;
    
    [Header("Params")]
    public TextMesh lblDifficulty;
	
	private eTier _tier;
    private int _gmId;
    private GMChallenge _gm;

    private bool isStarted;
	
	/// <summary> Liefert akutell ausgewählten Gamemode. </summary>
	public GMChallenge GetGameMode()
	{
		return _gm;
	}
	
	public override IEnumerator Show(params object[] values)
	{
        gameObject.SetActive(true);
        inputEnabled = false;

        OnCloseAction = new dOnIEnumerator(OnBack);

        // Callers must pass values[0] as an eTier and values[1] as an int; other types fail the
        // casts.
        _tier = (eTier)values[0];
        _gmId = (int)values[1];
        _gm = (GMChallenge)MissionSystem.GetLevel(_tier, _gmId);
		
		// The energy particle stays hidden until OnStart spends energy.
		this.goEnergyParticle.SetActive(false);
		
		// zu verwendende Daten setzen.
        lblNavigation.SetText(RC4.Localize("LBL_challenge") + " / " + _gm.Name, eFont.Font1, true, true);
		lblName.SetText("" + _gm.Name, eFont.Font1, true, true);
		bgr_image.material.mainTexture = Resources.Load<Texture2D>(_gm.GetTexturePath());
		
        // set difficulty
		lblDifficulty.SetText( GMChallenge.levelNames[_gm.difficulty], eFont.Font1, true, true);
		lblDifficulty.color = CGame.Instance.storage.challengeDifficultyTextColors[_gm.difficulty];
		
		// we have to refresh energy values
		RefreshEnergy();

		// update
		RefreshMissions();

        yield return base.Show();

        // Input stays off through the interstitial and the tutorial, and is only enabled at the
        // end of Show.
        inputEnabled = false;

		// Werbung anzeigen?
		if (PluginManager.ads.NeedToShowVideoInterstitial())
		{
			PluginManager.ads.ShowVideoInterstitial();
		}
		
		MenuTutorial.Show(MenuTutorial.eID.showGameModeChallenge, 3, false);

        this.inputEnabled = true;
	}
	
	public override void OnReactivate()
	{
		base.OnReactivate();
		
		if (this._gm != null)
		{
			GUI_2D.Instance.StartCoroutine(User.Me.CheckVehicle(_gm));
		}
		User.Me.CheckWeapon();
		
		RefreshAfterUpgrade();
	}
	
	public override void Refresh()
	{
		base.Refresh();
		
		// With a level-up pending, the events screen is closed, game logic is destroyed and the
		// garage level is loaded behind a loading screen. Energy and missions are still redrawn
		// afterwards.
		if (MissionSystem.needToHandleLevelUp)
		{
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Events>());
			CGame.Instance.DestroyGamelogic();
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Loading>());
    		CGame.SetLevel(eLevel.Garage);
		}
		
		RefreshEnergy();
		RefreshMissions();
	}
	
	public void RefreshEnergy()
	{
        if (_gm != null )
		{
			lblEnergy.SetText(EnergySystem.Colorize("x" + Util.FormatCash(_gm.Energy), _gm.tier), eFont.Font1, true, true);
		}
	}
	
	public void RefreshAfterUpgrade()
	{
		Refresh();
		
		if (GameLogic.Instance != null)
		{
			GameLogic.Instance.RefreshVehicle();
		}
	}

	public void RefreshMissions()
	{
        if (_gm != null )
		{
			// Rewards are taken from index 1 upward, so row i shows reward i+1. Every row is
			// hidden when the level has no task.
			for (int i = 0; i < missions.Length; i++)
			{
				if (_gm.task != null)
				{
					missions[i].gameObject.SetActive(true);
					missions[i].Refresh(_gm.GetRewardAt(i+1));
				} else
				{
					missions[i].gameObject.SetActive(false);
				}
			}
		}
	}

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_start)
            {
                GUI_2D.Instance.StartCoroutine(OnStart());
            }
            else if (GUI_2D.Instance.tappedObject == btn_back)
            {
                GUI_2D.Instance.StartCoroutine(OnBack());
            }
        }
    }
	
	public IEnumerator OnStart()
	{
		// isStarted blocks a second start while one is running. It is reset only when energy runs
		// short, so after a start the button stays locked.
		if (inputEnabled && !this.isStarted)
		{
			isStarted = true;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_TimerTicket_Use_01);

			if (GUI_2D.Instance.NeedToCheckConnection())
			{
				yield return GUI_2D.Instance.CheckConnection();
			}
			
			if (this._gm != null)
			{
				yield return User.Me.CheckVehicle(_gm);
			}
			User.Me.CheckWeapon();

			// The energy check runs even for unlimited-energy owners, so they still need enough
			// energy to pass it.
			if (User.Energy_Challenge.GetEnergies() >= _gm.Energy)
			{
                inputEnabled = false;
				
                var data = new Dictionary<string, object>
                {
                    { "Vehicle",   User.Me.SelectedVehicle.ToString() },
                    { "Level",     _gm.levelID },
                    { "Tier",      ((int)User.LastSelectedTier).ToString() },
                    { "UserLevel", User.LastSelectedLevelId.ToString() }
                };
                PluginManager.analytics.TrackEvent(eEvent.PlayChallenge, data);
				
				AchievementSystem.IncreaseValue(eAchievement.Challenge_Level1, 1);
				AchievementSystem.IncreaseValue(eAchievement.Challenge_Level2, 1);
				AchievementSystem.IncreaseValue(eAchievement.Challenge_Level3, 1);
				
				// Owners of the unlimited challenge energy purchase skip both the deduction and
				// the consumption animation.
				if (!User.Me.HasIAP_UnlimitedChallengeEnergy)
				{
					goEnergyParticle.SetActive(true);
					User.Energy_Challenge.ConsumeEnergy(_gm.Energy);
					isStarted = true;
					if (GUI_2D.Instance.guiTopBar != null)
					{
						GUI_2D.Instance.guiTopBar.RefreshEnergy();
						yield return GUI_2D.Instance.guiTopBar.PlayEnergyConsuming(User.Energy_Challenge.Type);
					}
				}
			}
			else
			{
				yield return GUI_2D.Instance.ShowIE<GUI_OutOfEnergy_Popup>(_gm, User.Energy_Challenge);
				// After the popup the player may try again, so the start lock is released.
				isStarted = false;
				yield break;
			}

			MenuTutorial.Complete(MenuTutorial.eID.showGameModeChallenge, true);

			// The play event goes to MissionSystem while an event is running, and to QuestSystem
			// otherwise.
			if (MissionSystem.eventEnabled)
			{
				MissionSystem.OnEvent(Mission.eType.Play,1,true);
			} else
			{
				QuestSystem.OnEvent(Mission.eType.Play,1,true);
			}
			
			yield return GUI_2D.Instance.StartGame(_gm);
			
			isStarted = true;
		}

	}
	
	public IEnumerator OnBack()
	{
		if (inputEnabled)
		{
			inputEnabled = false;
		
			// play close sound
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			
			// Leaving cancels the pending match before the cross-fade.
			MissionSystem.OnMatchCanceled();
			
			yield return GUI_CrossFader.Show();
			
			if (GUI_2D.Instance.Get<GUI_Events>() != null)
			{
				GUI_2D.Instance.Get<GUI_Events>().OnChallengeBack();
			}
			
			// If closing left no GUI open, the events screen is shown again with 1. Input stays
			// disabled on this page after OnBack.
			if (GUI_2D.Instance.GetGUICount() == 0)
			{
				yield return GUI_2D.Instance.ShowIE<GUI_Events>(1);
			}
		}
	}
}
