/*
 * Announces a new endurance league. It shows the level name, the league name and a localized
 * description, and plays an animation clip chosen by league. The particle effect starts once
 * base.Show has returned. Show then keeps yielding until isShown turns false, so a caller that
 * yields on Show waits until the panel closes.
 */
using System.Collections;
using UnityEngine;

public class GUI_Endurance_LevelUp : GUI_Base
{
    public GameObject go_anim;
    public Transform btn_ok;
    public TextMesh txt_name;
    public GameObject go_league;
    public TextMesh lbl_desc;
    public TextMesh lbl_leagueName;

    public ParticleSystem fx_selected;

    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        inputEnabled = false;
        // Both the close action and the OK button run OnOk, so either way out restores the top
        // bar.
        OnCloseAction = OnOk;

        int levelID = (int)values[0];
        eLeagueID newLeague = (eLeagueID)values[1];

        txt_name.SetText(MissionSystem.GetLevel(eTier.gm_endurance, levelID).Name, eFont.Font1);
        lbl_leagueName.SetText(EnduranceManager.GetLeagueName(newLeague), eFont.Font1);
        lbl_desc.SetText(Localization.Localize("ENDURANCELEVELUP_desc"), eFont.Font1);

        // The clip suffix is the league value minus one. For example, a league value of 3 plays
        // "GUI_Endurance_LevelUp_02".
        GetComponent<Animation>().Play("GUI_Endurance_LevelUp_0" + ((int)newLeague - 1));
        yield return base.Show();

        // Starts only after base.Show returns; Play(true) also plays any child particle systems.
        fx_selected.Play(true);

        while (this.isShown) yield return 0;
    }

    protected override void Update()
    {
        base.Update();


        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_ok)
                GUI_2D.Instance.StartCoroutine(OnOk());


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

    private IEnumerator OnOk()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            yield return GUI_2D.Instance.CloseIE(this);
            // Runs after the close has completed, not alongside it.
            GUI_2D.Instance.ShowTopBar(null, false);
        }
    }
}
