/*
 * Fills one guild member's row with their name, prestige, VIP level, guild rank, online state,
 * list position, transfer and donation totals, and avatar. Init stores the member, the guild and
 * the position, copies the guild's abbreviation onto the member's GuildTag, then calls Refresh to
 * fill the labels and instantiate the avatar. Update polls the GUI_2D tap each frame. The member
 * button opens the user info view in guild-member depth, and the online button opens an activity
 * tooltip anchored to goOnline.
 */
using UnityEngine;

public class GUI_GuildMemberInfo : MonoBehaviour
{
    public TextMesh lbl_position;
    public TextMesh lbl_name;
    public TextMesh lbl_rank;
    public TextMesh lbl_vipLevel;
    public TextMesh lbl_warPoints;
    public TextMesh lbl_cashTransfered;
    public TextMesh lbl_itemsDonated;
    public TextMesh lbl_itemsReceived;
	public TextMesh lbl_prestige;
    public Transform btn_memberInfo;
	public GameObject goIsMe;
    public GameObject[] go_posBGs;
    UserInfo guildMember;
    Guild guild;
    /// <summary>
    /// Zero-based place in the list; the default -1 means the row shows no position.
    /// </summary>
    int position;

    [Header("Online")]
    public Transform btnOnline;
    public GameObject goOnline;
    public GameObject goOffline;
    public GameObject go_avatarParent;
    public GUI_Avatar avatarPrefab;
    GUI_Avatar go_avatar;

    public void Init(UserInfo guildMember, Guild guild, int position = -1)
    {
        this.guildMember = guildMember;
        this.guild = guild;
        this.position = position;

        // GuildTag is copied only when both the member and the guild are given.
        if (guildMember != null && guild != null)
        {
            guildMember.GuildTag = guild.abbrev;
        }

        Refresh();
    }

    public void Update()
    {
		if (GUI_2D.Instance.tappedObject != null) 
		{
			if (GUI_2D.Instance.tappedObject == btn_memberInfo) 
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				GUI_2D.Instance.StartCoroutine( GUI_2D.Instance.ShowUserInfo(guildMember.ID, eUserInfoDepth.guildMember, guild) );
			}
			else if(GUI_2D.Instance.tappedObject == btnOnline)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				GUI_2D.Instance.StartCoroutine(
					GUI_2D.Instance.ShowIE<GUI_Tooltip>(new GUI_Tooltip.TooltipData_UserActivity(){
						parent = goOnline.transform,
						userInfo = guildMember
					})
				);
			}
		}
    }

    void Refresh()
    {
		lbl_name.SetText(guildMember.GetFullName());
		lbl_prestige.SetText(Util.FormatCash(guildMember.Inventory.Get(eItemID.prestigePoint)));
		lbl_vipLevel.SetText(guildMember.GetVipLevel() + string.Empty);
        lbl_rank.SetText(GuildManager.GetRankName(guildMember.GuildRank));

        // goOnline and goOffline are optional and, when both are present, always show opposite
        // states.
        if (goOnline != null)
        {
            goOnline.SetActive(guildMember.Online);
        }

        if (goOffline != null)
        {
            goOffline.SetActive(!guildMember.Online);
        }

        // Displayed as 1-based, so position 0 reads "1." and position 4 reads "5."; a negative
        // position leaves the label empty.
        lbl_position.SetText(position >= 0 ? (position+1)+"." : string.Empty);

        for (int i = 0; i < go_posBGs.Length; i++)
        {
            // Only the background whose index equals the position is active, so -1 or a position
            // past the array's end activates none.
            go_posBGs[i].SetActive(i == position);
        }

        lbl_warPoints.SetText(Util.FormatCash(0));
        lbl_cashTransfered.SetText(Util.FormatCash(guildMember.CashTransferred, true));
        lbl_itemsDonated.SetText(Util.FormatCash(guildMember.TokensSent));
        lbl_itemsReceived.SetText(Util.FormatCash(guildMember.TokensReceived));


        // Highlights the row belonging to the local player.
        goIsMe.SetActive(guildMember.ID == User.Me.ID);

		// A new avatar is instantiated under go_avatarParent on each Refresh and initialised from
		// the member's AvatarID.
		go_avatar = Instantiate<GUI_Avatar>(avatarPrefab, go_avatarParent.transform);
		go_avatar.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		go_avatar.transform.localScale = V3.one;
		go_avatar.Init(guildMember.AvatarID);
    }
}
