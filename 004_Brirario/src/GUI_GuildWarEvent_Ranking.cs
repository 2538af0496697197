/*
 * Ranking tab of a guild war event. Show subscribes to the manager's leaderboard events and puts
 * the page in its loading state. It then either uses a leaderboard passed in values or asks the
 * manager to fetch one. OnLeaderboardArrived fills the fixed top rows, moves the tier marker to
 * the player's tier and rebuilds a cloned row for each guild from fourth place on. Update routes
 * taps to the popup close button, the tier buttons and every guild row, and OnDestroy removes both
 * handlers.
 */
using Brirario.Game.EventSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_GuildWarEvent_Ranking : GUI_TabPage
{
    public GUI_ScrollList_Simple scrollList;

    public GameObject go_Loading;
    public GameObject go_TierSelection;
    public TextMesh lbl_scoreType;

    public GUI_GuildWarEvent_Ranking_RowItem[] topGuilds;
    public GUI_GuildWarEvent_Ranking_RowItem p_GuildRowItem;
    public Transform[] btn_Tiers;

    public GUI_GuildWarEvent_Ranking_Rewards popup_Reward;
    public GameObject goPopupRewardAnim;
    public GameObject goPopupRewardBG;
    public Transform btn_ClosePopup;

    private List<GUI_GuildWarEvent_Ranking_RowItem> otherGuilds;
    private GuildWarEvent_Leaderboard leaderboard;
    private int eventID;

    public override IEnumerator Show(params object[] values)
    {
        eventID = (int)values[0];
        leaderboard = null;
        // The leaderboard argument is optional; when it is absent or null, the fetch below is
        // used.
        if (values.Length > 1)
        {
            leaderboard = (GuildWarEvent_Leaderboard)values[1];
        }

        // Removing the handler before adding it keeps a repeated Show from subscribing the same
        // handler twice.
        GuildWarEventManager.Instance.OnLeaderboardArrived -= OnLeaderboardArrived;
        GuildWarEventManager.Instance.OnLeaderboardArrived += OnLeaderboardArrived;
        GuildWarEventManager.Instance.OnLeaderboardFailed -= OnLeaderboardFailed;
        GuildWarEventManager.Instance.OnLeaderboardFailed += OnLeaderboardFailed;

        popup_Reward.gameObject.SetActive(false);
        // Shows the loading indicator and hides the list and tier marker until data arrives.
        Refresh();
        lbl_scoreType.SetText(GuildWarManager.Instance.GetLeaderboardType() == 2 ? "Wars Won" : "War Points Collected", eFont.Font1, true);
        yield return base.Show(values);

        // Runs after the base Show has finished. A supplied leaderboard is applied at once;
        // otherwise the request's result comes back through OnLeaderboardArrived or
        // OnLeaderboardFailed.
        if (leaderboard != null)
        {
            OnLeaderboardArrived(leaderboard);
        }
        else
        {
            GuildWarEventManager.Instance.GuildWarEvent_GetLeaderboard(eventID);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_ClosePopup)
            {
                HidePopup();
            }
            else
            {
                for (int i = 0; i < btn_Tiers.Length; i++)
                {
                    // Tier buttons are ignored while the popup is open. Button i opens tier i + 1,
                    // so btn_Tiers[0] is tier 1.
                    if (GUI_2D.Instance.tappedObject == btn_Tiers[i] && !popup_Reward.gameObject.activeSelf)
                    {
                        ShowPopup(i + 1);
                    }
                }

                // Each row passes the tap to its OnTap, which ignores rows that show no guild.
                for (int i = 0; i < topGuilds.Length; i++)
                {
                    if (GUI_2D.Instance.tappedObject == topGuilds[i].transform)
                    {
                        topGuilds[i].OnTap();
                    }
                }

                // otherGuilds stays null until the first leaderboard arrives.
                if (otherGuilds != null)
                {
                    for (int i = 0; i < otherGuilds.Count; i++)
                    {
                        if (GUI_2D.Instance.tappedObject == otherGuilds[i].transform)
                        {
                            otherGuilds[i].OnTap();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts the page back in its loading state; only OnLeaderboardArrived takes it out of that
    /// state.
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();
        scrollList.gameObject.SetActive(false);
        go_Loading.SetActive(true);
        go_TierSelection.SetActive(false);
    }

    protected override void OnDestroy()
    {
        // Unsubscribing here stops the manager from calling handlers on a destroyed page.
        GuildWarEventManager.Instance.OnLeaderboardArrived -= OnLeaderboardArrived;
        GuildWarEventManager.Instance.OnLeaderboardFailed -= OnLeaderboardFailed;
    }

    private void OnLeaderboardArrived(GuildWarEvent_Leaderboard lboard)
    {
        leaderboard = lboard;
        scrollList.gameObject.SetActive(true);
        go_Loading.SetActive(false);

        for (int i = 0; i < topGuilds.Length; ++i)
        {
            // Top rows past the end of the list get null and show dashes.
            topGuilds[i].Refresh(i < leaderboard.guildInfos.Count ? leaderboard.guildInfos[i] : null);
        }

        GuildRankInfo guild = null;
        // Linear search for the player's guild; guild stays null if the guild is not listed.
        foreach (var g in leaderboard.guildInfos)
        {
            if (g.GuildID == User.Me.GuildID)
            {
                guild = g;
                break;
            }
        }

        go_TierSelection.SetActive(guild != null);

        if (guild != null)
        {
            // Moves the marker to the height of the tier button for the guild's tier, so tier 1
            // lines up with btn_Tiers[0]. GetTier must return a value from 1 to btn_Tiers.Length,
            // or this index throws.
            go_TierSelection.transform.localPosition = new Vector3(0f, btn_Tiers[guild.GetTier() - 1].localPosition.y, 0f);
        }

        // Rows from fourth place on start at y = -236, and each following row sits 50 units lower.
        float posBase = -236f;
        float height = -50f;
        // The list is rebuilt on every arrival, and rows from an earlier arrival are destroyed
        // here.
        if (otherGuilds != null)
        {
            foreach (var row in otherGuilds)
            {
                Destroy(row.gameObject);
            }
        }
        otherGuilds = new List<GUI_GuildWarEvent_Ranking_RowItem>();
        for (int i = 3; i < leaderboard.guildInfos.Count; ++i)
        {
            GUI_GuildWarEvent_Ranking_RowItem item = Instantiate(p_GuildRowItem, scrollList.container);
            // Worked: the guild at index 5, sixth place, gets y = (5 - 3) * -50 + -236 = -336.
            float y = (i - 3) * height + posBase;
            item.transform.localPosition = new Vector3(-20.9f, y);
            item.Refresh(leaderboard.guildInfos[i]);
            otherGuilds.Add(item);
        }
        // The scroll limit is the height of the extra rows less seven rows' height, and never
        // below minContainerPos; e.g. 20 guilds give 17 * 50 - 350 = 500.
        scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, (leaderboard.guildInfos.Count - 3) * Mathf.Abs(height) + 7 * height);

        // Hides the template row that sits in the scene.
        p_GuildRowItem.gameObject.SetActive(false);
    }

    private void OnLeaderboardFailed(int error)
    {
        // Shows the error code in an info popup; the page stays in its loading state.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Couldn't retrieve ranking datas!", "Error: " + error));
    }

    private void OnTierReward(int tier)
    {

    }

    /// <summary>
    /// The popup keeps its arrows here, so the player can step through other tiers from the one
    /// tapped.
    /// </summary>
    private void ShowPopup(int tier)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        popup_Reward.Show(eventID, tier);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowPopupAnim(popup_Reward.gameObject, goPopupRewardAnim, goPopupRewardBG));
    }

    private void HidePopup()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.HidePopupAnim(popup_Reward.gameObject, goPopupRewardAnim, goPopupRewardBG));
    }
}
