/*
 * Reports a failed exploration. It shows the location name, a building icon cut from a texture
 * atlas, the formatted explore time and the success chance including the extra chance. Show yields
 * until the panel is hidden. The OK button calls OnCloseAction, which Show points at OnClose.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUI_ExploreFailed : GUI_Base
{
    public GameObject go_anim;
    public Transform btn_ok;
    public TextMesh lbl_location;
    public TextMesh lbl_time;
    public TextMesh lbl_chance;


    GMExplore gmExplore;

    public MeshRenderer buildingIcon;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        gameObject.SetActive(true);

        OnCloseAction = OnClose;

        // Expected values: the GMExplore, then the extra chance as an int.
        gmExplore = (GMExplore)values[0];
        int extraChance = (int)values[1];

        buildingIcon.material.mainTextureOffset = gmExplore.TextureOffset;
        // Each tile is a quarter of the texture wide and about a third tall, a 4×3 grid.
        // TextureOffset picks the tile.
        buildingIcon.material.mainTextureScale = new Vector2(1 / 4f, 0.333f);

        lbl_location.SetText(gmExplore.Name, eFont.Font1);
        // The explore time in seconds is converted to a TimeSpan for formatting.
        lbl_time.SetText(Util.GetFormattedTime5(TimeSpan.FromSeconds(gmExplore.GetExploreTime())), eFont.Font1);
        // With a numeric chance, + evaluates left to right, so the numbers are added before "%" is
        // appended. For example, 40 and 10 give "50%".
        lbl_chance.SetText(gmExplore.GetChance() + extraChance + "%", eFont.Font1);

        inputEnabled = false;

        yield return base.Show();

        while (this.isShown) yield return 0;
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            // Goes through OnCloseAction, so changing that delegate changes what OK does.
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
            // Plays the close-button sound rather than the generic button sound.
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

            yield return GUI_2D.Instance.CloseIE(this);
        }
    }
}
