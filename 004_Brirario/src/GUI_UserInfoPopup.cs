/*
 * Shows a popup with another player's profile: name, guild, rank, prestige, VIP data, avatar and a
 * scrolling row of their vehicle and weapon cards. Show takes a UserInfo and, optionally, a Guild
 * or a GuildMembershipRequest as its second value; that value decides whether the
 * member-management buttons or the accept/refuse applicant buttons may appear. Update polls the
 * tapped object each frame and sends it to the handlers, all of which check inputEnabled. Promote
 * and demote change the rank on the local UserInfo, then re-run RefreshRank and
 * RefreshRankManagement so the labels and buttons match the new rank.
 */
using UnityEngine;
using System.Collections;

public class GUI_UserInfoPopup : GUI_Base
{
	public Transform btn_close;
	public GameObject go_anim;

	[Header("Avatar")]
	public GameObject go_avatar;
	public Transform avatar_pic_parent;
	public GUI_Avatar p_avatar_pic;
	private GUI_Avatar avatar_pic;

	[Header("User")]
	public TextMesh lbl_title;
	public TextMesh lbl_name;
	public TextMesh lbl_guildName;
	public TextMesh lbl_rank;
	public TextMesh lbl_prestige;
	public TextMesh lbl_vipLevel;
	public TextMesh lbl_vipPoints;
	public Transform btn_guildInfo;
	public TextMesh lbl_userID;


	[Header("Statistics")]
	public TextMesh[] lbl_stat_titles;
	public TextMesh[] lbl_stat_values;

	[Header("GuildManagement")]
	public GameObject go_guildManagement;
	public GameObject go_applicant;
	public GameObject go_member;
	public Transform btn_accept;
	public Transform btn_refuse;
	public Transform btn_promote;
	public Transform btn_demote;
	public Transform btn_kick;
	public TextMesh lbl_promoteRank;
	public TextMesh lbl_demoteRank;

	[Header("Items")]
	public GUI_ScrollList_Simple vhc_scrollist;
	public GUI_UserInfoItem pUserInfoItemVehicle;

	private UserInfo userInfo;
	private Guild guild;
	private GuildMembershipRequest request;

	/// <summary>
	/// Viewer's own guild rank, read in Show; lower numbers are higher ranks, as the switch in
	/// RefreshRankManagement shows (0 leader, 1 officer, 2 member).
	/// </summary>
	private int myRank = -1;

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

		this.gameObject.SetActive(true);
		OnCloseAction = OnClose;

		// Taps are ignored until input is enabled again, so the handlers cannot fire while the
		// popup is still being filled in.
		inputEnabled = false;

		// Every optional control starts hidden; the Refresh methods below switch on only those
		// that the passed values allow.
		lbl_userID.gameObject.SetActive(false);
		btn_guildInfo.gameObject.SetActive(false);
		go_guildManagement.SetActive(false);
		go_applicant.SetActive(false);
		go_member.SetActive(false);
		btn_kick.gameObject.SetActive(false);
		btn_promote.gameObject.SetActive(false);
		btn_demote.gameObject.SetActive(false);

		myRank = User.Me.GuildRank;

		if (values.Length > 0 && values[0] != null && values[0] is UserInfo)
		{
			userInfo = (UserInfo)values[0];

			if (values.Length > 1 && values[1] != null)
			{
				if (values[1] is Guild)
				{
					guild = (Guild)values[1];
					// This runs before the guild fields are copied into userInfo and before
					// RefreshUserInfo, so RefreshUserInfo writes the guild name and rank labels
					// last.
					RefreshRankManagement();

					if (guild != null && userInfo != null)
					{
						userInfo.guildData = guild;
						userInfo.GuildID = guild.id;
						userInfo.GuildName = guild.name;
						userInfo.GuildTag = guild.abbrev;
					}
				}
				else if (values[1] is GuildMembershipRequest)
				{
					request = (GuildMembershipRequest)values[1];
					RefreshRequestManagement();
				}
			}

			RefreshUserInfo();
		}

		// The loop after base.Show keeps this coroutine alive until the popup is hidden, so a
		// caller that yields on Show waits for it to close.
		yield return base.Show(values);

		while (isShown)
			yield return 0;
	}

	protected override void Update()
	{
		base.Update();

		if (GUI_2D.Instance.tappedObject != null && inputEnabled)
		{
			if (GUI_2D.Instance.tappedObject == btn_close) // Check input on objects assigned to variables
				GUI_2D.Instance.StartCoroutine(OnClose());
			else if (GUI_2D.Instance.tappedObject == btn_accept)
				OnAccept();
			else if (GUI_2D.Instance.tappedObject == btn_refuse)
				OnRefuse();
			else if (GUI_2D.Instance.tappedObject == btn_kick)
				GUI_2D.Instance.StartCoroutine(OnKick());
			else if (GUI_2D.Instance.tappedObject == btn_promote)
				GUI_2D.Instance.StartCoroutine(OnPromote());
			else if (GUI_2D.Instance.tappedObject == btn_demote)
				GUI_2D.Instance.StartCoroutine(OnDemote());
            else if (GUI_2D.Instance.tappedObject == btn_guildInfo)
            {
                // When the popup was opened with a Guild, the guild info button just closes it.
                if (guild != null)
                {
                    GUI_2D.Instance.StartCoroutine(OnClose());
                }
                else
                {
                    GUI_2D.Instance.StartCoroutine(OnGuildInfo());
                }
            }
		}
	}

	private void RefreshUserInfo()
	{
		string name = userInfo.GetFullName();

		lbl_title.SetText(name.ToUpper());
		lbl_name.SetText(name);
		lbl_guildName.SetText(userInfo.GuildName);
		lbl_prestige.SetText(Util.FormatCash(userInfo.Inventory.Get(eItemID.prestigePoint)));
		lbl_vipLevel.SetText("VIP-" + Util.FormatCash(userInfo.GetVipLevel()));
		lbl_vipPoints.SetText("(" + Util.FormatCash(userInfo.Inventory.Get(eItemID.vipPoint)) + ")");

		RefreshAvatar(userInfo.AvatarID);

		btn_guildInfo.gameObject.SetActive(userInfo.GuildID > 0);

		RefreshRank();

		InitItems();
	}

	private void RefreshRank()
	{
		// Players without a guild (GuildID 0 or less) get an empty rank label.
		lbl_rank.SetText(userInfo.GuildID > 0 ? GuildManager.GetRankName(userInfo.GuildRank) : string.Empty);
	}

	private void RefreshRankManagement()
	{
		// Management shows only when the viewer's guild is the passed guild and the shown player
		// is not the viewer.
		if (User.Me.guildData != null && guild != null
			&& User.Me.guildData.id == guild.id && userInfo.ID != User.ID)
		{
			go_guildManagement.SetActive(true);
			go_member.SetActive(true);
			// Kick needs the right and a rank number no greater than the target's, so an officer
			// (1) can kick an officer or a member but not the leader (0).
			btn_kick.gameObject.SetActive(myRank <= userInfo.GuildRank && User.Me.HasRight(eGuildRights.kickMember));
			string guildname = !string.IsNullOrEmpty(User.Me.guildData.abbrev) ? "[" + User.Me.guildData.abbrev + "] " + User.Me.guildData.name : User.Me.guildData.name;
			lbl_guildName.SetText(guildname);

			lbl_rank.SetText(GuildManager.GetRankName(userInfo.GuildRank));

			// A rank outside 0 to 2 matches no case, and the promote and demote buttons stay as
			// Show left them.
			switch (userInfo.GuildRank)
			{
				case 0: // leader
					btn_promote.gameObject.SetActive(false);
					btn_demote.gameObject.SetActive(User.Me.HasRight(eGuildRights.demoteLeader));
					lbl_demoteRank.SetText("to " + GuildManager.GetRankName(1));

					break;
				case 1: // officer
					btn_promote.gameObject.SetActive(User.Me.HasRight(eGuildRights.promoteToLeader));
					lbl_promoteRank.SetText("to " + GuildManager.GetRankName(0));
					btn_demote.gameObject.SetActive(User.Me.HasRight(eGuildRights.demoteOfficer));
					lbl_demoteRank.SetText("to " + GuildManager.GetRankName(2));

					break;
				case 2: // member
					btn_promote.gameObject.SetActive(User.Me.HasRight(eGuildRights.promoteToOfficer));
					lbl_promoteRank.SetText("to " + GuildManager.GetRankName(1));
					btn_demote.gameObject.SetActive(false);

					break;
			}
		}
		else
			go_guildManagement.SetActive(false);
	}

	private void RefreshRequestManagement()
	{
		if (User.Me.HasRight(eGuildRights.respondRequests))
		{
			go_guildManagement.SetActive(true);
			go_applicant.SetActive(true);
		}
	}

	private void InitItems()
	{
		pUserInfoItemVehicle.gameObject.SetActive(false);
		// Cards sit 250 units apart on the x axis; vehicles are placed first, then weapons
		// continue from the same index_X, so weapons follow the last vehicle.
		int dist_X = 250;
		int index_X = 0;
		float scaleFactor = 0.85f;
		foreach (var item in userInfo.Inventory.Items.Items)
		{
			if (item.Key.ItemID == eItemID.vehicle)
			{
                DVehicle v = item.Key as DVehicle;
                if (v != null)
				{
					GUI_BattleCard_Vehicle vC = GUI_BattleCard_Vehicle.Spawn(vhc_scrollist.container);
					vC.transform.localPosition = new Vector3(index_X * dist_X, 0, 0);
					vC.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1);
					vC.Init(v, userInfo.Inventory.Items.GetParts(v.VehicleID));
					index_X++;
				}
			}
		}

		foreach (var item in userInfo.Inventory.Items.Items)
		{
			if (item.Key.ItemID == eItemID.weapon)
			{
                DWeapon w = item.Key as DWeapon;
                if (w != null)
				{
					GUI_BattleCard_Weapon wC = GUI_BattleCard_Weapon.Spawn(vhc_scrollist.container);
					wC.transform.localPosition = new Vector3(index_X * dist_X, 0, 0);
					wC.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1);
					wC.Init(w);
					index_X++;
				}
			}
		}
		// The scroll limit shrinks with the card count: 5 cards give 945 - 1250 = -305, while few
		// cards give a large value that maxContainerPos caps.
		vhc_scrollist.minContainerPos = Mathf.Min(945 - (index_X * dist_X), vhc_scrollist.maxContainerPos);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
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

	public IEnumerator OnClose()
	{
		// inputEnabled is cleared before the close starts, so a second tap or a second caller does
		// nothing while the close animation runs.
		if (inputEnabled)
		{
			inputEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

			Resources.UnloadUnusedAssets();

			yield return GUI_2D.Instance.CloseIE(this);
		}
	}

	private void OnAccept()
	{
		if (inputEnabled)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

			// A non-null current war blocks accepting applicants; refusing has no such check.
			if (GuildWarManager.Instance.actualGuildWar_WarInfo != null)
				GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>(new object[] { "ACCEPT APPLICANT", "Not allowed during Guild War." }));
			else
			{
				GuildManager.RespondToGuildMembershipRequest(userInfo.ID, true);
				go_applicant.SetActive(false);
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
		}
	}

	private void OnRefuse()
	{
		if (inputEnabled)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

			GuildManager.RespondToGuildMembershipRequest(userInfo.ID, false);
			go_applicant.SetActive(false);
			GUI_2D.Instance.StartCoroutine(OnClose());
		}
	}

	private IEnumerator OnKick()
	{
		if (inputEnabled && guild != null && userInfo != null)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

			if (GuildWarManager.Instance.actualGuildWar_WarInfo != null)
				yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>(new object[] { "KICK USER", "Not allowed during Guild War." });
			else
				yield return GUI_2D.Instance.ShowIE<GUI_OkCancelPopup>(new object[] { "KICK USER", "Are you sure?", (System.Action)Kick, null, "YES", "NO" });
		}
	}

	private void Kick()
	{
		GuildManager.LeaveGuild(guild.id, userInfo.ID);
		go_member.SetActive(false);
		GUI_2D.Instance.StartCoroutine(OnClose());
	}

	private IEnumerator OnPromote()
	{
		if (inputEnabled && guild != null && userInfo != null)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

			yield return GUI_2D.Instance.ShowIE<GUI_OkCancelPopup>(new object[] { "PROMOTE USER", "Are you sure?", (System.Action)(() => Promote()), null, "YES", "NO" });
		}
	}

	private void Promote()
	{
		// The guard stops the leader from being promoted; clamping keeps the result inside the
		// leader to member range.
		if (userInfo != null && userInfo.GuildRank > (int)eGuildRank.Leader)
		{
			var rank = Mathf.Clamp(userInfo.GuildRank - 1, (int)eGuildRank.Leader, (int)eGuildRank.Member);
			// rangaufstieg
			GuildManager.PromoteGuildMember(rank, User.Me.guildData.id, userInfo.ID, userInfo.GuildRank, userInfo.Name);
			// The server call gets both the new and the old rank; the local copy is updated
			// afterwards so the refresh calls show, e.g., a member (2) now as officer (1) with
			// promote-to-leader offered.
			userInfo.GuildRank = rank;
			this.RefreshRank();
			this.RefreshRankManagement();
		}
	}

	private IEnumerator OnDemote()
	{
		if (inputEnabled && guild != null && userInfo != null)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

			yield return GUI_2D.Instance.ShowIE<GUI_OkCancelPopup>(new object[] { "DEMOTE USER", "Are you sure?", (System.Action)(() => Demote()), null, "YES", "NO" });
		}
	}

	private void Demote()
	{
		// Demoting moves the rank number up by one, e.g. officer 1 to member 2; a member is left
		// unchanged.
		if (userInfo != null && userInfo.GuildRank < (int)eGuildRank.Member)
		{
			var rank = Mathf.Clamp(userInfo.GuildRank + 1, (int)eGuildRank.Leader, (int)eGuildRank.Member);
			// rank der person wird erhöht
			GuildManager.PromoteGuildMember(rank, User.Me.guildData.id, userInfo.ID, userInfo.GuildRank, userInfo.Name);
			userInfo.GuildRank = rank;
			this.RefreshRank();
			this.RefreshRankManagement();
		}
	}

	private IEnumerator OnGuildInfo()
	{
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        
        if (guild != null)
        {
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Guild_InfoPopup>(new object[] { guild }));
        }
        else
        {
            // This popup is closed first, then the guild info is fetched by ID, since no Guild
            // object was passed in.
            yield return GUI_2D.Instance.CloseIE<GUI_UserInfoPopup>();
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowGuildInfo(userInfo.GuildID));
        }
	}

	private void RefreshAvatar(int avatarId)
	{
		// The avatar is instantiated once and reused, so showing the popup again only re-inits it
		// with the new ID.
		if (avatar_pic == null)
		{
			avatar_pic = Instantiate(p_avatar_pic, avatar_pic_parent);
			avatar_pic.transform.localPosition = V3.zero;
			avatar_pic.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		}

		avatar_pic.Init(avatarId);
	}
}
