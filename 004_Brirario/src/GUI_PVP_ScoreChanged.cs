/*
 * Shows how a player's PVP score changed after a match. Show reads the tournament's last score and
 * the saved current score, fills the previous, actual and next rank labels, and turns both scores
 * into 0..1 fractions of the span between the previous range's limit and the next range's limit.
 * After the base show animation it blocks input, waits half a second and runs ShowChangeIE, which
 * moves a bar and counts the score label from old to new over about 1.5 seconds while a sound
 * loops. Whether the fraction rose or fell picks the moving bar, the arrow, the particles and the
 * direction of the show and hide animations. When the count ends, input returns and a tap on the
 * background closes the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 
 
public class GUI_PVP_ScoreChanged : GUI_Base
{
	
	public GameObject goAnim; 
	public Transform btnBgr;

	public GameObject goArrowUp;
	public GameObject goArrowDown;
	public ParticleSystem psUpSparksAnim;
	public ParticleSystem psUpFlash;
	public TextMesh lblTapToContinue;
	
	[Header("Previous Rank")]
	public GameObject goPreviousRank;
	public TextMesh lbl_rankName;
	public ZZSprite zzs_rankIcon;
	public TextMesh lbl_subRank;
	public TextMesh lbl_rankLimit;
	
	[Header("Actual Rank")]
	public GameObject goActualRank;
	public TextMesh lbl_actual_rankName;
	public ZZSprite zzs_actual_rankIcon;
	public TextMesh lbl_actual_subRank;
	
	[Header("Next Rank")]
	public GameObject goNextRank;
	public TextMesh lbl_nextRankName;
	public ZZSprite zzs_nextRankIcon;
	public TextMesh lbl_nextSubRank;
	public TextMesh lbl_nextRankLimit;
	
	[Header("ProgressBars")]
	public Progressbar pb_base;
	public Progressbar pb_up;
	public Progressbar pb_down;
	public Progressbar pb_actual;
	
	public GameObject go_up_endpos;
	public GameObject go_base_endpos;
	
	[Space] 
	public TextMesh lbl_score;
	public TextMesh lbl_score_lost;
	public TextMesh lbl_score_gain;
	
	public GameObject goBgr;
	public GameObject goBgrFade; 
	
	private float progress_base;
	private float progress_new;
	private float progress_actual;
	
	private PVPTournamentData td;
	private PVPTournamentRange trPrevious;
	private PVPTournamentRange trActual;
	private PVPTournamentRange trNext;
	private PVPSaveData psd;

	private AudioSource _soundLoop;
	
	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);

    	OnCloseAction = new dOnIEnumerator(OnClose);
    	
    	td = PvPManager.gameMode.tournamentData;
		psd = User.Me.GetPVPSaveData(td.ID);
		
		trPrevious = td.GetPreviousTournamentRange(td.LastScore);
		trActual = td.GetTournamentRange(td.LastScore);
		trNext = td.GetNextTournamentRange(td.LastScore);
		
		// With no higher range the next-rank slot repeats the actual rank, and trMax becomes the
		// actual range's limit.
		if (trNext == null) { trNext = trActual; }
    	
    	if (trPrevious != null)
    	{
			zzs_rankIcon.Set(PvPManager.GetRankSprite(trPrevious.Rank));
    		lbl_subRank.SetText(PvPManager.GetSubRankName(trPrevious.SubRank), eFont.Font1, true, true);
			lbl_subRank.color = PvPManager.GetRankColor(trPrevious.Rank);
			
    		lbl_rankName.SetText(PvPManager.GetRankName(trPrevious.Rank, trPrevious.SubRank), eFont.Font1, true, true);
    		lbl_rankLimit.SetText(Util.FormatCash(trPrevious.ScoreLimit), eFont.Font1, true, true);
    	}
    	
    	// Actual
    	if (trActual != null)
    	{
			zzs_actual_rankIcon.Set(PvPManager.GetRankSprite(trActual.Rank));
    		lbl_actual_subRank.SetText(PvPManager.GetSubRankName(trActual.SubRank), eFont.Font1, true, true);
			lbl_actual_subRank.color = PvPManager.GetRankColor(trActual.Rank);
			
    		lbl_actual_rankName.SetText(PvPManager.GetRankName(trActual.Rank, trActual.SubRank), eFont.Font1, true, true);
    	}
    	
    	float trMax = trPrevious.ScoreLimit;;
    	
    	if (trNext != null)
    	{
			zzs_nextRankIcon.Set(PvPManager.GetRankSprite(trNext.Rank));
    		lbl_nextSubRank.SetText(PvPManager.GetSubRankName(trNext.SubRank), eFont.Font1, true, true);
    		lbl_nextSubRank.color = PvPManager.GetRankColor(trNext.Rank);
			
    		lbl_nextRankName.SetText(PvPManager.GetRankName(trNext.Rank, trNext.SubRank), eFont.Font1, true, true);
    		
			lbl_nextRankLimit.SetText(trNext.ScoreLimit.ToString(), eFont.Font1, true, true);
			lbl_nextRankLimit.SetText(Util.FormatCash(trNext.ScoreLimit), eFont.Font1, true, true);
			
			trMax = trNext.ScoreLimit;
    	} else
    	{
			lbl_nextRankLimit.SetText(trPrevious.ScoreLimit.ToString(), eFont.Font1, true, true);
    	}
		
		lbl_score.SetText(Util.FormatCash((int)psd.Score), eFont.Font1, true, true);
    	
    	// Example: previous limit 1000, next limit 2000, actual limit 1500, LastScore 1250, Score
    	// 1500 gives progress_actual 0.5, progress_base 0.25 and progress_new 0.5. Scores outside
    	// the span are clamped, so a score above the next limit shows a full bar.
    	if ((trMax - trPrevious.ScoreLimit) != 0)
    	{
    		// basierend auf dem rang.
			progress_actual = (float)(trActual.ScoreLimit - trPrevious.ScoreLimit) / (trMax - trPrevious.ScoreLimit);
    		progress_base = Mathf.Clamp01( (td.LastScore - trPrevious.ScoreLimit ) / (trMax - trPrevious.ScoreLimit));
			progress_new  = Mathf.Clamp01( (psd.Score    - trPrevious.ScoreLimit ) / (trMax - trPrevious.ScoreLimit));
    	} else
    	{
			// A zero-width span shows a full bar with the actual marker at the left end, and
			// because base equals new, no arrows, bars or change labels appear.
			progress_actual = 0;
			progress_base = 1;
			progress_new = 1;
    	}

		// Both labels get the signed difference, and only the one matching the direction is shown
		// below. They compare clamped fractions, so if both scores clamp to the same end, neither
		// label is visible.
		lbl_score_lost.SetText(RC4.LocalizeFormatted("PVP_points_lost", (int)(td.LastScore - psd.Score)), eFont.Font1, true, true);
		lbl_score_gain.SetText(RC4.LocalizeFormatted("PVP_points_gained", (int)(psd.Score - td.LastScore)), eFont.Font1, true, true);
		
		lbl_score_gain.gameObject.SetActive(progress_new > progress_base);
		lbl_score_lost.gameObject.SetActive(progress_new < progress_base);
		
		pb_base.SetProgress(this.progress_base);
		
		// The up and down overlay bars start at the old fraction. Only the one for the direction
		// is shown, so a drop leaves pb_down marking the lost part while pb_base shrinks.
		pb_up.SetProgress(this.progress_base);
		pb_down.SetProgress(this.progress_base);
		
		pb_up.gameObject.SetActive(progress_new > progress_base);
		pb_down.gameObject.SetActive(progress_new < progress_base);
			
		// Before the count the score label sits at the base bar's end marker and shows the old
		// score; ShowChangeIE later moves and updates it.
		var pos = lbl_score.transform.position;
		pos.x = go_base_endpos.transform.position.x;
		this.lbl_score.transform.position = pos;
		this.lbl_score.SetText(Util.FormatCash((int)td.LastScore), eFont.Font1, true, true);
		
		pos = goActualRank.transform.position;
		// Example: progress_actual 0.5 puts the actual-rank marker halfway between the previous
		// and next rank markers.
		pos.x = Mathf.Lerp(goPreviousRank.transform.position.x, goNextRank.transform.position.x, this.progress_actual);
		goActualRank.transform.position = pos;
		
		psUpFlash.gameObject.SetActive(false);
		psUpSparksAnim.gameObject.SetActive(progress_new > progress_base);
		
		goArrowUp.SetActive(progress_new > progress_base);
		goArrowDown.SetActive(progress_new < progress_base);
		
		// The tap hint stays hidden until the count finishes.
		lblTapToContinue.gameObject.SetActive(false);
		
		yield return base.Show(values);

		// disabling final WaitForButton
    	inputEnabled = false;
		// Anzeige der Änderungen
		yield return new WaitForSeconds(0.5f);
		
		// ShowChangeIE runs inside this coroutine, so the steps below wait until the count
		// animation and any rise pause are over.
		yield return this.ShowChangeIE();
		
		inputEnabled = true;
		
		// If the panel was deactivated during the count, it closes straight away and no hint is
		// shown.
		if (this.gameObject != null && this.gameObject.activeInHierarchy)
		{
			lblTapToContinue.gameObject.SetActive(true);
		} else
		{
			yield return OnClose();
			yield break;
		}
		
		// A pending level-up score closes the panel by itself without waiting for a tap.
		if (PvPManager.NeedToHandleLevelUpScore > 0)
		{
			yield return OnClose();
		}
	}
	
	protected override void Update()
	{
		base.Update();
		
		// The close coroutine runs on GUI_2D rather than on this panel, and OnClose clears
		// inputEnabled first, so repeated taps start only one close.
		if( GUI_2D.Instance.tappedObject != null && inputEnabled )
		{
			if( GUI_2D.Instance.tappedObject == btnBgr )
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

				GUI_2D.Instance.StartCoroutine(OnClose());
			}
		}
	}
	
	public override void PrepareShowAnim()
	{
		GUIAnimation.PrepareAnimation(goAnim);
	}
	
	public override IEnumerator PlayShowAnim()
	{
		// A rise slides the panel in from the bottom and out through the top; a drop or no change
		// does the reverse.
		if (this.progress_new > this.progress_base)
		{
			yield return GUIAnimation.PlayShowAnim_BOTTOM(goAnim);
		} else
		{
			yield return GUIAnimation.PlayShowAnim_TOP(goAnim);
		}
	}
	
	public override IEnumerator PlayHideAnim()
	{
		if (this.progress_new > this.progress_base)
		{
			yield return GUIAnimation.PlayHideAnim_TOP(goAnim);
		} else
		{
			yield return GUIAnimation.PlayHideAnim_BOTTOM(goAnim);
		}
	}
	
	public IEnumerator ShowChangeIE()
	{
		// Returns at once on an inactive panel, so no sound loop is started.
		if (this.gameObject == null || !this.gameObject.activeInHierarchy) { yield break; }
		
		_soundLoop = SoundManager.Instance.Play2DLoop(SoundManager.eSoundClip2D.GUI_ScoreCalc_01);
		
    	var t = 0f;
    	// At 0.6666667 per second, t goes from 0 to 1 in about 1.5 seconds.
    	var _speed = 0.6666667f;
		var pos = this.lbl_score.transform.position;
    	
		while (t < 1)
		{
			
			// Clamping makes the last pass use t = 1 exactly, so the bar and label finish on the
			// new values.
			t = Mathf.Clamp01(t + Time.deltaTime * _speed);
			
			if (this.progress_new > this.progress_base)
			{
				if (pb_up != null) { pb_up.SetProgress(Mathf.Lerp(this.progress_base,this.progress_new, t)); }
				// The end marker's x is read again each frame, so the label follows the marker of
				// the bar that is moving.
				if (go_up_endpos != null) pos.x = go_up_endpos.transform.position.x;
				if (lbl_score != null) this.lbl_score.transform.position = pos;
			}
			else
			{
				if (pb_base != null) { pb_base.SetProgress(Mathf.Lerp(this.progress_base,this.progress_new, t)); }
				if (go_base_endpos != null) pos.x = go_base_endpos.transform.position.x;
				if (lbl_score != null) this.lbl_score.transform.position = pos;
			}
			
			if (this.lbl_score != null && this.td != null && this.psd != null)
			this.lbl_score.SetText(Util.FormatCash((int)Mathf.Lerp(td.LastScore, psd.Score, t)), eFont.Font1, true, true);
			
			yield return 0;
			
		}
		
		// The loop sound is stopped by destroying its GameObject. OnDisable does the same if the
		// panel is disabled while the loop is still playing.
		if (_soundLoop != null)
		{
			GameObject.Destroy(_soundLoop.gameObject);
			_soundLoop = null;
		}
		
		
		
		// On a rise the base bar jumps to the new fraction, the sparks give way to a flash and a
		// hit sound, and the coroutine then pauses one second.
		if (this.progress_new > this.progress_base)
		{
			if (psUpSparksAnim != null) { psUpSparksAnim.gameObject.SetActive(false); }
			if (pb_base != null) pb_base.SetProgress(this.progress_new);
			if (psUpFlash != null) psUpFlash.gameObject.SetActive(true);
    		
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_PopUp_Hit_02);
    		
			yield return new WaitForSeconds(1.0f);
		}
		
		// Only pb_base stays visible after the count, already at the new fraction.
		if (pb_down != null) pb_down.gameObject.SetActive(false);
		if (pb_up != null) pb_up.gameObject.SetActive(false);
	}
	
	public IEnumerator OnClose()
	{
		// Only the first call while input is enabled closes the panel; later calls do nothing.
		if( inputEnabled )
		{
        	inputEnabled = false;
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
	
	
	public void OnDisable()
	{
		if (_soundLoop != null)
		{
			GameObject.Destroy(_soundLoop.gameObject);
			_soundLoop = null;
		}
	}
}
