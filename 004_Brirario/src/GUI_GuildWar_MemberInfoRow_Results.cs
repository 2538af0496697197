/*
 * Shows one guild member in the end-of-war results list: position with a medal for the top three,
 * guild rank, name, war points and a marker for the local player. Init looks up the member's log
 * in the war result by player ID and then fills the labels. GUI_GuildWar_Finished sorts these rows
 * by GetSortValue and initialises them again with their final positions.
 */
using UnityEngine;

public class GUI_GuildWar_MemberInfoRow_Results : MonoBehaviour
{
    public TextMesh lbl_position;
    public TextMesh lbl_rank;
    public TextMesh lbl_playerName;
    public TextMesh lbl_warPoints;
    public GameObject go_isMe;
    public GameObject[] go_positions;

    private UserInfo player = null;
    private GuildWarEvent_PlayerLog playerLog = null;
    private int position = 0;

    public UserInfo Player { get { return player; } }

    public GuildWarEvent_PlayerLog PlayerLog { get { return playerLog; } }

    /// <summary>
    /// A missing log counts as 0 war points, which matches the "0" the label shows.
    /// </summary>
    public long GetSortValue()
    {
        if (playerLog != null)
            return playerLog.WarPoints;
        return 0;
    }

    /// <summary>
    /// Init can be called again on the same row, and every label and medal is fully rewritten each
    /// time. With a null result the log is null and the points show "0".
    /// </summary>
    public void Init(int position, UserInfo player, GuildWar_WarResult result)
    {
        this.position = position;
        this.player = player;

        this.playerLog = (result != null) ? result.GetPlayer(player.ID) : null;

        Init();
    }

    public void Update()
    {
    }

    private void Init()
    {
        // go_positions must hold at least three entries. For position 2, only go_positions[1] is
        // active.
        go_positions[0].SetActive(position == 1);
        go_positions[1].SetActive(position == 2);
        go_positions[2].SetActive(position == 3);
        lbl_position.SetText(Util.FormatCash(position) + ".", eFont.Font1, true, true);
        lbl_rank.SetText(GuildManager.GetRankName(player.GuildRank), eFont.Font1, true, true);
        lbl_playerName.SetText(player.Name, eFont.Font1, true, true);
        if (playerLog != null)
            lbl_warPoints.SetText(Util.FormatCash(playerLog.WarPoints), eFont.Font1, true, true);
        else
            lbl_warPoints.SetText("0", eFont.Font1, true, true);

        go_isMe.SetActive(player.ID == User.Me.ID);
    }
}
