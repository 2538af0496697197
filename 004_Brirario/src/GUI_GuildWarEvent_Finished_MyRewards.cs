/*
 * Builds the last end-of-event page, a scrollable list with one row per guild member, ordered by
 * the rows' own sort value. Init stores the event data and builds the list at once.
 * RefreshMemberList replaces any rows from an earlier call, and Hide shows the message's reward at
 * index 1 before animating out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_GuildWarEvent_Finished_MyRewards : MonoBehaviour
{
    public GUI_GuildWar_MemberInfoRow go_memberInfoRowPrefab;
    public GUI_ScrollList_Simple scrollList;
    private List<GUI_GuildWar_MemberInfoRow> guildMembers = new List<GUI_GuildWar_MemberInfoRow>();
    /// <summary>
    /// Vertical spacing between rows in local units; it also sizes the scroll range.
    /// </summary>
    private static float ROW_HEIGHT = 67;

    public Transform btn_continue;

    private ServerMessage_GuildWarEventEnded ServerMessage;
    private GuildWarEvent_Data EventDatas;
    private GuildWarEvent_Leaderboard Leaderboard;
    private GuildWarEvent_GuildInfo EventGuildInfo;

    public void Init(ServerMessage_GuildWarEventEnded serverMessage, GuildWarEvent_Data eventDatas, GuildWarEvent_Leaderboard leaderboard, GuildWarEvent_GuildInfo eventGuildInfo)
    {
        ServerMessage = serverMessage;
        EventDatas = eventDatas;
        Leaderboard = leaderboard;
        EventGuildInfo = eventGuildInfo;

        RefreshMemberList();
    }

    public IEnumerator Show()
    {
        gameObject.SetActive(true);
        yield return GUI_2D.Instance.ShowPopupAnim(gameObject, gameObject);
        yield return null;
    }

    public IEnumerator Hide()
    {
        DReward reward = ServerMessage.GetReward(1);
        yield return GUI_2D.Instance.ShowReward(reward, false, false);

        yield return GUI_2D.Instance.HidePopupAnim(gameObject, gameObject);
        gameObject.SetActive(false);
    }

    private void RefreshMemberList()
    {
        for (int i = 0; i < guildMembers.Count; i++)
        {
            Destroy(guildMembers[i].gameObject);
        }

        guildMembers.Clear();

        if (User.Me.guildData != null && User.Me.guildData.members != null)
        {
            int compareVal = 0;
            // Sorts the shared member list in place, most prestige points first and ties by
            // ascending guild rank, so its order changes for every other reader of that list too.
            User.Me.guildData.members.Sort(delegate(UserInfo m1, UserInfo m2)
            {
                compareVal = m2.Inventory.Get(eItemID.prestigePoint).CompareTo(m1.Inventory.Get(eItemID.prestigePoint));
                return compareVal == 0 ? m1.GuildRank.CompareTo(m2.GuildRank) : compareVal;
            });

            // The prefab is switched on while cloning and off again at the end, so only the clones
            // stay visible.
            go_memberInfoRowPrefab.gameObject.SetActive(true);
            GUI_GuildWar_MemberInfoRow memberInfoRow;
            var members = User.Me.guildData.members;

            int memberCounter = 0;
            float posY = -50f;
            for (int i = 0; i < members.Count; ++i)
            {
                if (members[i] != null)
                {
                    // Instantiate object
                    memberInfoRow = GameObject.Instantiate(go_memberInfoRowPrefab, scrollList.container.transform);

                    // Reset transform
                    memberInfoRow.transform.localScale = V3.one;

                    // Initialize method
                    memberInfoRow.gameObject.SetActive(true);
                    // The rank passed here is provisional, taken from the list index; it is
                    // replaced after the rows are re-sorted below.
                    memberInfoRow.Init(i + 1, members[i], EventDatas, EventGuildInfo);

                    // Setup objects
                    guildMembers.Add(memberInfoRow);

                    ++memberCounter;
                }
            }

            // Rows are re-ordered by their own sort value, highest first, which can differ from
            // the prestige order above.
            guildMembers.Sort(delegate(GUI_GuildWar_MemberInfoRow m1, GUI_GuildWar_MemberInfoRow m2)
            {
                return m2.GetSortValue().CompareTo(m1.GetSortValue());
            });

            memberCounter = 0;
            foreach (GUI_GuildWar_MemberInfoRow go in guildMembers)
            {
                // Update position and depth
                go.transform.localPosition = new Vector3(0, posY - memberCounter * ROW_HEIGHT, .1f);
                // Rows stack down from y = -50, so the third row (counter 2) sits at -50 - 2*67 =
                // -184 and is re-initialised with rank 3.
                go.Init(memberCounter + 1, go.Player, EventDatas, EventGuildInfo);

                ++memberCounter;
            }

            go_memberInfoRowPrefab.gameObject.SetActive(false);

            // The scroll range is the list height minus 400 units: 10 rows give 670 - 400 = 270,
            // while 5 rows give -65 and fall back to minContainerPos.
            scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, memberCounter * ROW_HEIGHT - 400f);
        }
    }

}
