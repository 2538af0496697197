using UnityEngine;
using System.Collections;

/// <summary>
/// Popup shown after a challenge completes; the share button only closes it and restores the top
/// bar and backgrounds.
/// </summary>
public class GUI_ChallengeCompleted : GUI_Base
{
    public Transform btn_share;
    public TextMesh lbl_level;
    public GameObject go_hasmorelevel;
    public GameObject go_maxed;
    public Animation anim_show;
    GMChallenge _gmChallenge;
    #region Show and Close
    public override IEnumerator Show(params object[] values)
    {
        // Kept hidden while labels are set so the first visible frame already shows the reset
        // state.
        gameObject.SetActive(false);
        inputEnabled = false;
        OnCloseAction = OnContinue;
        // values[0] must be a GMChallenge; the cast throws if it is missing or of another type.
        _gmChallenge = (GMChallenge)values[0];

        var levelNames = new string[]
        {
            Localization.Localize("CHALLENGE_level_1"),
            Localization.Localize("CHALLENGE_level_2"),
            Localization.Localize("CHALLENGE_level_3")
        };

        // Always shows the first level name and the "more levels" state; the other two names are
        // built but not used here.
        lbl_level.SetText(levelNames[0]);
        go_hasmorelevel.SetActive(true);
        go_maxed.SetActive(false);
        yield return new WaitForEndOfFrame();

        gameObject.SetActive(true);

        anim_show.Play();
        yield return GUI_2D.Instance.StartCoroutine(base.Show());

        inputEnabled = true;

        // Holds the caller's coroutine until the popup is closed, so a caller that yields on Show
        // waits for the whole popup lifetime.
        while (isShown)
            yield return 0;
    }
    #endregion
    #region Update
    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_share)
            {
                GUI_2D.Instance.StartCoroutine(OnContinue());
            }
        }
    }
    #endregion
    #region Button Events
    IEnumerator OnContinue()
    {
        // Guards against a second tap starting a second close while the first is still running.
        if (inputEnabled)
        {
            inputEnabled = false;

            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_ChallengeCompleted>());
            yield return GUI_2D.Instance.StartCoroutine(OnContinue_());
        }
    }
    IEnumerator OnContinue_()
    {
        GUI_2D.Instance.ShowTopBar(null, false);
        GUI_2D.Instance.HideBackgrounds(false);
        yield return 0;
    }
    #endregion
}
