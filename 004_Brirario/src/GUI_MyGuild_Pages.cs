/*
 * Unity UI components for the player's guild screens. A banner-part tile picks an atlas and tint
 * from its item type, shows lock overlays from guild prestige and inventory, and on tap shows an
 * info popup or passes its special id and position to a callback. The guild info tab rebuilds
 * labels, badge slots and member rows from User.Me.guildData on show, on reactivation, and when
 * guild data or war event info arrives, shifting sections up when badges or an event are absent.
 * The store tab fills an item list with guild item categories and opens a cash donation popup.
 * Taps are found by polling GUI_2D.Instance.tappedObject every frame.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using p31.rest;
using p31.rest.json;
using p31.rest.request;
using p31;

/// <summary>
/// Tile for one guild banner frame, logo, pattern or color choice; Set must run before Update reads
/// data.
/// </summary>
public class GUI_MyGuild_FlagProp : MonoBehaviour
{
    public MeshRenderer mr_Pic;
    public GameObject go_bgr;
    public GameObject go_lock;
    public GameObject go_lock_prestige;
    public TextMesh lbl_text;

    /// <summary>
    /// Receives data.SpecialID and the tile's world position; when null, taps on usable items do
    /// nothing.
    /// </summary>
    private Action<int, Vector3> OnTapped;
    private GuildFlagItemDatas data;

    /// <summary>
    /// When true, Update skips the prestige and ownership checks, so every tap reaches OnTapped.
    /// </summary>
    private static bool DEBUG_TEST_LOGO = false;

    /// <summary>
    /// Clones the storage prefab under parent at its local origin and unit scale; the caller still
    /// has to call Set.
    /// </summary>
    public static GUI_MyGuild_FlagProp Spawn(Transform parent)
    {
        GUI_MyGuild_FlagProp prefab = Instantiate(CGame.Instance.storage.pGuildFlagProp, parent);
        prefab.transform.localPosition = V3.zero;
        prefab.transform.localScale = V3.one;
        return prefab;
    }

    /// <summary>
    /// The item type chooses both atlas and tint: frames and logos draw white from their atlases
    /// and patterns draw black. The three color types get no texture and are tinted with
    /// data.color. Any other ItemID leaves the atlas null and the color white.
    /// </summary>
    public void Set(GuildFlagItemDatas data, Action<int, Vector3> onTapped)
    {
        this.data = data;

        List<FlagAtlas> atlases = null;
        Color color = Color.white;
        switch (data.ItemID)
        {
            case eItemID.guild_banner_frame:
                atlases = CGame.Instance.storage.BorderAtlases;
                break;
            case eItemID.guild_banner_logo:
                atlases = CGame.Instance.storage.LogoAtlases;
                break;
            case eItemID.guild_banner_pattern:
                atlases = CGame.Instance.storage.PatternAtlases;
                color = Color.black;
                break;
            case eItemID.guild_banner_color:
            case eItemID.guild_banner_frame_color:
            case eItemID.guild_banner_logo_color:
                color = Util.GetColor(data.color);
                break;
        }

        if (atlases != null)
        {
            // SpecialID is narrowed to a byte, so only 0 to 255 address distinct atlas entries;
            // 256 wraps to 0.
            TextureInfo ti = TextureInfo.GetTextureInfo((byte)data.SpecialID, atlases);
            mr_Pic.material.SetTexture(ShProperties._Alpha, ti.texture);
            // Offset and scale pick the texture's cell out of the atlas sheet.
            mr_Pic.material.mainTextureOffset = ti.offset;
            mr_Pic.material.mainTextureScale = ti.scale;
        }
        else
        {
            // Color items have no atlas, so only the material color shows.
            mr_Pic.material.mainTexture = null;
        }

        mr_Pic.material.color = color;

        // The callback is stored before SetLocked, which reads only data and the guild state.
        this.OnTapped = onTapped;
        SetLocked();
    }

    /// <summary>
    /// The lock overlay shows only when IsLocked reports true for the current prestige and the
    /// guild doesn't own the item. The prestige overlay shows for any positive requirement, even
    /// one already met, and the label is always filled when present.
    /// </summary>
    private void SetLocked()
    {
        // Ownership means a guild inventory count above zero for this exact ItemID and SpecialID
        // pair.
        bool isOwned = User.Me.guildData.Inventory.Get(new DItem(data.ItemID, data.SpecialID)) > 0;
        if (go_lock != null) go_lock.SetActive(data.IsLocked(User.Me.guildData.prestige) && !isOwned);
        if (go_lock_prestige != null) go_lock_prestige.SetActive(data.PrestigeRequirement > 0);
        if (lbl_text != null) lbl_text.SetText(Util.FormatCash(data.PrestigeRequirement, true), eFont.Font1, true, true);
    }

    /// <summary>
    /// Only hides the overlays; data is unchanged, so Update still applies the lock rules on tap.
    /// </summary>
    public void RemoveLock()
    {
        if (go_lock != null)
            go_lock.SetActive(false);
        if (go_lock_prestige != null)
            go_lock_prestige.SetActive(false);
    }

    /// <summary>
    /// The checks run in order: prestige lock, then ownership, then the callback. With a positive
    /// requirement and IsLocked true, the prestige popup wins even if the guild already owns the
    /// item.
    /// </summary>
    public void Update()
    {
        if (GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == this.transform)
        {
            if (DEBUG_TEST_LOGO == false && data.IsLocked(User.Me.guildData.prestige) && data.PrestigeRequirement > 0)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("INFO", string.Format("{0} Guild Prestige Points needed to unlock this item.", Util.FormatCash(data.PrestigeRequirement, false))));
            }
            else
            {
                bool hasItem = User.Me.guildData.Inventory.Get(new DItem(data.ItemID, data.SpecialID)) > 0;
                // An unlocked item that is neither owned nor free only explains how to win it, and
                // the callback is not called.
                if (DEBUG_TEST_LOGO == false && !hasItem && !data.IsFree)
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("INFO", "This item can be won as a reward in Guild Events."));
                }
                else if (OnTapped != null)
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    OnTapped(data.SpecialID, this.transform.position);
                }
            }
        }
    }
}

/// <summary>
/// Guild overview tab. Its content is rebuilt from scratch on every refresh, not patched.
/// </summary>
public class GUI_MyGuild_InfoPage : GUI_TabPage
{
    #region EXPOSED

    /// <summary>
    /// Vertical distance between member rows, also used to size the scroll range.
    /// </summary>
    const float ROW_HEIGHT = 55f;
    /// <summary>
    /// Most badge slots laid out in the row; more badges than this turn on the show-all button.
    /// </summary>
    const int BADGE_COUNT = 8;

    public GUI_ScrollList_Simple scrollList;

    [Header("Guild Info")]
    public GameObject go_guildInfo;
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
    public Transform btn_leaderboard;
    public GuildFlag guildFlag;

    [Header("Message")]
    public GameObject go_message;
    public GameObject go_hasMessage;
    public GameObject go_noMessage;
    public TextMesh lbl_message;
    public Transform btn_addMessage;
    public Transform btn_editMessage;

    [Header("Event")]
    public GameObject go_guildevents;
    public Transform btn_guildwarevent;

    [Header("Buttons")]
    public GameObject go_buttons;
    public Transform btn_editInfo;
    public Transform btn_changeLogo;
    public Transform btn_applicants;
    public Transform btn_leave;
    public Transform btn_ranking;

    [Header("Applicants Badge")]
    public GameObject go_applicantsBadge;
    public TextMesh lbl_applicantsBadge;

    [Header("Guild Badges")]
    public GameObject go_badges;
    public GUI_ItemDisplaySlot pGuildBadgesSlot;
    public Transform btn_showAllBadges;

    [Header("Members")]
    public GameObject go_members;
    public GUI_GuildMemberInfo go_memberInfoPrefab;
    #endregion

    #region PRIVATE
    private List<GUI_ItemDisplaySlot> guild_badges = new List<GUI_ItemDisplaySlot>();
    private List<DGuildBadge> guildBadges;
    private List<GUI_GuildMemberInfo> guildMembers = new List<GUI_GuildMemberInfo>();
    private List<GUI_GuildBadge> badges = new List<GUI_GuildBadge>();

    /// <summary>
    /// Local positions taken once on first Show. RefreshContetnt resets the sections to them before
    /// applying its upward shifts, so the shifts never add up across refreshes.
    /// </summary>
    private Vector3 v_original_buttons_pos;
    private Vector3 v_original_members_pos;
    private Vector3 v_original_badges_pos;
    private Vector3 v_original_event_pos;
    private bool b_original_pos_stored;
    #endregion

    /// <summary>
    /// Positions are stored before the first refresh. Guild data and event info are requested, and
    /// the page refreshes right away with cached data so it is filled while the requests are
    /// pending.
    /// </summary>
    public override IEnumerator Show(params object[] values)
    {
        if (!b_original_pos_stored)
        {
            v_original_event_pos = go_guildevents.transform.localPosition;
            v_original_buttons_pos = go_buttons.transform.localPosition;
            v_original_members_pos = go_members.transform.localPosition;
            v_original_badges_pos = go_badges.transform.localPosition;
            b_original_pos_stored = true;
        }

        GuildManager.GetUsersGuild(true, true, true, true, false, GuildInfoArrived);
        GuildWarEventManager.Instance.GuildWarEvent_GetActualEventInfo();

        RefreshContetnt();

        yield return base.Show(values);
    }

    public override void OnReactivate()
    {
        base.OnReactivate();
        RefreshContetnt();
    }

    public IEnumerator GuildInfoArrived(params object[] p)
    {
        RefreshContetnt();
        yield return null;
    }

    /// <summary>
    /// Each handler is removed before it is added, so enabling the page again never registers it
    /// twice.
    /// </summary>
    void OnEnable()
    {
        GuildManager.MessageUpdatedCallback -= RefreshMOTD;
        GuildManager.MessageUpdatedCallback += RefreshMOTD;
        GuildManager.LeaveGuildCallback -= OnLeaveGuild;
        GuildManager.LeaveGuildCallback += OnLeaveGuild;
        GuildWarEventManager.Instance.OnActualEventInfoArrived -= OnActualEventInfoArrived;
        GuildWarEventManager.Instance.OnActualEventInfoArrived += OnActualEventInfoArrived;
        ServerSocketCommunication.Instance.OnGuildwarConnectionOpen -= OnGuildwarConnectionOpen;
        ServerSocketCommunication.Instance.OnGuildwarConnectionOpen += OnGuildwarConnectionOpen;
    }

    void OnDisable()
    {
        GuildManager.MessageUpdatedCallback -= RefreshMOTD;
        GuildManager.LeaveGuildCallback -= OnLeaveGuild;
        GuildWarEventManager.Instance.OnActualEventInfoArrived -= OnActualEventInfoArrived;
        ServerSocketCommunication.Instance.OnGuildwarConnectionOpen -= OnGuildwarConnectionOpen;
    }

    /// <summary>
    /// Only one button is handled per tap through the else-if chain. Leave, ranking, event and
    /// badges coroutines run on GUI_2D, so they don't depend on this page's GameObject staying
    /// active.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_editMessage || GUI_2D.Instance.tappedObject == btn_addMessage)
                OnEditMessage();
            else if (GUI_2D.Instance.tappedObject == btn_editInfo)
                OnEditInfo();
            else if (GUI_2D.Instance.tappedObject == btn_changeLogo)
                OnChangeLogo();
            else if (GUI_2D.Instance.tappedObject == btn_applicants)
                OnShowApplicants();
            else if (GUI_2D.Instance.tappedObject == btn_leave)
                GUI_2D.Instance.StartCoroutine(OnAbandon());
            else if (GUI_2D.Instance.tappedObject == btn_ranking)
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Guild_RankingPopup>());
            else if (GUI_2D.Instance.tappedObject == btn_guildwarevent)
                GUI_2D.Instance.StartCoroutine(OnGuildWarEvent());
            else if (GUI_2D.Instance.tappedObject == btn_showAllBadges)
                GUI_2D.Instance.StartCoroutine(OnShowAllBadges());
        }
    }

    #region MESSAGE
    void OnEditMessage()
    {
        // Without the editMOTD right, a tap on either message button does nothing, not even a
        // sound.
        if (User.Me.HasRight(eGuildRights.editMOTD))
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_MyGuild_MessagePopup>());
        }
    }
    #endregion

    #region INFO
    void OnEditInfo()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        GUI_2D.Instance.Get<GUI_MyGuild>().ShowEditPage();
    }
    #endregion

    void OnChangeLogo()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_MyGuild_ChangeLogoPopup>());
    }

    void OnShowApplicants()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_MyGuild_ApplicantsPage>());
    }

    #region HANDLE
    /// <summary>
    /// Asks the GUI_MyGuild window to show its info page once LeaveGuildCallback fires.
    /// </summary>
    void OnLeaveGuild()
    {
        GUI_2D.Instance.Get<GUI_MyGuild>().ShowInfoPage();
    }

    void OnActualEventInfoArrived(GuildWarEvent_EventInfo eventInfo)
    {
        RefreshContetnt();
    }

    /// <summary>
    /// Re-requests event info when the guild war socket opens; the reply comes back through
    /// OnActualEventInfoArrived and refreshes the page.
    /// </summary>
    void OnGuildwarConnectionOpen()
    {
        GuildWarEventManager.Instance.GuildWarEvent_GetActualEventInfo();
    }
    #endregion

    #region REFRESH
    /// <summary>
    /// Returns early once the component is destroyed, because Unity's overloaded null check catches
    /// callbacks that arrive after the page is gone.
    /// </summary>
    void RefreshContetnt()
    {
        if (this == null || gameObject == null)
            return;

        go_applicantsBadge.SetActive(false);
        // Cleared first, so without guildData the badge row hides and the sections below move up.
        guildBadges = null;

        if (User.Me.guildData != null)
        {
            guildBadges = User.Me.guildData.Inventory != null ? User.Me.guildData.Inventory.GetGuildBadges() : null;

            //Top buttons
            btn_editInfo.gameObject.SetActive(User.Me.HasRight(eGuildRights.editGuildInfo));
            btn_changeLogo.gameObject.SetActive(User.Me.HasRight(eGuildRights.editBanner));
            btn_applicants.gameObject.SetActive(User.Me.HasRight(eGuildRights.respondRequests));
            btn_editMessage.gameObject.SetActive(User.Me.HasRight(eGuildRights.editMOTD));
            btn_addMessage.gameObject.SetActive(User.Me.HasRight(eGuildRights.editMOTD));
            btn_leave.gameObject.SetActive(true);
            btn_ranking.gameObject.SetActive(true);

            RefreshGuildInfo();
            RefreshMemberList();
            RefreshGuildBadges();

            go_applicantsBadge.SetActive(User.Me.guildData.membershipRequestCount > 0);

            if (User.Me.guildData.membershipRequestCount > 0)
                lbl_applicantsBadge.SetText(User.Me.guildData.membershipRequestCount.ToString(), eFont.Font1, true, true);
        }

        // Every section goes back to its stored position before any Translate, which keeps the
        // offsets relative to the layout.
        go_badges.transform.localPosition = v_original_badges_pos;

        go_guildevents.transform.localPosition = v_original_event_pos;
        go_buttons.transform.localPosition = v_original_buttons_pos;
        go_members.transform.localPosition = v_original_members_pos;

        go_badges.SetActive(guildBadges != null);

        if (guildBadges == null)
        {
            // Closes the gap left by the hidden badge row by moving the sections 100 units along
            // their own up axis.
            go_guildevents.transform.Translate(V3.up * 100f);
            go_buttons.transform.Translate(V3.up * 100f);
            go_members.transform.Translate(V3.up * 100f);
        }
        else
        {
            // With 10 badges the show-all button appears; with exactly 8 it stays hidden, since
            // all of them fit.
            btn_showAllBadges.gameObject.SetActive(guildBadges != null && guildBadges.Count > BADGE_COUNT);
        }

        // Parses as (actualGuildWarEvent == null) == false, that is, true when an event exists.
        var haveGuildWarEvent = GuildWarEventManager.Instance.actualGuildWarEvent == null == false;
        go_guildevents.SetActive(haveGuildWarEvent);
        btn_guildwarevent.gameObject.SetActive(haveGuildWarEvent);

        if (!haveGuildWarEvent)
        {
            // Another 80 units when there is no event; with neither badges nor an event the
            // sections rise 180 in total.
            go_buttons.transform.Translate(V3.up * 80f);
            go_members.transform.Translate(V3.up * 80f);
        }
    }

    void RefreshGuildInfo()
    {
        if (User.Me.guildData != null)
        {
            lbl_guildName.SetText(User.Me.guildData.name, eFont.Font1, true, true);
            lbl_guildTag.SetText("[" + User.Me.guildData.abbrev + "]", eFont.Font1, true, true);
            lbl_prestige.SetText(Util.FormatCash((int)User.Me.guildData.prestige), eFont.Font1, true, true);
            // A position of int.MaxValue means unranked and shows "-".
            lbl_rank.SetText(User.Me.guildData.position != int.MaxValue ? ("#" + Util.FormatCash(User.Me.guildData.position)) : "-", eFont.Font1, true, true);
            lbl_info.SetText(User.Me.guildData.description, eFont.Font1, true, true);
            lbl_members.SetText(User.Me.guildData.membersCount + "/" + User.Me.guildData.memberLimit, eFont.Font1, true, true);
            lbl_warsWon.SetText(Util.FormatCash(User.Me.guildData.warsWon), eFont.Font1, true, true);
            lbl_totalWars.SetText(Util.FormatCash(User.Me.guildData.totalWars), eFont.Font1, true, true);
            lbl_frequency.SetText(User.Me.guildData.GetWarFrequencyString(), eFont.Font1, true, true);

            var countryEnum = CountryDatas.GetCountryFlag(User.Me.guildData.region);
            zzs_regionFlag.Set(countryEnum);

            var countryName = CountryDatas.GetCountryName(countryEnum);
            lbl_regionName.SetText(countryName, eFont.Font1, true, true);

            guildFlag.SetFlag(User.Me.guildData.logo);
            RefreshMOTD();
        }
    }

    /// <summary>
    /// Exactly one of the two message panels is active; null and empty both count as no message.
    /// </summary>
    void RefreshMOTD()
    {
        go_hasMessage.SetActive(!string.IsNullOrEmpty(User.Me.guildData.message));
        go_noMessage.SetActive(string.IsNullOrEmpty(User.Me.guildData.message));
        lbl_message.SetText(User.Me.guildData.message, eFont.Font1, true, true);
    }

    /// <summary>
    /// Rebuilds the badge row by cloning the template under go_badges. The template is active while
    /// being cloned so clones start active, then it is hidden again. Slot n sits at x = -450 + 95n,
    /// so slot 0 is at -450 and slot 7 at 215. Null entries take no position, and the loop stops
    /// after BADGE_COUNT slots.
    /// </summary>
    void RefreshGuildBadges()
    {
        for (int i = 0; i < guild_badges.Count; i++)
            Destroy(guild_badges[i].gameObject);

        guild_badges.Clear();

        pGuildBadgesSlot.gameObject.SetActive(true);
        var count = 0;

        if (guildBadges != null)
            foreach (DGuildBadge item in guildBadges)
            {
                if (item != null)
                {
                    GUI_ItemDisplaySlot slot = Instantiate(pGuildBadgesSlot, go_badges.transform);
                    slot.SetItem(item, 0, false, false, false, true);
                    Vector3 pos = pGuildBadgesSlot.transform.localPosition;
                    const float spacing = 95f;
                    pos.x = -450f + count * spacing;
                    slot.transform.localPosition = pos;
                    guild_badges.Add(slot);
                    count++;
                }

                if (count >= BADGE_COUNT)
                    break;
            }

        pGuildBadgesSlot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the first entry in badges whose Item equals item by ==, or null when there is none.
    /// </summary>
    GUI_GuildBadge GetBadge(DGuildBadge item)
    {
        if (badges != null)
            foreach (GUI_GuildBadge badge in badges)
            {
                if (badge.Item != null && badge.Item == item)
                {
                    return badge;
                }
            }

        return null;
    }

    #endregion

    #region ABANDON

    /// <summary>
    /// Checks run in order. A Leader who is the only Leader while other members remain is blocked.
    /// Next, any active guild war blocks leaving. Otherwise a confirm popup calls LeaveGuild on
    /// YES. A Leader alone in the guild (membersCount 1) passes the first check.
    /// </summary>
    IEnumerator OnAbandon()
    {
        if (inputEnabled && User.Me.guildData != null)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            if (User.Me.GuildRank == (int)eGuildRank.Leader && User.Me.guildData.membersCount > 1 && GetLeaderCount() == 1)
            {
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Can't leave Guild", "You are the only Leader of the guild! Promote another member to Leader to leave the guild."));
            }
            else if (GuildWarManager.Instance.actualGuildWar_WarInfo != null)
            {
                yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("LEAVE GUILD", "Not allowed during Guild War.");
            }
            else
            {
                yield return GUI_2D.Instance.ShowIE<GUI_OkCancelPopup>("LEAVE GUILD", "Are you sure?", new Action(LeaveGuild), null, "YES", "NO");
            }
        }
    }

    /// <summary>
    /// The server result comes back through GuildManager.LeaveGuildCallback, which OnLeaveGuild
    /// handles.
    /// </summary>
    void LeaveGuild()
    {
        if (User.Me.guildData != null)
            GuildManager.LeaveGuild(User.Me.guildData.id, User.ID);
    }

    void OnGuildInfo()
    {
        if (User.Me.guildData != null)
            GuildManager.GetGuildData(User.Me.guildData.id, true, true, true, null);
    }

    /// <summary>
    /// Counts members whose rank equals Leader. It returns 0 without a member list, so the
    /// sole-leader check in OnAbandon does not block.
    /// </summary>
    int GetLeaderCount()
    {
        int l = 0;

        if (User.Me.guildData != null && User.Me.guildData.members != null)
        {
            for (int i = 0; i < User.Me.guildData.members.Count; i++)
            {
                if (User.Me.guildData.members[i].GuildRank == (int)eGuildRank.Leader)
                    l++;
            }
        }

        return l;
    }
    #endregion

    #region MEMBERS

    /// <summary>
    /// Old rows are destroyed and the member list is rebuilt.
    /// </summary>
    void RefreshMemberList()
    {
        for (int i = 0; i < guildMembers.Count; i++)
            Destroy(guildMembers[i].gameObject);

        guildMembers.Clear();

        if (User.Me.guildData != null && User.Me.guildData.members != null)
        {
            int tmp = 0;
            // Sorts the shared guildData.members list in place: highest prestige points first,
            // ties broken by ascending GuildRank value. The index given to Init is the position
            // after this sort.
            User.Me.guildData.members.Sort((m1, m2) =>
            {
                tmp = m2.Inventory.Get(eItemID.prestigePoint).CompareTo(m1.Inventory.Get(eItemID.prestigePoint));
                return (tmp == 0) ? m1.GuildRank.CompareTo(m2.GuildRank) : tmp;
            });

            GUI_GuildMemberInfo memberInfo;
            var rowCounter = 0;
            var firstRowHeight = 180f;

            for (int i = 0; i < User.Me.guildData.members.Count; i++)
            {
                if (User.Me.guildData.members[i] != null)
                {
                    memberInfo = Instantiate(go_memberInfoPrefab, go_members.transform);
                    memberInfo.transform.localScale = V3.one;
                    // The first row is at y 180 and each following row is 55 lower, so the fourth
                    // row is at 15.
                    memberInfo.transform.localPosition = new Vector3(0f, firstRowHeight - rowCounter * ROW_HEIGHT, 0f);
                    memberInfo.gameObject.SetActive(true);
                    memberInfo.Init(User.Me.guildData.members[i], User.Me.guildData, i);
                    guildMembers.Add(memberInfo);

                    rowCounter += 1;
                }
            }

            // Uses go_members' current local y. At y 0 with 20 rows, 0 + 1100 - 530 = 570. Short
            // lists that give less than minContainerPos are clamped to it.
            scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, -go_members.transform.localPosition.y + rowCounter * ROW_HEIGHT - 530f);

            // The template stays hidden; the clones were activated one by one above.
            go_memberInfoPrefab.gameObject.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// Does nothing if the event was cleared before the tap; otherwise it cross-fades and opens the
    /// event screen for that event ID.
    /// </summary>
    IEnumerator OnGuildWarEvent()
    {
        if(GuildWarEventManager.Instance.actualGuildWarEvent != null)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            yield return GUI_CrossFader.Show();
            yield return GUI_2D.Instance.ShowIE<GUI_GuildWarEvent>(GuildWarEventManager.Instance.actualGuildWarEvent.ID);
        }
    }

    IEnumerator OnShowAllBadges()
    {
        yield return GUI_2D.Instance.ShowIE<GUI_Guild_BadgesPopup>(User.Me.guildData);
    }
}

/// <summary>
/// Guild store tab listing guild inventory items and the guild's cash against its limit.
/// </summary>
public class GUI_MyGuild_StorePage : GUI_TabPage
{
    public TextMesh lbl_cash;
    public Transform btn_transfer;

    public GUI_ItemList_Component_Slot slot;

    public override IEnumerator Show(params object[] values)
    {
        // Only these three categories appear in the guild store list.
        var possibleItems = new HashSet<eItemCategory>(new eItemCategoryComparer())
        {
            eItemCategory.guildGeneralItem,
            eItemCategory.guildWarItem,
            eItemCategory.guildWarBuildingActiveItem
        };

        //From guild inventory
        var list = slot.itemListComp;
        list.Init(possibleItems);

        // Refreshes with cached inventory now and again when GetUsersGuildInventory calls
        // OnGuildInventoryArrived.
        Refresh();

        GuildManager.GetUsersGuildInventory(OnGuildInventoryArrived);

        yield return base.Show(values);
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_transfer)
            {
                GUI_2D.Instance.StartCoroutine(OnTransfer());
            }
        }
    }

    public override void Refresh()
    {
        base.Refresh();

        // Shows guild coins against GuildManager.GetCashLimit, for example "9,000 / 10,000".
        lbl_cash.SetText(Util.FormatCash(User.Me.guildData.Inventory.Get(eItemID.coin))
            + " / " + Util.FormatCash(GuildManager.GetCashLimit()), eFont.Font1, true, true);

        if (slot != null)
            slot.itemListComp.Refresh();
    }

    /// <summary>
    /// The player's own coins are checked first, then the guild cap. For example, a player with 50
    /// coins and a guild at 9,000 of 10,000 gets the donate popup, while a guild at 10,000 gets the
    /// limit error.
    /// </summary>
    IEnumerator OnTransfer()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        if (User.Me.Inventory.Get(eItemID.coin) > 0)
        {
            int maxGuildCash = GuildManager.GetCashLimit();
            int guildCash = User.Me.guildData.Inventory.Get(eItemID.coin);

            if (guildCash >= maxGuildCash)
            {
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("ERROR", "Your Guild has reached the maximum cash limit!"));
            }
            else
            {
                yield return GUI_2D.Instance.ShowIE<GUI_MyGuild_DonateCashPopup>(new DItem(eItemID.coin));
            }
        }
        else
        {
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("ERROR", "You don't have enough cash to transfer!"));
        }
    }

    IEnumerator OnGuildInventoryArrived(params object[] p)
    {
        Refresh();
        yield return null;
    }
}
