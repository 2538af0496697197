/*
 * Shows an upgrade-completed pop-up. Show takes an upgrade type and the new level, activates the
 * visuals for that type, fills the before and after level labels, then runs the base show and
 * waits until the window is hidden. Update watches for a tap on the continue button once input is
 * enabled, and OnContinue closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Upgrade_Completed : GUI_Base
{
    public Transform                btn_continue;

    public TextMesh                 lbl_level_start;
    public TextMesh                 lbl_level_end;

    /// <summary>
    /// All three arrays are indexed by the integer value of eUpgradeType and must be at least as
    /// long as typeObjects.
    /// </summary>
    public GameObject[]             typeObjects;
    public GameObject[]             typeObjects2;
    public GameObject[]             particleObjects;

    public Animation                animShow;

    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(false);
        OnCloseAction = OnContinue;

        GUI_Upgrade_Component.eUpgradeType  type    = (GUI_Upgrade_Component.eUpgradeType)values[0];
        int                                 level   = (int)values[1];

        for (int i = 0; i < typeObjects.Length; i++ )
        {
            // Only the entry whose index equals the type stays active. For example, type 2 enables
            // element 2 of each array and disables the rest.
            typeObjects[i].SetActive((int)type == i);
            typeObjects2[i].SetActive((int)type == i);
            particleObjects[i].SetActive((int)type == i);
        }

        inputEnabled = false;
        // Level 5 produces 4 on the start label and 5 on the end label, both through the same
        // localized format.
        lbl_level_start.SetText(String.Format(Localization.Localize("UPGRADE_completed_level"), (level - 1).ToString()));
        lbl_level_end.SetText(String.Format(Localization.Localize("UPGRADE_completed_level"), level.ToString()));

        yield return base.Show();

        inputEnabled = true;

        while (isShown)
            yield return 0;
    }
    public override IEnumerator PlayShowAnim()
    {
        // Starts the clip and yields for just one frame, not the clip's length.
        animShow.Play("GUI_Upgrade_Complete");
        yield return 0;
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null &&
            inputEnabled == true)
        {
            if (GUI_2D.Instance.tappedObject == btn_continue)
            {
                GUI_2D.Instance.StartCoroutine(OnContinue());
            }
        }
    }
    /// <summary>
    /// Clears inputEnabled before closing, so repeated taps start no second close.
    /// </summary>
    private IEnumerator OnContinue()
    {
        if (inputEnabled == true)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            yield return GUI_2D.Instance.CloseIE(this);
        }
    }
}
