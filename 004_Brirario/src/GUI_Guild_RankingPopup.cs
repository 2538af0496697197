/*
 * Guild leaderboard popup with two tabs, both sorted by prestige. Top Guilds loads 20 rows per
 * request, with the next page loaded as the list is scrolled near its end. My Guild shows a 9-row
 * window around the player's guild. Only one search runs at a time, guarded by isSearchStarted.
 * Each reply appends rows and advances _startIdx. If the tab changes while a request is pending,
 * _staleReply makes the handler discard that reply and search again with the new parameters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class GUI_Guild_RankingPopup : GUI_Base
{
    private const int ROW_COUNT = 20;
    private const float ROW_HEIGHT = 55f;

    public Transform btn_close;
    public GameObject go_anim;
    public Transform btn_topGuilds;
    public Transform btn_myGuild;
    public GameObject go_topGuildsSelected;
    public GameObject go_myGuildSelected;
    public GameObject go_myGuildLocked;
    public GUI_ScrollList_Simple scrollList;
    public GUI_GuildInfoRow guildInfoPrefab;

    /// <summary>
    /// Offset of the next row to request; each reply advances it by the number of entries returned.
    /// </summary>
    private int _startIdx;
    private bool hasMore;
    private bool _myGuild;
    private bool isSearchStarted;
    /// <summary>
    /// Set when the tab changes while a request is in flight, so the pending reply is thrown away
    /// and the search is reissued.
    /// </summary>
    private bool _staleReply;
    private List<GUI_GuildInfoRow> guildInfos = new List<GUI_GuildInfoRow>();
    /// <summary>
    /// Number of rows placed so far; it sets each new row's y position and the scroll limit.
    /// </summary>
    private int count;
    /// <summary>
    /// Rows per request: 20 on the top tab and 9 on the my-guild tab.
    /// </summary>
    private int _count = ROW_COUNT;
    private float baseY = 235f;

    public override IEnumerator Show(params object[] values)
    {
        OnCloseAction = OnClose;

        Init();

        yield return base.Show(values);
    }

    private void Init()
    {
        guildInfoPrefab.gameObject.SetActive(false);

        // The lock overlay is shown when the player has no guild, and the my-guild tab then
        // ignores taps.
        go_myGuildLocked.SetActive(!User.IsInGuild);

        UpdateButtons();

        Search();
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
            else if (GUI_2D.Instance.tappedObject == btn_topGuilds)
            {
                if (_myGuild)
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    _myGuild = false;
                    UpdateButtons();
                    _startIdx = 0;
                    _count = ROW_COUNT;
                    Clear();
                    hasMore = false;
                    // If a request is still pending, the Search below returns at once. The stale
                    // flag then makes OnSearchGuildFinished run it again with these reset values.
                    _staleReply = isSearchStarted;
                    Search();
                }
            }
            else if (GUI_2D.Instance.tappedObject == btn_myGuild)
            {
                if (!_myGuild && User.IsInGuild)
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    _myGuild = true;
                    UpdateButtons();
                    // The window starts 5 above the player's position: position 12 requests 9 rows
                    // from offset 7, and position 3 clamps to offset 0.
                    _startIdx = Mathf.Max(0, User.Me.guildData.position - 5);
                    _count = 9;
                    Clear();
                    hasMore = false;
                    _staleReply = isSearchStarted;
                    Search();
                }
            }
        }

        if (hasMore && !isSearchStarted)
        {
            // Endless scrolling: once the container is within 325 units of maxContainerPos, the
            // next page is requested.
            if (scrollList.container.position.y > scrollList.maxContainerPos - 325f)
            {
                Search();
            }
        }
    }

    private void UpdateButtons()
    {
        go_topGuildsSelected.SetActive(!_myGuild);
        go_myGuildSelected.SetActive(_myGuild);
    }

    private void Search()
    {
        if (isSearchStarted)
        {
            return;
        }
        isSearchStarted = true;
        //Parameters (searchString, startIdx, count, offset, orderBy, orderDir)
        GuildManager.SearchForGuild(string.Empty, _startIdx, _count, 0, "prestige", 0);
    }

    private void OnEnable()
    {
        GuildManager.SearchGuildFinishedCallback -= OnSearchGuildFinished;
        GuildManager.SearchGuildFinishedCallback += OnSearchGuildFinished;
    }

    private void OnDisable()
    {
        GuildManager.SearchGuildFinishedCallback -= OnSearchGuildFinished;
    }

    private void OnSearchGuildFinished()
    {
        if (_staleReply)
        {
            _staleReply = false;
            isSearchStarted = false;
            // The reissued search uses the _startIdx and _count that the tab handler already
            // reset.
            Search();
            return;
        }
        if (GuildManager.searchGuilds != null)
        {
            for (int i = 0; i < GuildManager.searchGuilds.Count; i++)
            {
                if (GuildManager.searchGuilds[i] != null)
                {
                    AddGuildInfoRow(GuildManager.searchGuilds[i]);
                }
            }
            scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, count * ROW_HEIGHT - 520f);

            // Advances by the full reply count, including null entries that were skipped.
            _startIdx += GuildManager.searchGuilds.Count;
            // Only a full page of 20 on the top tab means more rows may exist. A shorter page, or
            // the 9-row my-guild window, stops further loading.
            hasMore = GuildManager.searchGuilds.Count == ROW_COUNT && !_myGuild;
        }
        // If searchGuilds is null, only this flag is cleared, and hasMore keeps its previous
        // value.
        isSearchStarted = false;
    }

    private void Clear()
    {
        for (int i = 0; i < guildInfos.Count; i++)
        {
            Destroy(guildInfos[i].gameObject);
        }
        guildInfos.Clear();
        count = 0;
        // The limit is reset to 0, and the next added row recomputes it from minContainerPos.
        scrollList.maxContainerPos = 0;
    }

    private void AddGuildInfoRow(Guild guild)
    {
        var item = Instantiate<GUI_GuildInfoRow>(guildInfoPrefab, scrollList.container);
        item.transform.localScale = V3.one;
        // Rows stack downward from y 235 in 55-unit steps: row 0 sits at 235 and row 3 at 70.
        item.transform.localPosition = new Vector3(0f, (baseY - count * ROW_HEIGHT), 0f);
        item.gameObject.SetActive(true);
        item.Init(guild, guild.position);
        guildInfos.Add(item);

        count++;
        // Scroll limit: 20 rows give 20*55-520 = 580, while 9 rows give -25, so minContainerPos is
        // used.
        scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, count * ROW_HEIGHT - 520f);
    }

    private IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

            yield return GUI_2D.Instance.CloseIE((GUI_Base)this);
        }
    }
}
