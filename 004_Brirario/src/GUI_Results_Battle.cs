/*
 * Builds the guild battle results screen from a Result passed to Show. Show clears every label,
 * takes the GMGuild game mode and works out two win flags. It fills the stats through Refresh and,
 * for a live win, rolls a crate from the battle reward boxes and adds it to the inventory at once.
 * It then fades out vehicle and arena sound, runs the base Show and keeps input off until the
 * crate reveal or a fixed pause ends. Update hands a tap on btn_continue to OnContinue, which
 * closes the screen and opens either the guild war ended flow or the guild war map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Results_Battle : GUI_Base {
	#region SHOW ANIM
	/// <summary>
	/// Hidden by PrepareShowAnim and turned on by PlayShowAnim.
	/// </summary>
	public GameObject go_anim;
	#endregion

	[Header(("Navigation"))]
	public Transform btn_continue;

	[Header("Stats")]
	public GameObject go_warPoints;
    public GameObject go_buildingDamage;

    public TextMesh lbl_number_of_turns;
	public TextMesh lbl_number_of_turns_warpoints;

	public TextMesh lbl_remainingHP;
	public TextMesh lbl_remainingHP_warpoints;

	public TextMesh lbl_consecutive_wins;  
	public TextMesh lbl_consecutive_wins_warpoints;

	public TextMesh lbl_total_warpoints;

    // battle won labels
    public TextMesh lbl_building_damage;

    // battle lost labels
    public TextMesh lbl_remainingHP_;
    public TextMesh lbl_remainingHP_damage;
    public TextMesh lbl_battleWon_damage;

	[Header("Position")]
	public GameObject go_winner;
	public GameObject go_loser;

	[Header("Crate reward")]
	public GUI_Crate_Reward pCrateReward;
	/// <summary>
	/// A new instance of pCrateReward is created under this screen on every Show.
	/// </summary>
	private GUI_Crate_Reward crateReward;

	#region privates
	/// <summary>
	/// Stays null when the Result's GameMode is null; a game mode of another type makes the cast in
	/// Show throw.
	/// </summary>
	private GMGuild gm;
	private Result _results;

	/// <summary>
	/// Copy of IsAttackerWon(), or false when gm or BattleInfo is missing. It drives the building
	/// damage panel, the war points layout, the labels filled by Refresh and the crate reward.
	/// </summary>
	private bool attackerWon;
	/// <summary>
	/// Who won as seen from the local user's guild; it picks the winner or loser panel and the show
	/// animation clip.
	/// </summary>
	private bool usersGuildWon;
	#endregion

	public override IEnumerator Show(params object[] values) {
		OnCloseAction = OnContinue;

		// Because of this, a null Result or missing BattleInfo shows a blank screen rather than
		// the numbers from an earlier showing.
		Clear();

		// values[0] must be a Result or null; any other type makes the cast throw.
		_results = (Result)values[0];
		DReward rewards = null;

        crateReward = Instantiate(pCrateReward, this.transform);
        crateReward.transform.localPosition = V3.back;
        crateReward.Init(4000);

        if (_results != null) {
			gm = (GMGuild)_results.GameMode;

			usersGuildWon = attackerWon = gm != null && gm.BattleInfo != null && gm.BattleInfo.IsAttackerWon();

            // Outside replays usersGuildWon equals IsAttackerWon(). In a replay it is kept when
            // User.Me.GuildID matches AttackerPlayerInfo.GuildID and flipped otherwise, so
            // IsAttackerWon() true with the user in the other guild gives false.
            if (gm != null && gm.BattleInfo != null && gm.BattleInfo.isReplay) {

                if (gm.BattleInfo.AttackerPlayerInfo.GuildID == User.Me.GuildID) {
                    usersGuildWon = gm.BattleInfo.IsAttackerWon();
                }
                else {
                    usersGuildWon = !gm.BattleInfo.IsAttackerWon();
                }
            }
            Refresh();
			// Replays never grant a crate; a live battle grants one only when IsAttackerWon() is
			// true and a battle_reward_box entry returns a reward.
			if(attackerWon && gm != null && gm.BattleInfo != null && !gm.BattleInfo.isReplay) {
				DMysteryBox b = MysteryBoxDatas.GetRandomMysteryBoxData(new List<DMysteryBox.eType>{DMysteryBox.eType.battle_reward_box});
				if(b != null) {
					rewards = b.GetRandomReward();
					if(rewards != null) {
						// The reward reaches the inventory here, before the screen is shown; the
						// reveal after base Show only displays it.
						User.Me.Inventory.AddReward(rewards, 0, 0, User.Me.Inventory.OnAddRewardSuccess, User.Me.Inventory.OnAddRewardFailed, eRewardType.BattleCrate);
					}
				}
			}
		}

        MuteAllSounds();

        yield return StartCoroutine(base.Show(values));

        // With input off, Update and OnContinue ignore the continue button during the reveal.
        inputEnabled = false;
		if(rewards != null) {
			// With a crate the lock lasts 1.6 s, plus the reveal, plus 0.25 s; without one it
			// lasts 2 s.
			yield return new WaitForSeconds(1.6f);
			yield return crateReward.IE_ShowReward(rewards);
			yield return new WaitForSeconds(0.25f);
        }
        else {
			yield return new WaitForSeconds(2.0f);
		}
		inputEnabled = true;
	}

	protected override void Update() {
		base.Update();
		if(GUI_2D.Instance.tappedObject != null) {
			if(inputEnabled) {
				if(GUI_2D.Instance.tappedObject == btn_continue) {
					// Started on GUI_2D so the coroutine keeps running after OnContinue closes
					// this screen.
					GUI_2D.Instance.StartCoroutine(OnContinue());
				}
			}
		}
	}

	/// <summary>
	/// Refresh refills only some of these labels, so on a loss the HP, winning streak and damage
	/// labels stay blank.
	/// </summary>
	private void Clear() {
        go_buildingDamage.SetActive(false);

        go_winner.SetActive(false);
		go_loser.SetActive(false);

		lbl_number_of_turns.SetText(string.Empty);
		lbl_number_of_turns_warpoints.SetText(string.Empty);

		lbl_remainingHP.SetText(string.Empty);
		lbl_remainingHP_warpoints.SetText(string.Empty);

		lbl_consecutive_wins.SetText(string.Empty);
		lbl_consecutive_wins_warpoints.SetText(string.Empty);

        lbl_remainingHP_.SetText(string.Empty);
        lbl_remainingHP_damage.SetText(string.Empty);
        lbl_battleWon_damage.SetText(string.Empty);
        lbl_building_damage.SetText(string.Empty);

        lbl_total_warpoints.SetText(string.Empty);
	}

	private void Refresh() {
		// Without battle info the screen keeps the state left by Clear.
		if(gm == null || gm.BattleInfo == null)
			return;

		go_winner.SetActive(usersGuildWon);
		go_loser.SetActive(!usersGuildWon);
        go_buildingDamage.SetActive(attackerWon);
        go_warPoints.transform.localPosition = attackerWon ? V3.zero : new Vector3(215, -55, 0);

		lbl_total_warpoints.SetText(string.Format("{0}", Util.FormatCash(gm.BattleInfo.TotalWarPoints)));

		if(attackerWon) {
            lbl_remainingHP.SetText("Your remaining HP:");
            lbl_remainingHP_warpoints.SetText(string.Format("{0} WP", Util.FormatCash(gm.BattleInfo.TotalDamageWarPoints)));

            lbl_consecutive_wins.SetText(string.Format("{0}x winning streak:", Util.FormatCash(gm.BattleInfo.ConsecutiveWins)));
			lbl_consecutive_wins_warpoints.SetText(string.Format("{0} WP", Util.FormatCash(gm.BattleInfo.ConsecutiveWinsWarPoints)));

            // Writes the absolute value back into the shared BattleInfo, so a stored -1200 becomes
            // 1200 for every later reader.
            gm.BattleInfo.BuildingHitPoints = Mathf.Abs(gm.BattleInfo.BuildingHitPoints);
            lbl_building_damage.SetText(string.Format("{0}", Util.FormatCash(gm.BattleInfo.BuildingHitPoints)));
            lbl_battleWon_damage.SetText(string.Format("{0} HP", Util.FormatCash(Balance.Instance.GetGeneralData(188))));

            lbl_remainingHP_.SetText("Your remaining HP:");
            lbl_remainingHP_damage.SetText(string.Format("{0} HP", Util.FormatCash(gm.BattleInfo.TotalDamage)));
        }
    }

    /// <summary>
    /// Steps i from 0 to 20 and sets the volume to 1 - i/20 (1.0, 0.95, ... 0.0), waiting 0.15 s
    /// each time, about 3 s in all. The volume starts at 1 whatever it was before.
    /// </summary>
    private IEnumerator MArenaSoundDown(AudioSource arena) {
        for (int i = 0; i <= 20; i++) {
            if (arena != null) {
                arena.volume = Mathf.Lerp(1, 0, (float)i / 20);
                yield return Util.WaitForRealSeconds(0.15f);
            }
        }
    }

    /// <summary>
    /// Stops vehicle sound and music, fades the AudioSource on the "AMB_Arena" object, and stops
    /// all 3D sounds only when the game is no longer in progress and no 3D camera is needed.
    /// </summary>
    void MuteAllSounds() {
        if (GameLogic.Instance.vehicle != null && GameLogic.Instance.vehicle.vehicleSound != null) {
            GameLogic.Instance.vehicle.vehicleSound.Pause(true);
            GameLogic.Instance.vehicle.vehicleSound.StopMusic();
        }

        GameObject arena = GameObject.Find("AMB_Arena");
        if (arena != null) {
            StartCoroutine(MArenaSoundDown(arena.GetComponent<AudioSource>()));
        }

        if (GameLogic.Instance != null && GameLogic.Instance.State != GameLogic.eState.inprogress && !GUI_2D.Instance.Need3DCamera()) {

            SoundManager.Instance.StopAll3D();
        }
    }

    public override void PrepareShowAnim() {
		go_anim.SetActive(false);
	}

	public override IEnumerator PlayShowAnim() {
		go_anim.SetActive(true);

		Animation anim = GetComponent<Animation>();
		if(anim != null) {
			// Without an Animation component, the panel is shown with no clip.
			anim.Play(usersGuildWon ? "GUI_Battle_Results_Show_Victory" : "GUI_Battle_Results_Show_Lose");
		}

		yield return null;
	}

	public IEnumerator OnContinue() {
		// Does nothing while input is locked, so taps and the close action both wait until Show
		// has finished.
		if(inputEnabled) {
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			GUI_2D.Instance.guiNotification.CloseNotification();
			yield return GUI_CrossFader.Show();
			yield return GUI_2D.Instance.CloseIE(this); // close gui_results_battle
			// Set after this screen has closed and before either of the next screens is opened.
			CGame.needToLoadNewScreen = true;
            // A null actualGuildWar_WarInfo leads to the war ended screen and then to the results
            // message whose WarID matches _lastWarIDforResults; only the first match is opened.
            if (GuildWarManager.Instance.actualGuildWar_WarInfo == null) {
                // Showing ended guild war and starting the results popup afterwards
                yield return GUI_2D.Instance.ShowGuildWarEnded(true);

                List<ServerMessage_GuildWarEnded> messages = MessageSystem.Instance.GetMessages<ServerMessage_GuildWarEnded>();
                if (messages != null) {

                    foreach (ServerMessage_GuildWarEnded message_Found in messages) {
                        if (message_Found.WarID == GuildWarManager.Instance._lastWarIDforResults) {
                            GUI_2D.Instance.StartCoroutine(message_Found.OnReadButton());
                            break;
                        }
                    }
                }
                // Reset to -1 whether or not a message matched.
                GuildWarManager.Instance._lastWarIDforResults = -1;
            }
            else {
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnGuildWarMap()); 
            }
        }
	}

}
