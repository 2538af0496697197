/*
 * Shows one guild member in a war-event ranking row: position with a medal for the top three, VIP
 * level, guild rank, name, the member's war log, an avatar and the rewards for that position. The
 * public Init stores the member, the event data and that member's log, and then the private Init
 * fills the visuals. Tapping the info button opens the member's user info.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI_GuildWar_MemberInfoRow : MonoBehaviour
{
    public TextMesh lbl_position;
    public TextMesh lbl_rank;
    public TextMesh lbl_vipLevel;
    public TextMesh lbl_playerName;
    public TextMesh lbl_warPoints;
    public TextMesh lbl_wars;
    public TextMesh lbl_battles;
    public GameObject go_isMe;
    public GameObject[] go_positions;
    public GameObject go_avatarParent;
    public GUI_Avatar avatarPrefab;
    /// <summary>
    /// The avatar is created once, on the first Init, and reused on every later Init.
    /// </summary>
    private GUI_Avatar go_avatar;
    public Transform btn_info;

    [Header("ItemSlots")]
    public GUI_ItemDisplaySlot[] slots;

    private GuildWarEvent_Data eventData = null;
    private UserInfo player = null;
    private GuildWarEvent_PlayerLog playerLog = null;
    private int dbg_rank = 0;
    private int position = 0;

    public UserInfo Player { get { return player; } }

    public GuildWarEvent_PlayerLog PlayerLog { get { return playerLog; } }

    /// <summary>
    /// Returns 0 when there is no log, so members without a log sort below any member with positive
    /// war points.
    /// </summary>
    public long GetSortValue()
    {
        if (playerLog != null)
            return playerLog.WarPoints;
        return 0;
    }

    /// <summary>
    /// position is 1-based. With no guild info the log is null and the war labels show "-".
    /// </summary>
    public void Init(int position, UserInfo player, GuildWarEvent_Data eventData, GuildWarEvent_GuildInfo eventGuildInfo)
    {
        this.position = position;
        this.player = player;
        this.eventData = eventData;

        this.playerLog = (eventGuildInfo != null) ? eventGuildInfo.GetPlayer(player.ID) : null;

        Init();
    }

    public void Update()
    {
        // A tap counts only while GUI_2D reports input as enabled; the info panel is opened for
        // this row's player.
        if (GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.IsInputEnabled() && GUI_2D.Instance.tappedObject == btn_info)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowUserInfo(player.ID, eUserInfoDepth.guildMember, User.Me.guildData));
        }
    }

    private void Init()
    {
        // Positions 1 to 3 each switch on their own medal object and positions 4 and above switch
        // on none, so go_positions must hold at least three entries.
        go_positions[0].SetActive(position == 1);
        go_positions[1].SetActive(position == 2);
        go_positions[2].SetActive(position == 3);
        lbl_position.SetText(Util.FormatCash(position) + ".", eFont.Font1, true, true);
        lbl_vipLevel.SetText(Util.FormatCash(player.GetVipLevel()), eFont.Font1, true, true);
        lbl_rank.SetText(GuildManager.GetRankName(player.GuildRank), eFont.Font1, true, true);
        lbl_playerName.SetText(player.Name, eFont.Font1, true, true);
        if (playerLog != null)
        {
            lbl_warPoints.SetText(Util.FormatCash(playerLog.WarPoints), eFont.Font1, true, true);
            lbl_battles.SetText(Util.FormatCash(playerLog.AttackWon) + "/" + Util.FormatCash(playerLog.AttackCount), eFont.Font1, true, true);
        }
        else
        {
            lbl_warPoints.SetText("-", eFont.Font1, true, true);
            lbl_wars.SetText("-", eFont.Font1, true, true);
            lbl_battles.SetText("-", eFont.Font1, true, true);
        }

        go_isMe.SetActive(player.ID == User.Me.ID);
        if (go_avatar == null)
        {
            go_avatar = Instantiate(avatarPrefab, go_avatarParent.transform);
            go_avatar.transform.localPosition = new Vector3(0, 0, -0.05f);
            go_avatar.transform.localScale = Vector3.one;
        }
        go_avatar.Init(player.AvatarID);

        // show reward items
        int slotCounter = 0;
        // The reward is looked up by this row's position, so re-initialising the row with a new
        // position also changes the items shown.
        DReward reward = (eventData != null) ? eventData.GetRewardByRank(position) : null;
        if (reward != null)
        {
            foreach (KeyValuePair<DItem, int> kvp in reward.Items)
            {
                // Items beyond the number of slots are not shown, and slots left unused are hidden
                // by the loop below.
                if (slots.Length > slotCounter)
                {
                    slots[slotCounter].gameObject.SetActive(true);
                    slots[slotCounter].SetItem(kvp.Key, kvp.Value, false, true, false, true);
                    slotCounter++;
                }
            }
        }
        for (; slotCounter < slots.Length; ++slotCounter)
            slots[slotCounter].gameObject.SetActive(false);
    }
}
