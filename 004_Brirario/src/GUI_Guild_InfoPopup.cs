/*
 * Popup with a guild's full details: stats, region, flag, up to eight badges and a ranked,
 * scrolling member table. It has join, revoke, close and show-all-badges buttons. Show takes the
 * Guild as its first value, and RefreshContent fills the labels and then rebuilds the badges and
 * members; with no value, Clear empties the labels. Badge and member rows are clones of hidden
 * templates, kept in lists so the next refresh can destroy them. Positions saved on the first Show
 * let each refresh undo the member-table shift made for a guild without badges.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Beldavo;

public class GUI_Guild_InfoPopup : GUI_Base
{
    #region CONST

    /// <summary>
    /// ROW_HEIGHT is the vertical step between member rows. BADGE_COUNT caps how many badges are
    /// drawn and decides when the show-all button appears.
    /// </summary>
    private const float  ROW_HEIGHT = 55;
    private const int    BADGE_COUNT = 8;

    #endregion CONST
    
    #region DELEGATES

    #endregion DELEGATES
    
    #region VARS

	public Transform btn_close;
	public GameObject go_anim;
	public TextMesh lbl_title;
    public TextMesh lbl_guildName;
    public TextMesh lbl_guildTag;
    public TextMesh lbl_prestige;
    public TextMesh lbl_rank;
    public TextMesh lbl_members;
    public TextMesh lbl_warsWon;
    public TextMesh lbl_totalWars;
    public TextMesh lbl_frequency;
    public ZZSprite zzs_regionFlag;
    public TextMesh lbl_regionName;
    public TextMesh lbl_info;
    public Transform btn_join;
    public GameObject go_minprestige;
    public TextMesh lbl_minprestige;
    public Transform btn_revoke;
    public GUI_ScrollList_Simple scrollList;
    public GuildFlag guildFlag;

	[Header("Members")]
	public Transform tr_members;
	public GUI_GuildMemberInfo go_memberInfoPrefab;

	[Header("Guild Badges")]
	public GameObject go_badges;
	public GUI_ItemDisplaySlot pGuildBadgesSlot;
    public Transform btn_showAllBadges;

    private Guild				guild;
    private List<DGuildBadge>	guildBadges;
	private List<GUI_ItemDisplaySlot> guild_badges = new List<GUI_ItemDisplaySlot>();
	private List<GUI_GuildMemberInfo> guildMembers = new List<GUI_GuildMemberInfo>();

	private Vector3 v_original_badges_pos;
	private Vector3 v_original_members_pos;
	private bool    b_original_pos_saved;

	#endregion VARS

	#region PROPERTIES

	#endregion PROPERTIES

	#region FUNCTIONS

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

		gameObject.SetActive(true);
        
        OnCloseAction = OnClose;
        inputEnabled = false;

        go_memberInfoPrefab.gameObject.SetActive(false);

        // Both request buttons start hidden and only RefreshContent can reveal them, so a Show
        // with no guild leaves them off.
        btn_join.gameObject.SetActive(false);
        btn_revoke.gameObject.SetActive(false);

		// Originals are captured on the first Show so RefreshContent can undo the earlier shift of the
		// member table.
		if (!b_original_pos_saved)
		{
			v_original_badges_pos  = go_badges.transform.localPosition;
			v_original_members_pos = tr_members.localPosition;
			b_original_pos_saved   = true;
		}

		if (values.Length > 0)
		{
            guild = (Guild)values[0];

			RefreshContent();
		}
		else
		{
			Clear();
		}

		yield return base.Show();
		// Callers yielding on Show wait until isShown turns false.
		while (isShown)
		{
			yield return 0;
		}
	}
    
	protected override void Update()
	{
        base.Update();

        if (inputEnabled && GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            } else if (GUI_2D.Instance.tappedObject == btn_join)
            {
                OnJoin();
            } else if (GUI_2D.Instance.tappedObject == btn_revoke)
            {
                OnRevoke();
            } else if (GUI_2D.Instance.tappedObject == btn_showAllBadges)
            {
                GUI_2D.Instance.StartCoroutine(OnShowAllBadges());
            }
		}
	}

	public override void PrepareShowAnim()
	{
		GUIAnimation.PrepareAnimation(go_anim);
	}

	public override IEnumerator PlayShowAnim()
	{
		yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
	}

	public override IEnumerator PlayHideAnim()
	{
		yield return GUIAnimation.PlayHideAnim_BOTTOM(go_anim);
	}

	private IEnumerator OnClose()
	{
        if (inputEnabled)
        {
            // Input is turned off before closing, so a second tap or an OnCloseAction call during
            // the hide is ignored.
            inputEnabled = false;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

            yield return GUI_2D.Instance.CloseIE<GUI_Guild_InfoPopup>();
        }
    }

    private void OnJoin()
    {
        if (inputEnabled)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

			if (!GUI_2D.Instance.CheckGuildUnlock())
			{
				return;
			}

			GuildManager.RequestGuildMembership(guild.id);

            // The join button is hidden after the request. An application event then records the
            // player's play count and prestige at that moment.
            btn_join.gameObject.SetActive(false);

            Dictionary<string, object> data = new Dictionary<string, object>
            {
                { "UserID", User.ID },
                { "GuildID", guild.id },
                { "Playcount", User.Me.PlayCount },
                { "Prestige", User.Me.Inventory.Get(eItemID.prestigePoint) }
            };
            PluginManager.analytics.TrackEvent(eEvent.GW_Application, data);
        }
    }

    private void OnRevoke()
    {
        if (inputEnabled)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // Cancelling hides the revoke button. Join is not reconsidered until the next
            // RefreshContent.
            GuildManager.CancelRequestGuildMembership(guild.id);

            btn_revoke.gameObject.SetActive(false);
        }
    }

    private void RefreshContent()
	{
		int playerPrestige = User.Me.Inventory.Get(eItemID.prestigePoint);

        // Join needs all five conditions: guilds unlocked, no current guild, no application here,
        // enough prestige and a free seat. Revoke appears whenever an application to this guild
        // exists.
        btn_join.gameObject.SetActive(User.Me.IsGuildUnlocked() && !User.IsInGuild && !guild.hasMyApplication() && playerPrestige >= guild.minPrestige && guild.memberLimit > guild.membersCount);
        btn_revoke.gameObject.SetActive(guild.hasMyApplication());

        lbl_title.SetText(guild.name);
        lbl_guildName.SetText(guild.name);
        lbl_guildTag.SetText(string.IsNullOrEmpty(guild.abbrev) ? string.Empty : "[" + guild.abbrev + "]");
        lbl_prestige.SetText(Util.FormatCash((int)guild.prestige));
        // int.MaxValue marks an unranked guild and shows as "-". Position 12 shows as "#" followed
        // by the formatted 12.
        lbl_rank.SetText(guild.position != int.MaxValue ? "#"+Util.FormatCash(guild.position) : "-");
        lbl_members.SetText(guild.membersCount + "/" + guild.memberLimit);
        lbl_info.SetText(guild.description);

        // The note appears only for a player with no guild and no application here who falls
        // short. For example, minPrestige 1000 against 800 shows it while join stays hidden.
        go_minprestige.SetActive(!User.IsInGuild && !guild.hasMyApplication() && guild.minPrestige > playerPrestige);
        lbl_minprestige.SetText(string.Format("min. Prestige: {0}", Util.FormatCash(guild.minPrestige)));

        lbl_warsWon.SetText(Util.FormatCash(guild.warsWon));
        lbl_totalWars.SetText(Util.FormatCash(guild.totalWars));

        lbl_frequency.SetText(guild.GetWarFrequencyString());

        ZZSpriteData.eZZSprite regionFlag = CountryDatas.GetCountryFlag(guild.region);
        zzs_regionFlag.Set(regionFlag);
        lbl_regionName.SetText(CountryDatas.GetCountryName(regionFlag));

        guildFlag.SetFlag(guild.logo);

		guildBadges = guild != null && guild.Inventory != null ? guild.Inventory.GetGuildBadges() : null;

		// Positions are reset before any shift, so the 100-unit move below happens once per
		// refresh instead of piling up over repeated Shows.
		go_badges.transform.localPosition  = v_original_badges_pos;
		tr_members.localPosition           = v_original_members_pos;

		go_badges.SetActive(guildBadges != null);
		if (guildBadges == null)
		{
			// Without badges, the member table moves up 100. RefreshMemberList reads
			// tr_members.localPosition.y, so this also changes its scroll range.
			tr_members.Translate(new Vector3(0, 100, 0));
		} else {
            // This is set only when badges exist: nine badges show the button, eight do not.
            btn_showAllBadges.gameObject.SetActive(guildBadges != null && guildBadges.Count > BADGE_COUNT);
        }

		RefreshGuildBadges();

		RefreshMemberList();
    }

	private void RefreshGuildBadges()
	{
		for (int i = 0; i < guild_badges.Count; i++)
		{
			Destroy(guild_badges[i].gameObject);
		}

		guild_badges.Clear();
		pGuildBadgesSlot.gameObject.SetActive(true);

		int itemIni = 0;		
		
		if (guildBadges != null)
		{
			foreach (DGuildBadge deco in guildBadges)
			{
				if (deco != null)
				{
					GUI_ItemDisplaySlot itemSlot  = Instantiate<GUI_ItemDisplaySlot>(pGuildBadgesSlot, go_badges.transform);
					itemSlot.SetItem(deco, 0);

					Vector3 localPos = pGuildBadgesSlot.transform.localPosition;

					// Badges sit in one row, 95 apart. The eighth badge, itemIni 7, sits at x =
					// -440 + 95 * 7 = 225.
					localPos.x  = -440 + 95 * itemIni;

					itemSlot.transform.localPosition = localPos;

					guild_badges.Add(itemSlot);

					++itemIni;
				}

                // The cap counts only drawn badges, so null entries do not use up one of the eight
                // places.
                if (itemIni >= BADGE_COUNT)
                    break;
			}
		}

		pGuildBadgesSlot.gameObject.SetActive(false);
	}
	
	private void RefreshMemberList()
	{
		for (int i = 0; i < guildMembers.Count; i++)
		{
			Destroy(guildMembers[i].gameObject);
		}

		guildMembers.Clear();

		int tmp = 0;
        
        // Members are sorted by prestige, highest first. Equal prestige falls back to ascending
        // GuildRank, so of two members at 500 with ranks 2 and 1, rank 1 comes first. The sort
        // reorders guild.members itself.
        guild.members.Sort((UserInfo m1, UserInfo m2) => {
			tmp = m2.Inventory.Get(eItemID.prestigePoint).CompareTo(m1.Inventory.Get(eItemID.prestigePoint));
			return tmp == 0 ? m1.GuildRank.CompareTo(m2.GuildRank) : tmp;
		});

		if ((guild != null) && (guild.members != null))
		{
			int itemIni = 0;
			float localPositionY = 0;

			for (int i = 0; i < guild.members.Count; ++i)
			{
				if (guild.members[i] != null)
				{
					GUI_GuildMemberInfo newMember       = Instantiate<GUI_GuildMemberInfo>(go_memberInfoPrefab, tr_members);
					newMember.transform.localScale      = V3.one;
					// Rows step down by ROW_HEIGHT, so the fourth drawn member (itemIni 3) sits at
					// y = -165. A null member takes no row, but Init receives the list index i,
					// which counts the skipped entries.
					newMember.transform.localPosition   = new Vector3(0, localPositionY - itemIni * ROW_HEIGHT, 0);
					
					newMember.gameObject.SetActive(true);
					newMember.Init(guild.members[i], guild, i);

					guildMembers.Add(newMember);

					++itemIni;
				}
			}

            // The visible height grows with the table's local y. With 10 rows and tr_members at y
            // 0, the range is 550 - 365 = 185; a short list falls back to minContainerPos.
            float tableHeight = tr_members.localPosition.y + 365;

            scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, (float)itemIni * ROW_HEIGHT - tableHeight);
            
            Vector3 containerPos = scrollList.container.localPosition;
            // The container returns to the top and keeps its x and z.
            containerPos.y = 0;
            scrollList.container.localPosition = containerPos;

			go_memberInfoPrefab.gameObject.SetActive(false);
		}
	}
    
	private void Clear()
	{
		lbl_title.SetText(string.Empty);

        lbl_guildName.SetText(string.Empty);
        lbl_guildTag.SetText(string.Empty);
        lbl_prestige.SetText(string.Empty);
        lbl_rank.SetText(string.Empty);
        lbl_members.SetText(string.Empty);
        lbl_warsWon.SetText(string.Empty);
        lbl_totalWars.SetText(string.Empty);
        lbl_frequency.SetText(string.Empty);
        lbl_info.SetText(string.Empty);

		go_badges.SetActive(false);
    }

    private IEnumerator OnShowAllBadges()
    {
		// Hands the current guild to the badges popup as its first value.
		yield return GUI_2D.Instance.ShowIE<GUI_Guild_BadgesPopup>(guild);
	}
    
	#endregion FUNCTIONS

	#region CORUTINES

	#endregion CORUTINES
}
