/*
 * Credits screen with two panels that are animated by GUIAnimation's left and right routines. Show
 * sets the two titles and sends base close requests to OnBack before it yields to the base Show.
 * The show and hide animations start the left panel as its own coroutine on GUI_2D and wait only
 * on the right one, so both panels move together.
 */
using System.Collections;



using UnityEngine;



public class GUI_Credits : GUI_Base{
    //---------------------------------------------------------
    // Vars
    //---------------------------------------------------------
    public GameObject go_anim_left_comp;
    public GameObject go_anim_right_comp;
    public TextMesh lbl_gardemex_title;
    public TextMesh lbl_special_thanks_title;

    //---------------------------------------------------------
    // Lifecycle
    //---------------------------------------------------------
    public override IEnumerator Show(params object[] values) {
        gameObject.SetActive(true);
        OnCloseAction = OnBack;
        InitLabels();
        yield return base.Show();
    }

    //---------------------------------------------------------
    // Animation
    //---------------------------------------------------------
    public override void PrepareShowAnim() {
        GUIAnimation.PrepareAnimation(go_anim_left_comp);
        GUIAnimation.PrepareAnimation(go_anim_right_comp);
    }

    public override IEnumerator PlayShowAnim() {
        // The left animation is not awaited, so if it runs longer than the right one it is still
        // moving when this returns.
        GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayShowAnim_LEFT(go_anim_left_comp));
        yield return GUIAnimation.PlayShowAnim_RIGHT(go_anim_right_comp);
    }

    public override IEnumerator PlayHideAnim() {
        GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayHideAnim_LEFT(go_anim_left_comp));
        yield return GUIAnimation.PlayHideAnim_RIGHT(go_anim_right_comp);
    }

    //---------------------------------------------------------
    // Other
    //---------------------------------------------------------
    private void InitLabels() {
        lbl_gardemex_title.SetText("GARDEMEX GAMES", eFont.Font1, true, true);
        lbl_special_thanks_title.SetText("SPECIAL THANKS", eFont.Font1, true, true);
    }

    public IEnumerator OnBack() {
		// The inputEnabled check stops a second back request from starting another close while the
		// first is still running.
		if (inputEnabled) {
	        inputEnabled = false;
	        yield return GUI_2D.Instance.CloseIE(this);
		}
    }
} //End-of-class
