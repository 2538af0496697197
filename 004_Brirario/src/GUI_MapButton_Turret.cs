/*
 * Map button for a turret-mode level that hands its display to one CompButton_Level. Init passes
 * the game mode to the base class and to the level component, refreshes, and resets the scale. The
 * Prepare and Play overrides forward completion and unlock animations to compLevel and run them as
 * coroutines on the GUI_2D instance. Tapping the button plays a sound and, for the current story
 * mission, asks the map to select it.
 */
using UnityEngine;
using System.Collections;

public class GUI_MapButton_Turret : GUI_MapButton {

	public CompButton_Level compLevel;

	private GameMode gameMode;

	public override void Init(GameMode gm){
		base.Init (gm);

		this.gameMode = gm;
		this.currentComp = compLevel;

		compLevel.Init (gm);

		Refresh ();

		// The scale is reset after Refresh, so the button ends at unit scale whatever scale it had
		// before.
		transform.localScale = Vector3.one;
	}

	void Update(){
		if (GUI_2D.Instance.tappedObject == transform) {
			OnBgr ();
		}

		if (compLevel != null) {
			compLevel.OnUpdate();
		}
	}

	public override void Refresh(){
		compLevel.Refresh ();
	}

	public override void PrepareForCompleted(){
		if (compLevel != null) {
			compLevel.PrepareForCompleted();
		}
	}

	public override void PrepareForJustUnlocked(){
		if (compLevel != null) {
			compLevel.PrepareForJustUnlocked();
		}
	}
	
	public override IEnumerator PlayCompleted(){
		if (compLevel != null) {
			// The animation runs on GUI_2D's MonoBehaviour rather than this one. Yielding the
			// returned Coroutine makes the caller wait until it finishes.
			yield return GUI_2D.Instance.StartCoroutine(compLevel.PlayCompleted());
		}
	}

	public override IEnumerator PlayJustUnlocked(){
		if (compLevel != null) {
			yield return GUI_2D.Instance.StartCoroutine(compLevel.PlayJustUnlocked());
		}
	}

	//INPUTS
	public void OnBgr(){
		
		SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_Close_01);
		
		// Only a story level matching the user's current mission level for its tier goes on to
		// selection; any other tap just plays the sound.
		if (gameMode != null && gameMode.LevelMode == eGameModeType.story && gameMode.levelID == User.ActualMissionLevel[gameMode.tier]) {
			
			if (GUI_2D.Instance.guiMap != null && !GUI_Map.isGMChangeInProgress) {
				// Skips reselecting when this level is already the last selected one and its info
				// panel is shown. It also does nothing while the panel is mid-animation
				// (IsDisplaying), so repeated taps do not restart the slide.
				if (! (User.LastSelectedLevelId == gameMode.levelID && GUI_2D.Instance.guiMap.currentInfoGUI.IsDisplayed())){
					if (!GUI_2D.Instance.guiMap.currentInfoGUI.IsDisplaying()){
						GUI_2D.Instance.guiMap.SetSelectedMission (gameMode.tier, gameMode.levelID);
					}
				}
			}
		}
	}
}
