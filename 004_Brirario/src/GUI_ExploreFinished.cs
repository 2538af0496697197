/*
 * Reports a successful exploration. It has the same location, time, chance and atlas-icon display
 * as the failure panel, plus a crate reward. Show instantiates a crate reward under go_anim, waits
 * for the show animation, then waits for the reward reveal to finish, and then yields until the
 * panel is hidden. OK runs OnCloseAction, which is OnClose.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class GUI_ExploreFinished : GUI_Base
{
    public GameObject go_anim;
    public Transform btn_ok;
    public TextMesh lbl_location;
    public TextMesh lbl_time;
    public TextMesh lbl_chance;

    GMExplore gmExplore;

    public Transform cardParent;

    public MeshRenderer buildingIcon;

    [Header("Crate reward")]
    public GUI_Crate_Reward pCrateReward;
    GUI_Crate_Reward crateReward;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

        gameObject.SetActive(true);

        OnCloseAction = OnClose;

        gmExplore = (GMExplore)values[0];
        // Expected values: the GMExplore, the DReward to reveal, and the extra chance as an int.
        DReward reward = (DReward)values[1];
        int extraChance = (int)values[2];

        buildingIcon.material.mainTextureOffset = gmExplore.TextureOffset;
        // Selects one tile of a 4×3 atlas at gmExplore.TextureOffset.
        buildingIcon.material.mainTextureScale = new Vector2(1 / 4f, 0.333f);


        lbl_location.SetText(gmExplore.Name, eFont.Font1);
        lbl_time.SetText(Util.GetFormattedTime5(TimeSpan.FromSeconds(gmExplore.GetExploreTime())), eFont.Font1);
        lbl_chance.SetText(gmExplore.GetChance() + extraChance + "%", eFont.Font1);

        // A new crate instance is created on each Show and parented under go_anim, so it moves
        // with the show and hide animations.
        crateReward = Instantiate(pCrateReward, go_anim.transform);
        crateReward.transform.localPosition = V3.back;
        crateReward.Init(605, false);

        yield return base.Show();

        // The reveal begins only after the panel's show animation has finished. Show does not
        // continue past this line until the reveal completes.
        yield return crateReward.IE_ShowReward(reward);

        while (this.isShown) yield return 0;
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_ok)
                GUI_2D.Instance.StartCoroutine(OnCloseAction());
        }
    }


    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }
    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
    }
    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayHideAnim_TOP(go_anim);
    }

    private IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

            // The close sound plays before the hide, and a repeat tap is ignored because the flag
            // is already cleared.
            yield return GUI_2D.Instance.CloseIE(this);
        }
    }
}
