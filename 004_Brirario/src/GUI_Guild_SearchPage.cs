/*
 * Searches guilds by name or tag with server-side sorting and shows up to 50 result rows. The
 * search text comes from the touchscreen keyboard. Tapping a sort column again flips its
 * direction, while tapping a new column resets the direction to that column's default. Every reply
 * replaces all existing rows. isSearchStarted blocks concurrent requests and is cleared by the
 * reply handler and by OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Guild_SearchPage : GUI_TabPage
{
    private const int ROW_COUNT = 50;
    private const float ROW_HEIGHT = 55f;
    private const string ORDER_BY_NAME = "guildName";
    private const string ORDER_BY_PRESTIGE = "prestige";
    private const string ORDER_BY_MEMBERS = "membercount";
    private const string ORDER_BY_TAG = "guildAbbrev";

    public TextMesh lbl_guildName;
    public Transform btn_inputField;
    public Transform btn_clear;
    public Transform btn_search;
    public Transform btn_name;
    public Transform btn_prestige;
    public Transform btn_members;
    public Transform btn_tag;
    public Transform btn_next;
    public Transform btn_prev;
    public GUI_ScrollList_Simple scrollList;
    public GUI_GuildInfoRow guildInfoPrefab;
    public GameObject[] orderArrows;

    /// <summary>
    /// Sent as order direction 1 when true and 0 otherwise.
    /// </summary>
    private bool asc;
    private int _startIdx;
    private TouchScreenKeyboard tskb;
    private bool isSearchStarted;
    /// <summary>
    /// Placeholder shown after clearing; the next Search overwrites it with the search text.
    /// </summary>
    private string defaultText = "Type guild name or tag";
    private List<GUI_GuildInfoRow> guildInfos = new List<GUI_GuildInfoRow>();

    private eOrderBy orderBy = eOrderBy.prestige;
    private string searchString = string.Empty;

    /// <summary>
    /// The member order matters: UpdateSearchOptions derives an arrow index from each value's
    /// number.
    /// </summary>
    private enum eOrderBy
    {
        tag,
        name,
        prestige,
        members,
    }

    public override IEnumerator Show(params object[] values)
    {
        UpdateSearchOptions();
        guildInfoPrefab.gameObject.SetActive(false);

        Search();

        yield return base.Show(values);
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_inputField)
            {
                GUI_2D.Instance.StartCoroutine(OnSearch());
            }
            else if (GUI_2D.Instance.tappedObject == btn_clear)
            {
                OnClear();
            }
            else if (GUI_2D.Instance.tappedObject == btn_search)
            {
                Search();
            }
            else if (GUI_2D.Instance.tappedObject == btn_tag)
            {
                // Tapping the active column flips the direction, and a new column starts with asc
                // true. Prestige is the exception and starts with asc false.
                asc = orderBy == eOrderBy.tag ? !asc : true;
                orderBy = eOrderBy.tag;
                _startIdx = 0;
                UpdateSearchOptions();
                Search();
            }
            else if (GUI_2D.Instance.tappedObject == btn_name)
            {
                asc = orderBy == eOrderBy.name ? !asc : true;
                orderBy = eOrderBy.name;
                _startIdx = 0;
                UpdateSearchOptions();
                Search();
            }
            else if (GUI_2D.Instance.tappedObject == btn_prestige)
            {
                asc = orderBy == eOrderBy.prestige ? !asc : false;
                orderBy = eOrderBy.prestige;
                _startIdx = 0;
                UpdateSearchOptions();
                Search();
            }
            else if (GUI_2D.Instance.tappedObject == btn_members)
            {
                asc = orderBy == eOrderBy.members ? !asc : true;
                orderBy = eOrderBy.members;
                _startIdx = 0;
                UpdateSearchOptions();
                Search();
            }
        }
    }

    private void UpdateSearchOptions()
    {
        for (int i = 0; i < orderArrows.Length; i++)
        {
            // Arrows come in pairs per column, asc then not-asc. For example, prestige (2) with
            // asc false lights index 2*2+1 = 5, and tag with asc true lights index 0.
            orderArrows[i].SetActive((int)orderBy * 2 + (asc ? 0 : 1) == i);
        }
    }

    private void OnClear()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        searchString = string.Empty;
        // Clearing does not start a search; the placeholder stays until the next search.
        lbl_guildName.SetText(defaultText);
    }

    private IEnumerator OnSearch()
    {
        InputFixHandler.DisableTouchFix();
        yield return 0;
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        tskb = TouchScreenKeyboard.Open(searchString, TouchScreenKeyboardType.ASCIICapable);
        while (tskb.active)
        {
            yield return 0;
        }
        InputFixHandler.EnableTouchFix();

        if (!tskb.wasCanceled)
        {
            // The raw text is stored and searched at once, without trimming.
            searchString = tskb.text;
            Search();
        }
    }

    private void Search()
    {
        // A request made while another is pending is skipped. Sort changes made meanwhile still
        // apply to the next Search.
        if (isSearchStarted || searchString == null)
        {
            return;
        }
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        isSearchStarted = true;
        // An empty search string shows an empty label, not the placeholder.
        lbl_guildName.SetText(searchString.ToUpper());
        //Parameters (searchString, startIdx, count, offset, orderBy, orderDir)
        GuildManager.SearchForGuild(searchString, _startIdx, ROW_COUNT, 0, orderBy == eOrderBy.tag ? ORDER_BY_TAG :
            orderBy == eOrderBy.prestige ? ORDER_BY_PRESTIGE :
            orderBy == eOrderBy.members ? ORDER_BY_MEMBERS : ORDER_BY_NAME, asc ? 1 : 0);
    }

    private void OnEnable()
    {
        GuildManager.SearchGuildFinishedCallback -= OnSearchGuildFinished;
        GuildManager.SearchGuildFinishedCallback += OnSearchGuildFinished;
    }

    private void OnDisable()
    {
        GuildManager.SearchGuildFinishedCallback -= OnSearchGuildFinished;
        // Clearing the flag lets a search start after re-enabling, even though the pending reply
        // will no longer reach this handler.
        isSearchStarted = false;
    }

    private void OnSearchGuildFinished()
    {
        // Every reply replaces the whole list instead of appending to it.
        for (int i = 0; i < guildInfos.Count; i++)
        {
            Destroy(guildInfos[i].gameObject);
        }
        guildInfos.Clear();

        if (GuildManager.searchGuilds != null)
        {
            GUI_GuildInfoRow newRow;
            int count = 0;
            float baseY = 200f;

            for (int i = 0; i < GuildManager.searchGuilds.Count; i++)
            {
                if (GuildManager.searchGuilds[i] != null)
                {
                    newRow = Instantiate<GUI_GuildInfoRow>(guildInfoPrefab, scrollList.container);
                    newRow.transform.localScale = V3.one;
                    // Rows stack down from y 200 in 55-unit steps.
                    newRow.transform.localPosition = new Vector3(0f, (baseY - count * ROW_HEIGHT), 0f);
                    newRow.gameObject.SetActive(true);
                    newRow.Init(GuildManager.searchGuilds[i], 0);
                    guildInfos.Add(newRow);
                    count++;
                }
            }
            // 50 rows give 50*55-450 = 2300; short lists fall back to minContainerPos.
            scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, count * ROW_HEIGHT - 450f);

            Vector3 p0 = scrollList.container.localPosition;
            // The container goes back to y 0, so new results always start from the same scroll
            // position.
            p0.y = 0f;
            scrollList.container.localPosition = p0;

            guildInfoPrefab.gameObject.SetActive(false);
        }
        isSearchStarted = false;
    }
}
