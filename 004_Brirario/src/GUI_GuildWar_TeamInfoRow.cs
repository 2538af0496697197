/*
 * Shows one guild member's war statistics in a team list row: position, VIP level, name, guild
 * rank, war points, attacks and defends. It also switches on the background that matches the
 * member's rank. Init stores the GuildWar_GuildMember and fills the labels, and tapping the info
 * button opens that member's user info.
 */
using UnityEngine;

public class GUI_GuildWar_TeamInfoRow : MonoBehaviour
{
    public TextMesh lbl_position;
    public TextMesh lbl_vip;
    public TextMesh lbl_name;
    public TextMesh lbl_guildRank;
    public TextMesh lbl_warPoints;
    public TextMesh lbl_attacks;
    public TextMesh lbl_defends;
    public Transform btn_info;
    public GameObject go_isMe;
    public GameObject[] go_backgrounds;

    // data
    private GuildWar_GuildMember playerInfo = null;

    public void Init(GuildWar_GuildMember playerInfo)
    {
        this.playerInfo = playerInfo;

        Init();
    }

    public void Update()
    {
        // A tap counts only while GUI_2D reports input as enabled; the user info is opened by
        // playerInfo.UserID.
        if (GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.IsInputEnabled() && GUI_2D.Instance.tappedObject == btn_info)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowUserInfo(playerInfo.UserID, eUserInfoDepth.guildMember, User.Me.guildData));
        }
    }

    private void Init()
    {
        // With a null member nothing is written, so the row keeps whatever it showed before.
        if (playerInfo != null)
        {
            // The position label shows the member's Rank directly, followed by a dot.
            lbl_position.SetText(playerInfo.Rank + ".", eFont.Font1, true, true);
            lbl_vip.SetText(Util.FormatCash(playerInfo.GetVipLevel()), eFont.Font1, true, true);
            lbl_name.SetText(playerInfo.Name, eFont.Font1, true, true);
            lbl_guildRank.SetText(GuildManager.GetRankName(playerInfo.GuildRank), eFont.Font1, true, true);
            lbl_warPoints.SetText(Util.FormatCash(playerInfo.WarPoints), eFont.Font1, true, true);
            lbl_attacks.SetText(Util.FormatCash(playerInfo.Attacks), eFont.Font1, true, true);
            lbl_defends.SetText(Util.FormatCash(playerInfo.Defends), eFont.Font1, true, true);
            go_isMe.SetActive(playerInfo.UserID == User.Me.ID);

            // Only the background at index Rank − 1 is active. For example, Rank 2 shows
            // go_backgrounds[1], and a Rank above the array length shows none. Null entries are
            // skipped.
            if (go_backgrounds != null)
            {
                for (int i = 0; i < go_backgrounds.Length; i++)
                {
                    if (go_backgrounds[i] != null)
                        go_backgrounds[i].SetActive((i == playerInfo.Rank - 1));
                }
            }
        }
    }
}
