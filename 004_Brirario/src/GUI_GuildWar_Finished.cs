/*
 * Fills the end-of-war results panel for the player's guild, decides from that guild's side
 * whether the war was won, lost or drawn, and lists the guild's members ranked by the war points
 * they earned. Show reads the war result and the server message from its arguments, counts both
 * scores up with AnimateScore, builds the member rows through RefreshMemberList, and then waits
 * while the panel is shown. Tapping the continue button runs OnClose. OnClose closes this panel
 * and then opens either the war-box panel or the war-ended screen, depending on the reward in the
 * stored server message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_GuildWar_Finished : GUI_Base
{
    /// <summary>
    /// Vertical distance in local units between two member rows; both the row layout and the scroll
    /// range are computed from it.
    /// </summary>
    private const float ROW_HEIGHT = 70;

    [Header("General")]
    public Transform btn_continue;

    [Header("Guild1")]
    public TextMesh lbl_guild1_name;
    public TextMesh lbl_guild1_prestige;
    public GuildFlag go_guild1_flag;
    public ZZSprite zz_guild1_region;
    public TextMesh lbl_guild1_warpoints;

    [Header("Guild2")]
    public TextMesh lbl_guild2_name;
    public TextMesh lbl_guild2_prestige;
    public GuildFlag go_guild2_flag;
    public ZZSprite zz_guild2_region;
    public TextMesh lbl_guild2_warpoints;

    [Header("Result")]
    public GameObject go_win;
    public GameObject go_lose;
    public GameObject go_equal;
    public TextMesh lbl_warpoints_collected;
    public Animation anim_results;

    [Header("Colors")]
    public Color color_winner_war_point;
    public Color color_loser_war_point;

    [Header("Guild member infos")]
    [Header("Members")]
    public GUI_GuildWar_MemberInfoRow_Results go_memberInfoRowPrefab;
    public GameObject go_members;
    public GUI_ScrollList_Simple scrollList;

    // data
    private List<GUI_GuildWar_MemberInfoRow_Results> guildMembers = new List<GUI_GuildWar_MemberInfoRow_Results>();
    /// <summary>
    /// Both fields are set by Show and read later by RefreshMemberList and OnClose, so Show must
    /// run before either of them.
    /// </summary>
    private GuildWar_WarResult guildWarResult = null;
    private ServerMessage_GuildWarEnded serverMessage = null;

    /// <summary>
    /// values[0] must be a GuildWar_WarResult and values[1] a ServerMessage_GuildWarEnded, and both
    /// casts throw on any other type. The coroutine does not finish while the panel is shown, so a
    /// caller that yields on it waits until the panel closes.
    /// </summary>
    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        OnCloseAction = OnClose;

        guildWarResult = (GuildWar_WarResult)values[0];
        serverMessage = (ServerMessage_GuildWarEnded)values[1];

        lbl_guild1_name.SetText(guildWarResult.Guild1.name, eFont.Font1, true, true);
        lbl_guild1_prestige.SetText(Util.FormatCash((int)guildWarResult.Guild1.prestige), eFont.Font1, true, true);
        go_guild1_flag.SetFlag(guildWarResult.Guild1.logo);
        zz_guild1_region.Set(CountryDatas.GetCountryFlag(guildWarResult.Guild1.region));
        // Both score counters run as coroutines on GUI_2D.Instance rather than on this panel, and
        // each lasts 2.5 seconds.
        GUI_2D.Instance.StartCoroutine(AnimateScore(lbl_guild1_warpoints, guildWarResult.WarPoints1, 2.5f));

        lbl_guild2_name.SetText(guildWarResult.Guild2.name, eFont.Font1, true, true);
        lbl_guild2_prestige.SetText(Util.FormatCash((int)guildWarResult.Guild2.prestige), eFont.Font1, true, true);
        go_guild2_flag.SetFlag(guildWarResult.Guild2.logo);
        zz_guild2_region.Set(CountryDatas.GetCountryFlag(guildWarResult.Guild2.region));
        GUI_2D.Instance.StartCoroutine(AnimateScore(lbl_guild2_warpoints, guildWarResult.WarPoints2, 2.5f));

        // The result code is seen from the player's own guild: 0 is a draw, 1 is a win and 2 is a
        // loss. A draw remains only when neither building count reaches 3 and the war points are
        // equal.
        int result = 0;
        if (guildWarResult.Guild1.id == User.Me.guildData.id)
        {
            // The building counts are checked before the war points. For example, with
            // BuildingsDestroyed1 = 3, WarPoints1 = 100 and WarPoints2 = 200, the result is still
            // 1.
            if (guildWarResult.BuildingsDestroyed1 >= 3)
                result = 1;
            else if (guildWarResult.BuildingsDestroyed2 >= 3)
                result = 2;
            else if (guildWarResult.WarPoints1 > guildWarResult.WarPoints2)
                result = 1;
            else if (guildWarResult.WarPoints1 < guildWarResult.WarPoints2)
                result = 2;

            if (result == 1)
            {
                lbl_guild1_warpoints.color = color_winner_war_point;
                lbl_guild2_warpoints.color = color_loser_war_point;
            }
            else
            {
                lbl_guild1_warpoints.color = color_loser_war_point;
                lbl_guild2_warpoints.color = color_winner_war_point;
            }
        }
        else
        {
            // This branch mirrors the one above for the case where the player's guild is Guild2,
            // so the counts ending in 2 now decide a win.
            if (guildWarResult.BuildingsDestroyed2 >= 3)
                result = 1;
            else if (guildWarResult.BuildingsDestroyed1 >= 3)
                result = 2;
            else if (guildWarResult.WarPoints1 < guildWarResult.WarPoints2)
                result = 1;
            else if (guildWarResult.WarPoints1 > guildWarResult.WarPoints2)
                result = 2;

            if (result == 1)
            {
                lbl_guild2_warpoints.color = color_winner_war_point;
                lbl_guild1_warpoints.color = color_loser_war_point;
            }
            else
            {
                lbl_guild2_warpoints.color = color_loser_war_point;
                lbl_guild1_warpoints.color = color_winner_war_point;
            }
        }

        go_win.SetActive(result == 1);
        go_lose.SetActive(result == 2);
        go_equal.SetActive(result == 0);

        // A draw starts no animation here; only go_equal is made visible.
        switch (result)
        {
            case 1:
                anim_results.Play("GUI_War_Finished_Won");
                break;

            case 2:
                anim_results.Play("GUI_War_Finished_Lose");
                break;
        }

        // The "+N war points" line appears only when the leaderboard type is 1; otherwise its
        // label is hidden.
        if (GuildWarManager.Instance.GetLeaderboardType() == 1)
            lbl_warpoints_collected.SetText(string.Format("+{0} war points", Util.FormatCash(GameDatas.GUILD_WAR_WARPOINT_FOR_WINNING_WAR)), eFont.Font1, true, true);
        else
            lbl_warpoints_collected.gameObject.SetActive(false);

        // present guild members
        RefreshMemberList();

        yield return base.Show(values);

        // Yielding once per frame while isShown holds keeps this coroutine alive until the panel
        // is closed.
        while (isShown)
            yield return 0;
    }

    protected override void Update()
    {
        base.Update();

        // A tap on the continue button counts only while inputEnabled is true.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled && GUI_2D.Instance.tappedObject == btn_continue)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            GUI_2D.Instance.StartCoroutine(OnCloseAction());
        }
    }

    /// <summary>
    /// Rebuilds the member rows from User.Me.guildData.members. Rows from an earlier call are
    /// destroyed first, so the list never holds duplicates. Nothing is built when the guild data or
    /// its member list is null.
    /// </summary>
    private void RefreshMemberList()
    {
        // destroy existing ones
        for (int i = 0; i < guildMembers.Count; ++i)
            Destroy(guildMembers[i].gameObject);
        guildMembers.Clear();

        if (User.Me.guildData != null && User.Me.guildData.members != null)
        {
            // sort list based on permanent prestige
            int tmp = 0;
            // This sorts the shared member list in place by prestige points, highest first, with
            // ties ordered by ascending GuildRank.
            User.Me.guildData.members.Sort((UserInfo m1, UserInfo m2) =>
                {
                    // Null entries sort last. For example, m1 null and m2 set gives 1 - 0 = 1,
                    // which puts m1 after m2; two nulls give 0.
                    if (m1 == null || m2 == null)
                        return (m1 == null ? 1 : 0) - (m2 == null ? 1 : 0);
                    tmp = m2.Inventory.Get(eItemID.prestigePoint).CompareTo(m1.Inventory.Get(eItemID.prestigePoint));
                    return (tmp == 0) ? m1.GuildRank.CompareTo(m2.GuildRank) : tmp;
                });

            GUI_GuildWar_MemberInfoRow_Results memberRow;
            int position = 0;
            float startY = 0.0f;
            for (int i = 0; i < User.Me.guildData.members.Count; ++i)
            {
                if (User.Me.guildData.members[i] != null)
                {
                    memberRow = Instantiate(go_memberInfoRowPrefab, go_members.transform);
                    memberRow.transform.localScale = Vector3.one;
                    memberRow.transform.localPosition = new Vector3(0, startY - position * ROW_HEIGHT);
                    memberRow.gameObject.SetActive(true);
                    // The position passed here comes from the prestige order and is only
                    // provisional; the loop below replaces it.
                    memberRow.Init((i + 1), User.Me.guildData.members[i], guildWarResult);
                    guildMembers.Add(memberRow);
                    position++;
                }
            }

            // The rows are sorted again by war points, highest first. Each row is then moved and
            // re-initialised with its final rank. A row with 500 points placed above one with 300
            // gets position 1 and the first medal.
            guildMembers.Sort((GUI_GuildWar_MemberInfoRow_Results m1, GUI_GuildWar_MemberInfoRow_Results m2) => { return m2.GetSortValue().CompareTo(m1.GetSortValue()); });
            position = 0;
            foreach (var memberInfoRow in guildMembers)
            {
                memberInfoRow.transform.localPosition = new Vector3(0, startY - position * ROW_HEIGHT);
                memberInfoRow.Init(position + 1, memberInfoRow.Player, guildWarResult);
                position++;
            }
            go_memberInfoRowPrefab.gameObject.SetActive(false);

            // For example, 10 rows give 10 × 70 − 270 = 430. With 3 rows the value is 210 − 270 =
            // −60, so minContainerPos is used and the list does not scroll.
            scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, position * ROW_HEIGHT - 270);
            scrollList.SetScrollPositionY(0);
        }
    }

    /// <summary>
    /// inputEnabled is set to false before anything else, so further taps or calls do nothing once
    /// closing has started.
    /// </summary>
    public IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            yield return GUI_2D.Instance.CloseIE<GUI_GuildWar_Finished>();

            // The war-box panel opens only when the first reward entry has a positive count and is
            // a DMysteryBox whose RewardAmount is above zero. That panel receives the message and
            // reads it itself.
            if (serverMessage != null && serverMessage.Reward != null && serverMessage.Reward.GetFirstItem().Value > 0 && serverMessage.Reward.GetFirstItem().Key is DMysteryBox && (serverMessage.Reward.GetFirstItem().Key as DMysteryBox).RewardAmount > 0)
            {
                yield return GUI_2D.Instance.ShowIE<GUI_GuildWar_OpenWarBox>(serverMessage);
            }
            else
            {
                // In every other case the message is read here with false, and then the war-ended
                // screen is shown.
                if (serverMessage != null)
                    yield return serverMessage.Read(false);
                yield return GUI_2D.Instance.ShowGuildWarEnded(false);
            }
        }
    }

    /// <summary>
    /// Counts a label up from 0 to score over animTime seconds. It uses real time, so the time
    /// scale has no effect on it. A positive delay first shows "0" and waits.
    /// </summary>
    private IEnumerator AnimateScore(TextMesh lbl_score, long score, float animTime, float delay = 0)
    {
        if (delay > 0.0f)
        {
            lbl_score.SetText("0", eFont.Font1, true, true);
            yield return new WaitForSeconds(delay);
        }
        float startTime = Time.realtimeSinceStartup;
        float endTime = startTime + animTime;
        float t = 0.0f;
        while (Time.realtimeSinceStartup < endTime)
        {
            // For example, with animTime 2.5 and score 1000, one second in gives t = 0.4, so the
            // label shows 400.
            t = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / animTime);
            lbl_score.SetText(Util.FormatCash((int)Mathf.Lerp(0, score, t)), eFont.Font1, true, true);
            yield return null;
        }
        // The exact score is written once the loop ends, so the label always finishes on the full
        // value.
        lbl_score.SetText(Util.FormatCash(score), eFont.Font1, true, true);
    }
}
