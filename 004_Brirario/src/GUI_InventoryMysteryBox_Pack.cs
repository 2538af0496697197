using UnityEngine;
using System.Collections;
using Brirario.Game;

/// <summary>
/// One mystery box card showing its name, icon and owned count, with an open button.
/// </summary>
public class GUI_InventoryMysteryBox_Pack : MonoBehaviour
{
    public ZZSprite zzIcon;
    public TextMesh lbl_title;
    public TextMesh lbl_count;
    public Transform btnOpen;

    DMysteryBox mysteryBox;

    #region Refresh
    public void Refresh(DMysteryBox mysteryBox)
    {
        this.mysteryBox = mysteryBox;
        
        if (mysteryBox != null)
        {
            lbl_title.SetText(mysteryBox.Name);
            lbl_count.SetText("" + User.GetMysteryBox(mysteryBox.SpecialID));
            zzIcon.Set(ItemDatasClient.GetSpriteData(mysteryBox, false));
        }
    }
    #endregion
    #region Update
    void Update()
    {
        // Reacts to the tap on every frame it is seen, with no input-enabled guard.
        if (GUI_2D.Instance.tappedObject == btnOpen)
        {
            GUI_2D.Instance.StartCoroutine(OnOpen());
        }
    }
    #endregion
    IEnumerator OnOpen()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        // The whole owned count is passed at once, so opening shows the reward for all boxes of
        // this kind.
        var count = User.GetMysteryBox(mysteryBox.SpecialID);
        User.AddMysteryBox(mysteryBox.SpecialID, count);

        yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowReward3D(mysteryBox, count, true));
    }
}
