/*
 * Summary tab of the event results. Show fills the event header, the top three guild rows and the
 * player's own guild row from a leaderboard passed in values, then hides the reward popup before
 * the base Show. Update checks the tapped object each frame while input is enabled. It opens the
 * reward popup for tier 1, 2 or 3, or for the tier of the player's guild, or it closes the popup.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class GUI_GuildWarEventResults_SummaryPage : GUI_TabPage
{
    public GUI_GuildWarEventResults_Event goEvent;
    public GUI_GuildWarEvent_Ranking_RowItem goPlace1;
    public GUI_GuildWarEvent_Ranking_RowItem goPlace2;
    public GUI_GuildWarEvent_Ranking_RowItem goPlace3;
    public GUI_GuildWarEvent_Ranking_RowItem goMyPlace;
    public Transform btnRewards1;
    public Transform btnRewards2;
    public Transform btnRewards3;
    public Transform btnRewardsMy;

    [Header("Popup")]
    public GUI_GuildWarEvent_Ranking_Rewards popup_Reward;
    public GameObject goPopupRewardAnim;
    public GameObject goPopupRewardBG;
    public Transform btn_ClosePopup;

    private int eventID;
    private GuildWarEvent_EventInfo eventInfo;
    private GuildWarEvent_Leaderboard leaderboard;

    public override IEnumerator Show(params object[] values)
    {
        eventID = (int)values[0];
        leaderboard = (GuildWarEvent_Leaderboard)values[1];
        eventInfo = GuildWarEventManager.Instance.GetGuildWarEvent_EventInfo(eventID);
        goEvent.Init(eventInfo);

        if (leaderboard != null)
        {
            if (leaderboard.guildInfos != null)
            {
                // A place with no guild gets null, which the row shows as dashes; e.g. with two
                // guilds listed, the third-place row is dashed.
                goPlace1.Refresh(leaderboard.guildInfos.Count > 0 ? leaderboard.guildInfos[0] : null);
                goPlace2.Refresh(leaderboard.guildInfos.Count > 1 ? leaderboard.guildInfos[1] : null);
                goPlace3.Refresh(leaderboard.guildInfos.Count > 2 ? leaderboard.guildInfos[2] : null);
            }
            // The player's row is set from GetGuildRankInfo outside the guildInfos check; a null
            // return shows the row as dashes.
            goMyPlace.Refresh(leaderboard.GetGuildRankInfo(User.Me.GuildID));
        }

        // The popup starts hidden each time the tab is shown, so one left open earlier does not
        // come back.
        popup_Reward.gameObject.SetActive(false);

        yield return base.Show(values);
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_ClosePopup)
            {
                HidePopup();
            }
            else if (GUI_2D.Instance.tappedObject == btnRewards1)
            {
                ShowPopup(1);
            }
            else if (GUI_2D.Instance.tappedObject == btnRewards2)
            {
                ShowPopup(2);
            }
            else if (GUI_2D.Instance.tappedObject == btnRewards3)
            {
                ShowPopup(3);
            }
            else if (GUI_2D.Instance.tappedObject == btnRewardsMy)
            {
                // If there is no leaderboard, or the player's guild is not in it, tapping this
                // button does nothing.
                var guild = leaderboard != null ? leaderboard.GetGuildRankInfo(User.Me.GuildID) : null;
                if (guild != null)
                {
                    ShowPopup(guild.GetTier());
                }
            }
        }
    }

    private void ShowPopup(int tier)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        // Passing false hides the previous and next arrows, so the popup stays on the chosen tier.
        popup_Reward.Show(eventID, tier, false);
        // The animation coroutine runs on GUI_2D's instance, not on this page.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowPopupAnim(popup_Reward.gameObject, goPopupRewardAnim, goPopupRewardBG));
    }

    private void HidePopup()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.HidePopupAnim(popup_Reward.gameObject, goPopupRewardAnim, goPopupRewardBG));
    }
}
