/*
 * Runs the daily bonus pop-up. Show first increments DailyBonus.actDay, then reads whether today's
 * bonus was already claimed and which bonus applies. From that it chooses the text block, the
 * close action, the entrance animation and the cards; the coroutine then waits until the pop-up is
 * hidden. Claiming, by the claim button or by closing while an unclaimed bonus is available, moves
 * the daily bonus forward, marks it claimed, grants the reward, closes the pop-up and refreshes
 * the top bar badges.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls the daily bonus pop-up
/// </summary>
public class GUI_DailyBonus : GUI_Base
{
    public GameObject go_anim;
    public Animation animShow;

    public Transform btn_claim;
    public Transform btn_close;
    public Transform btn_closeNoMore;

    // text stuff
    public GameObject goRewardAvailable;
    public GameObject goRewardTaken;
    public GameObject goRewardNoMore;

    public List<GUI_DailyBonusItem> dailyItems;
    private bool isClaimed;
    /// <summary>
    /// Null when there is no bonus for the current day; the "no more" text is then shown.
    /// </summary>
    private DailyBonus actualDailyBonus;

    #region Unity
    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);

        // increase the actDay first;
        DailyBonus.actDay++;

        int actualDay = DailyBonus.GetActualDay();
        isClaimed = DailyBonus.isActualBonusClaimed;
        actualDailyBonus = DailyBonus.GetDailyBonus(actualDay);
        // Closing while an unclaimed bonus is available claims it, so the reward cannot be skipped
        // by closing.
        if (!isClaimed && actualDailyBonus != null)
            OnCloseAction = OnClaimed;
        else
            OnCloseAction = OnClose;

        goRewardAvailable.SetActive(!isClaimed && actualDailyBonus != null);
        goRewardTaken.SetActive(isClaimed && actualDailyBonus != null);
        goRewardNoMore.SetActive(actualDailyBonus == null);

        InitCards();

        yield return base.Show();

        // Keeps the Show coroutine alive until the pop-up is hidden.
        while (isShown)
            yield return 0;
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_claim)
            {
                GUI_2D.Instance.StartCoroutine(OnClaimed());
            }
            if (GUI_2D.Instance.tappedObject == btn_close || GUI_2D.Instance.tappedObject == btn_closeNoMore)
            {
                GUI_2D.Instance.StartCoroutine(OnCloseAction());
            }
        }
    }
    #endregion

    #region Methods
    private void InitCards()
    {
        // Set when a card other than the first shows a special day; the last card then shows its
        // own day instead of the next special bonus.
        bool shouldDisableRest = false;
        int actualDay = DailyBonus.GetActualDay();

        for (int i = 0; i < dailyItems.Count; i++)
        {
            // Card i shows the day actualDay + i. With five cards starting on day 3, cards 0–3
            // show days 3–6, and card 4 shows the next special bonus from day 7 unless one of days
            // 4–6 was special.
            if (i == dailyItems.Count - 1 && !shouldDisableRest)
            {
                DailyBonus dailyBonus = DailyBonus.GetNextSpecialDailyBonus(actualDay);
                if (dailyBonus == null)
                {
                    dailyBonus = DailyBonus.GetDailyBonus(actualDay);
                }
                dailyItems[i].Init(i, dailyBonus);
            }
            else
            {
                DailyBonus dailyBonus = DailyBonus.GetDailyBonus(actualDay);

                //If I am not the first item, displaying a special item and the last item hasn't been initialized yet.
                if (i > 0 && dailyBonus != null && dailyBonus.IsSpecialDay)
                {
                    shouldDisableRest = true;
                }

                dailyItems[i].Init(i, dailyBonus);
            }
            actualDay++;
        }
    }
    #endregion

    #region IEnumerators

    private IEnumerator OnClaimed()
    {
        // inputEnabled is cleared first, so repeated taps during the close cannot claim twice.
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            // The bonus is read before ChangeActualDailyBonus, so the reward granted is the one
            // for the day being claimed.
            DailyBonus dailyBonus = DailyBonus.GetDailyBonus(DailyBonus.GetActualDay());
            // increase actual day
            DailyBonus.ChangeActualDailyBonus();
            // mark as claimed
            DailyBonus.isActualBonusClaimed = true;
            DReward reward = dailyBonus.GetReward();
            User.Me.Inventory.AddReward(reward, 0, 0, User.Me.Inventory.OnAddRewardSuccess, User.Me.Inventory.OnAddRewardFailed , eRewardType.DailyBonus);
            yield return GUI_2D.Instance.CloseIE<GUI_DailyBonus>();
            if (GUI_2D.Instance.guiTopBar != null)
                GUI_2D.Instance.guiTopBar.RefreshBadges();
        }
    }

    private IEnumerator OnClose()
    {
        yield return GUI_2D.Instance.CloseIE<GUI_DailyBonus>();
        if (GUI_2D.Instance.guiTopBar != null)
            GUI_2D.Instance.guiTopBar.RefreshBadges();
    }
    #endregion

    #region IPopupBase

    public override void PrepareShowAnim()
    {
    }

    public override IEnumerator PlayShowAnim()
    {
        // Follows the same rule as the text blocks: the dedicated clip plays only when an
        // unclaimed bonus is available.
        if (!isClaimed && actualDailyBonus != null)
        {
            float len = animShow.GetClip("GUI_Daily_Bonus").length;
            animShow.Play("GUI_Daily_Bonus");
            yield return new WaitForSeconds(len);
        }
        else
            yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
        yield break;
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayHideAnim_TOP(go_anim);
        yield break;
    }
    #endregion
}
