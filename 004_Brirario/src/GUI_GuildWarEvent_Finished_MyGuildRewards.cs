/*
 * Fills the page that shows the player's guild result in a finished guild war event: flags, name,
 * score, final rank, reward tier and the item rewards for that tier. Init reads the guild's
 * leaderboard entry by the player's guild id, looks up that tier's guild and user rewards, and
 * fills the two slot arrays in order. Hide first shows the message's reward at index 0 and only
 * then animates the page out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_GuildWarEvent_Finished_MyGuildRewards : MonoBehaviour
{
    [Header("General")]
    public GuildFlag guildFlag1;
    public GuildFlag guildFlag2;
    public TextMesh lblGuildName;
    public TextMesh lblWarPointsCollected;
    public TextMesh lblFinalPosition;
    public TextMesh lblRewardTierName;
    public TextMesh lblScoreType;

    [Header("Guild Reward")]
    public GUI_ItemDisplaySlot[] guildRewardSlots;

    [Header("User Rewards")]
    public GUI_ItemDisplaySlot[] userRewardSlots;

    [Header("Buttons")]
    public Transform btn_continue;

    private ServerMessage_GuildWarEventEnded ServerMessage;

    public void Init(ServerMessage_GuildWarEventEnded serverMessage, GuildWarEvent_Data eventDatas, GuildWarEvent_Leaderboard leaderboard)
    {
        ServerMessage = serverMessage;

        // Null when the player's guild has no leaderboard entry; every label below then falls back
        // to a placeholder and the tier lookups use 8.
        GuildRankInfo myGuildBoardInfo = leaderboard.GetGuildRankInfo(User.Me.GuildID);

        guildFlag1.SetFlag(User.Me.GuildLogo);
        guildFlag2.SetFlag(User.Me.GuildLogo);

        lblGuildName.SetText(User.Me.GuildName, eFont.Font1);
        // Leaderboard type 2 labels the score as wars won, and any other type labels it as war
        // points.
        lblScoreType.SetText(GuildWarManager.Instance.GetLeaderboardType() == 2 ? "Wars Won" : "War Points", eFont.Font1);
        lblWarPointsCollected.SetText(myGuildBoardInfo != null ? Util.FormatCash((int)myGuildBoardInfo.Points) : "0", eFont.Font1);
        lblFinalPosition.SetText(myGuildBoardInfo != null ? Util.FormatCash(myGuildBoardInfo.Rank) + "." : "-", eFont.Font1);
        lblRewardTierName.SetText(eventDatas.GetTierName((myGuildBoardInfo != null ? myGuildBoardInfo.GetTier() : 8)), eFont.Font1);

        GuildWarEvent_Data.TierRewards tierRewards = eventDatas.GetRewardByTier(myGuildBoardInfo != null ? myGuildBoardInfo.GetTier() : 8);

        int guildRewardSlotCount = 0;

        if (tierRewards != null && tierRewards.guild_reward != null)
        {
            foreach (KeyValuePair<DItem, int> reward in tierRewards.guild_reward.Items)
            {
                // Rewards beyond the number of slots are skipped without error; with 3 slots and 5
                // items, only the first 3 are shown.
                if (guildRewardSlots.Length > guildRewardSlotCount)
                {
                    guildRewardSlots[guildRewardSlotCount].gameObject.SetActive(true);
                    guildRewardSlots[guildRewardSlotCount].SetItem(reward.Key, reward.Value, false, true, true, true);

                    ++guildRewardSlotCount;
                }
            }
        }

        // Hides the slots left unused, so a page reused with fewer rewards shows no stale items;
        // with no tier rewards, every slot is hidden.
        for (; guildRewardSlotCount < guildRewardSlots.Length; guildRewardSlotCount++)
        {
            guildRewardSlots[guildRewardSlotCount].gameObject.SetActive(false);
        }

        int userRewardSlotCount = 0;

        if (tierRewards != null && tierRewards.user_reward != null)
        {
            foreach (KeyValuePair<DItem, int> reward in tierRewards.user_reward.Items)
            {
                if (userRewardSlots.Length > userRewardSlotCount)
                {
                    userRewardSlots[userRewardSlotCount].gameObject.SetActive(true);
                    userRewardSlots[userRewardSlotCount].SetItem(reward.Key, reward.Value, false, true, true, true);

                    ++userRewardSlotCount;
                }
            }
        }

        for (; userRewardSlotCount < userRewardSlots.Length; userRewardSlotCount++)
        {
            userRewardSlots[userRewardSlotCount].gameObject.SetActive(false);
        }
    }

    public IEnumerator Show()
    {
        gameObject.SetActive(true);
        yield return GUI_2D.Instance.ShowPopupAnim(gameObject, gameObject);
        yield return null;
    }

    public IEnumerator Hide()
    {
        // The popup for reward index 0 plays to the end before the page animates out.
        DReward reward = ServerMessage.GetReward(0);
        yield return GUI_2D.Instance.ShowReward(reward, false, false);

        yield return GUI_2D.Instance.HidePopupAnim(gameObject, gameObject);
        gameObject.SetActive(false);
    }
}
