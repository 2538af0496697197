/*
 * Shows the challenge results screen for the Result passed to Show. The star count equals the
 * Result's Armor only when IsJustCompleted is set, and is 0 otherwise. With any stars, Show builds
 * a reward from the GMChallenge, adds bounty skulls and prestige points, sends it to the inventory
 * and fires quest and analytics events before anything is animated. After the base Show, with
 * input locked, the completed or failed score panel flies into place, the mission rows animate in
 * one by one and the crate reward is revealed. The continue button restarts through OnRestart,
 * while the close action returns to the garage through OnBackToMenu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Results_Challenge : GUI_Base {
	private const string ANIM_COMPLETED = "GUI_Results_Challenge_Star_Complete";
	private const string ANIM_FAILED = "GUI_Results_Challenge_Star_Failed";

	/// <summary>
	/// Set in Show to goCompletedAnim or goFailedAnim.
	/// </summary>
	private GameObject go_score_anim;

	[Space(10)]
	public GameObject goFailed;
	public GameObject goFailedAnim;
	public Renderer avatar_failed;

	[Space(10)]
	public GameObject goCompleted;
	public GameObject goCompletedAnim;
	public Transform btn_continue;
	public Renderer avatar_completed;

	[Header("Rewards")]
	public MissionElementChallenge[] missions;

	[Header("Crate reward")]
	public GUI_Crate_Reward pCrateReward;
	private GUI_Crate_Reward crateReward;

	#region privates
	private GMChallenge gmChallenge;
	private Result _results;
	#endregion

	public override IEnumerator Show(params object[] values) {
		GameLogic.Instance.vehicle.vehicleSound.StopMusic();
		gameObject.SetActive(true);
		
		OnCloseAction = OnBackToMenu;
		_results = (Result)values[0];
		gmChallenge = (GMChallenge)_results.GameMode;

		GUI_2D.Instance.ShowTopBar(transform, false);

        crateReward = Instantiate(pCrateReward, this.transform);
        crateReward.transform.localPosition = new Vector3(0, 0, -1);
        crateReward.Init(4000);

        goFailed.SetActive(false);
		goCompleted.SetActive(false);

		Texture2D tex = Resources.Load<Texture2D>("avatar"+User.Me.AvatarID+"_basic");
		avatar_failed.material.mainTexture = avatar_completed.material.mainTexture = tex;

		// For example, Armor 3 with IsJustCompleted gives 3 stars; the same Armor without the flag
		// gives 0 and the failed panel.
		int stars = _results.IsJustCompleted ? _results.Armor : 0;
		DReward rewards = null;
		if(stars > 0) {
			go_score_anim = goCompletedAnim;
			goCompleted.SetActive(true);
			
			rewards = gmChallenge.GetReward(_results.Armor);

			// One bounty_skull_1 per star, so 2 stars add 2 skulls.
			rewards.AddItem(new DItem(eItemID.bounty_skull_1, 0), stars);
			rewards.AddItem(new DItem(eItemID.prestigePoint, 0), gmChallenge.GetPrestigePointReward(_results.Armor));

			User.Me.Inventory.AddReward(rewards, 0, 0, User.Me.Inventory.OnAddRewardSuccess, User.Me.Inventory.OnAddRewardFailed, eRewardType.Challenge);

			QuestSystem.OnEvent(Mission.eType.WinChallenge, 1, true);
			QuestSystem.OnEvent(Mission.eType.CompleteChallenge, 1, true);
			// The events stack: 3 stars fire WinChallenge, CompleteChallenge, WinChallenge2Stars
			// and WinChallenge3Stars.
			if(stars > 1) {
				QuestSystem.OnEvent(Mission.eType.WinChallenge2Stars, 1, true);
				if(stars > 2) {
					QuestSystem.OnEvent(Mission.eType.WinChallenge3Stars, 1, true);
				}
			}

			// send analytics event
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("Stars", stars.ToString());
			PluginManager.analytics.TrackEvent(eEvent.ChallengeComplete, dict);
		} else {
			go_score_anim = goFailedAnim;
			goFailed.SetActive(true);
		}

		RefreshMissions(stars);

		// Kept hidden through the base Show so it appears only when the fly-in starts.
		go_score_anim.SetActive(false);

		yield return StartCoroutine(base.Show(values));

		inputEnabled = false;

		go_score_anim.SetActive(true);
		
		Vector3 scorePos = go_score_anim.transform.position;
		// Zeroing x and y puts the panel at the world centre at its own depth; PlayAnim then moves
		// it to its parent's position.
		scorePos.x = scorePos.y = 0;
		go_score_anim.transform.position = scorePos;

		yield return new WaitForSeconds(0.15f);

		// Set back to 1 before the animated sequence, whose later waits use scaled time.
		Time.timeScale = 1;
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Element_02);
		yield return GUIAnimation.PlayAnim(go_score_anim, go_score_anim.transform.position, go_score_anim.transform.parent.position, 10);
		yield return GUIAnimation.PlayShake(go_score_anim, 5, 10);
		yield return AnimateMissions(stars);
		yield return crateReward.IE_ShowReward(rewards);
		if(GUI_2D.Instance.guiTopBar != null) {
			GUI_2D.Instance.guiTopBar.RefreshParams();
		}
		inputEnabled = true;

		GUI_2D.Instance.guiNotification.ShowNotifications();

		// 3D sounds stop only once the run is over and no 3D camera is needed.
		if(GameLogic.Instance != null && GameLogic.Instance.State != GameLogic.eState.inprogress && !GUI_2D.Instance.Need3DCamera()) {

			SoundManager.Instance.StopAll3D();
		}
	}

	protected override void Update() {
		base.Update();
		if(GUI_2D.Instance.tappedObject != null) {
			if(inputEnabled) {
				if(GUI_2D.Instance.tappedObject == btn_continue) {
					// The continue button restarts the challenge rather than returning to the
					// menu.
					GUI_2D.Instance.StartCoroutine(OnRestart());
				}
			}
		}
	}

	/// <summary>
	/// For example, 2 stars with 3 rows marks rows 0 and 1 completed and row 2 not. All rows are
	/// left hidden for AnimateMissions, and nothing happens when gmChallenge is null.
	/// </summary>
	public void RefreshMissions(int star) {
		if(gmChallenge != null) {
			for(int i=0; i<missions.Length; i++) {
				missions[i].Refresh(gmChallenge.GetRewardAt(i+1));
				if(star >= i+1) {
					missions[i].SetCompleted(true);
				} else {
					missions[i].SetCompleted(false);
				}
				missions[i].gameObject.SetActive(false);
			}
		}
	}

	public IEnumerator AnimateMissions(int star) {
		for(int i=0; i<missions.Length; i++) {
			// Each row appears 0.25 s after the previous one, with its clip chosen by the same
			// star rule as RefreshMissions.
			yield return new WaitForSeconds(0.25f);
			missions[i].gameObject.SetActive(true);
			missions[i].GetComponent<Animation>().Play(star >= i+1 ? ANIM_COMPLETED : ANIM_FAILED);
		}
	}

    public IEnumerator OnBackToMenu() {
        if (inputEnabled) {
            // Cleared first so further taps or close requests do nothing while leaving.
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            GUI_2D.Instance.guiNotification.CloseNotification();

            yield return GUI_2D.Instance.CloseIE<GUI_Results_Challenge>();

            // Game logic is destroyed only after this screen has closed, and before the loading
            // screen and the Garage level.
            CGame.Instance.DestroyGamelogic();
            yield return GUI_2D.Instance.ShowIE<GUI_Loading>();

            CGame.SetLevel(eLevel.Garage);
        }
    }

	public IEnumerator OnRestart() {
		if(inputEnabled) {
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			GUI_2D.Instance.guiNotification.CloseNotification();
			yield return GUI_CrossFader.Show();
			yield return GUI_2D.Instance.CloseIE<GUI_Results_Challenge>();
			// Started on CGame so the restart outlives this closed screen.
			CGame.Instance.StartCoroutine(CGame.Instance.RestartGame());
		}
	}
}
