/*
 * Drives the quest screen, which has three tabs: tutorial, daily and limited-time. Show calls
 * Refresh, and Refresh rebuilds the panels for the remembered tab through InitQuests and updates
 * each tab's open-quest count. Update sends tab taps back into InitQuests and redraws the
 * countdown to local midnight every frame. InitQuests deletes the previous panels, clones one
 * panel per quest from a hidden template, stacks them down the scroll list and sets how far the
 * list can scroll. OnClose sets inputEnabled to false, so later taps are ignored while the screen
 * closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections.Generic;

public class GUI_Quests : GUI_Base
{
    // animation
    public GameObject go_anim;

    // buttons
    public Transform btnClose;
    [Header("Tutorial")]
    public Transform btnTutorial;
    public TextMesh lbl_available_tutorial;
    public GameObject goTutorialSelected;
    public GameObject goTutorialClaimBadge;
    public TextMesh lblTutorialClaimBadge;
    [Header("Daily")]
    public Transform btnDaily;
    public TextMesh lbl_time_daily;
    public TextMesh lbl_available_daily;
    public GameObject goDailySelected;
    public GameObject goDailyClaimBadge;
    public TextMesh lblDailyClaimBadge;
    [Header("Limited")]
    public Transform btnLimited;
    public TextMesh lbl_available_limited;
    public GameObject goLimitedSelected;
    public GameObject goLimitedClaimBadge;
    public TextMesh lblLimitedClaimBadge;

    public GUI_ScrollList_Simple scrollList;
    
    public GUI_QuestPanel pQuestPanel;
    public GUI_QuestPanel pQuestPanelLimited;

    /// <summary>
    /// Holds the panels cloned by the last InitQuests call. They are destroyed and the list is
    /// cleared at the start of each rebuild.
    /// </summary>
    [NonSerialized]
    public List<GUI_QuestPanel> questPanels = new List<GUI_QuestPanel>();
    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        gameObject.SetActive(true);
        // Registers OnClose as the close handler, so any close route runs the same guarded close
        // sequence.
        OnCloseAction = OnClose;
        Refresh();
        // These two panels are only templates for cloning, so they stay hidden.
        pQuestPanel.gameObject.SetActive(false);
        pQuestPanelLimited.gameObject.SetActive(false);
        yield return base.Show();
        // Tutorial steps 1 and 6 of the quest tutorial are requested after the show animation has
        // finished.
        MenuTutorial.Show(MenuTutorial.eID.quest, 1, false);
        MenuTutorial.Show(MenuTutorial.eID.quest, 6, false);
        // Keeps the coroutine running until the screen is hidden, so a caller that waits on Show
        // resumes only after the close.
        while (isShown)
        {            
            yield return 0;
        }
    }
    protected override void Update()
    {
        base.Update();
        // Taps are handled only while inputEnabled is true. Once OnClose clears it, repeated taps
        // cannot start a second close.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btnClose)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
            else if (GUI_2D.Instance.tappedObject == btnTutorial)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                InitQuests(0);
            }
            else if (GUI_2D.Instance.tappedObject == btnDaily)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                InitQuests(1);
            }
            else if (GUI_2D.Instance.tappedObject == btnLimited)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                InitQuests(2);
            }
        }

        // The countdown runs every frame, even when input is disabled.
        DateTime now = ServerCommunication.Instance.GetServerTime().ToLocalTime();
        // Shows the time left until local midnight. For example, at 14:30:15 the label reads
        // 09:29:44.
        lbl_time_daily.text = (23 - now.Hour).ToString("00") + ":" + (59 - now.Minute).ToString("00") + ":" + (59 - now.Second).ToString("00");
    }

    #region SHOW/HIDE ANIMATIONS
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
        yield return GUIAnimation.PlayHideAnim_TOP(go_anim);
    }
    #endregion

    /// <summary>
    /// Remembers the selected tab (0 tutorial, 1 daily, 2 limited). It starts at 0, so the first
    /// Refresh opens the tutorial tab.
    /// </summary>
    int btnIdx;
    public void Refresh()
    {
        // Rebuilds the current tab first. The counts below are separate from the claim badges that
        // InitQuests sets.
        InitQuests(btnIdx);
        int avaiableCount = 0;
        List<Quest> tutorialQuests = QuestSystem.GetTutorialQuests();
        if (tutorialQuests != null)
        {
            foreach (Quest q in tutorialQuests)
            {
                // Counts quests that are neither claimed nor completed, and skips null entries.
                if (q != null && !q.IsClaimed() && !q.IsCompleted())
                {
                    avaiableCount++;
                }
            }
        }
        lbl_available_tutorial.SetText("" + avaiableCount);

        avaiableCount = 0;
        List<Quest> dailyQuests = QuestSystem.GetDailyQuests();
        if (dailyQuests != null)
        {
            foreach (Quest q in dailyQuests)
            {
                if (q != null && !q.IsClaimed() && !q.IsCompleted())
                {
                    avaiableCount++;
                }
            }
        }
        lbl_available_daily.SetText("" + avaiableCount);

        avaiableCount = 0;
        List<Quest> limitedQuests = QuestSystem.GetLimitedTimeQuests();
        if (limitedQuests != null)
        {
            foreach (Quest q in limitedQuests)
            {
                if (q != null && !q.IsClaimed() && !q.IsCompleted())
                {
                    avaiableCount++;
                }
            }
        }
        lbl_available_limited.SetText("" + avaiableCount);
        MenuTutorial.Show(MenuTutorial.eID.quest, 2, false);
    }

    public void InitQuests(int btnIdx)
    {
        this.btnIdx = btnIdx;
        goTutorialSelected.SetActive(btnIdx == 0);
        goDailySelected.SetActive(btnIdx == 1);
        goLimitedSelected.SetActive(btnIdx == 2);
        // Old panels must be destroyed before the new ones are added. Otherwise they would stay in
        // the container under the new list.
        for (int i = 0; i < questPanels.Count; i++)
        {
            Destroy(questPanels[i].gameObject);
        }
        questPanels.Clear();

        List<Quest> quests = QuestSystem.GetAllActiveQuests();
        switch (btnIdx)
        {
            case 0:
                quests = QuestSystem.GetTutorialQuests();
                break;
            case 1:
                quests = QuestSystem.GetDailyQuests();
                break;
            case 2:
                quests = QuestSystem.GetLimitedTimeQuests();
                break;
        }
        // Picks the eligible quest (active, unclaimed, in time, not completed) with the highest
        // Progress. On a tie the earlier quest stays chosen.
        Quest doubleClaimableQuest = null;
        foreach (Quest quest in quests)
        {
            if (quest.IsActive() && !quest.IsClaimed() && quest.IsInTime() && !quest.IsCompleted())
            {
                if(doubleClaimableQuest == null)
                {
                    doubleClaimableQuest = quest;
                }
                if(doubleClaimableQuest.Progress < quest.Progress)
                {
                    doubleClaimableQuest = quest;
                }
            }
        }

        float questPanelHeight = 0;

        if (quests != null)
        {
            int idx = 0;
            foreach (Quest quest in quests)
            {
                // The limited tab uses its own panel template. The other tabs use pQuestPanel.
                GUI_QuestPanel pPanel = Instantiate(btnIdx == 2 ? pQuestPanelLimited : pQuestPanel, scrollList.container);
                pPanel.gameObject.SetActive(true);
                // x and z come from the pQuestPanel template. y is the total height of the panels
                // placed so far, so the panels stack downward without gaps.
                Vector3 pos = pQuestPanel.transform.localPosition;
                pos.y = -questPanelHeight;
                pPanel.transform.localPosition = pos;
                // Panels are numbered from 1.
                pPanel.SetIndex(idx + 1);
                // Only the chosen quest can get the extra flag, and only once its Progress is at
                // least 0.80.
                pPanel.Refresh(quest, (quest == doubleClaimableQuest && quest.Progress >= 0.80f && !quest.IsClaimed()) );
                questPanelHeight += pPanel.GetHeight();

                questPanels.Add(pPanel);
                ++idx;
            }
        }
        pQuestPanel.gameObject.SetActive(false);

        // Scroll limit = content height minus the collider's visible height, plus a 20-unit
        // margin. For example, min 0, content 600 and view 400 give 220.
        scrollList.maxContainerPos = scrollList.minContainerPos + questPanelHeight - scrollList.GetComponent<BoxCollider2D>().size.y + 20;
        // When the content fits inside the view, the limit is clamped to minContainerPos, so the
        // list does not scroll.
        scrollList.maxContainerPos = Mathf.Max(scrollList.maxContainerPos, scrollList.minContainerPos);

        //SHOW BADGES
        int badgeCount = 0;
        // Badges count not-claimed quests for each type through QuestSystem. This is a separate
        // source from the tab counts in Refresh.
        badgeCount = QuestSystem.GetAllNotClaimedQuests(Quest.eType.tutorial).Count;
        goTutorialClaimBadge.SetActive(badgeCount > 0);
        lblTutorialClaimBadge.SetText(Util.FormatCash(badgeCount, false));
        badgeCount = QuestSystem.GetAllNotClaimedQuests(Quest.eType.daily).Count;
        goDailyClaimBadge.SetActive(badgeCount > 0);
        lblDailyClaimBadge.SetText(Util.FormatCash(badgeCount, false));
        badgeCount = QuestSystem.GetAllNotClaimedQuests(Quest.eType.limited).Count;
        goLimitedClaimBadge.SetActive(badgeCount > 0);
        lblLimitedClaimBadge.SetText(Util.FormatCash(badgeCount, false));
    }
    IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            // Closes the menu highlight first and then this screen, waiting for each to finish.
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            yield return GUI_2D.Instance.CloseIE<GUI_Quests>();
        }
    }
}
