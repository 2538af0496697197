/*
 * Runs the end-of-event sequence for a guild war event as four pages shown one after another: an
 * event title page, the top guild list, the player's guild rewards and the member list. Show
 * unpacks the arguments, initialises every page with the same message and leaderboard data, and
 * hides them all. It then shows the title page, waits one second and swaps to the top list. After
 * that, each tap on the current page's continue button in Update starts the next SetPage step, and
 * the last button runs OnClose, while Show keeps running until isShown turns false.
 */
using UnityEngine;
using System.Collections;

public class GUI_GuildWarEvent_Finished : GUI_Base
{
    [Header("Pages")]
    public GUI_GuildWarEvent_Finished_Page1 goPage1;
    public GUI_GuildWarEvent_Finished_TopList goTopList;
    public GUI_GuildWarEvent_Finished_MyGuildRewards goMyGuildRewards;
    public GUI_GuildWarEvent_Finished_MyRewards goMyRewards;

    private ServerMessage_GuildWarEventEnded ServerMessage;
    private GuildWarEvent_Data EventDatas;
    private GuildWarEvent_Leaderboard Leaderboard;
    private GuildWarEvent_GuildInfo EventGuildInfo;

    public override IEnumerator Show(params object[] values)
    {
        // ### START => setting up vars.
        ServerMessage = (ServerMessage_GuildWarEventEnded)values[0];
        EventDatas = GuildWarEventDatas.GetDatas((int)values[1]);
        Leaderboard = ((GuildWarEvent_Results)values[2]).LeaderBoard;
        EventGuildInfo = ((GuildWarEvent_Results)values[2]).GuildInfo;

        this.OnCloseAction = new dOnIEnumerator(this.OnClose);
        // ### END => setting up vars.
        goPage1.Init(ServerMessage, EventDatas, Leaderboard);
        goTopList.Init(ServerMessage, EventDatas, Leaderboard);
        goMyGuildRewards.Init(ServerMessage, EventDatas, Leaderboard);
        goMyRewards.Init(ServerMessage, EventDatas, Leaderboard, EventGuildInfo);


        // Every page starts inactive so only the page SetPage shows is visible; each page's Show
        // activates it again.
        goPage1.gameObject.SetActive(false);
        goTopList.gameObject.SetActive(false);
        goMyGuildRewards.gameObject.SetActive(false);
        goMyRewards.gameObject.SetActive(false);

        yield return base.Show(values);
        
        yield return SetPage(0);

        yield return new WaitForSeconds(1.0f);

        yield return SetPage(1);

        while (isShown)
        {
            yield return null;
        }
	}

    protected override void Update()
    {
        base.Update();

        if (inputEnabled && GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == goTopList.btn_continue)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(SetPage(2));
            }
            else if (GUI_2D.Instance.tappedObject == goMyGuildRewards.btn_continue)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(SetPage(3));
            }
            else if (GUI_2D.Instance.tappedObject == goMyRewards.btn_continue)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                // Closing goes through OnCloseAction, which Show points at OnClose, so the member
                // page's reward popup plays before the window closes.
                GUI_2D.Instance.StartCoroutine(OnCloseAction());
            }
        }
    }

	private IEnumerator SetPage(int page)
	{
        // Each step hides the previous page before showing the next one, so the steps expect to
        // run in order from 0 to 3.
        switch (page)
        {
            case 0:
                {
                    yield return goPage1.Show();
                }
                break;

            case 1:
                {
                    yield return goPage1.Hide();
                    yield return goTopList.Show();
                }
                break;

            case 2:
                {
                    yield return goTopList.Hide();
                    yield return goMyGuildRewards.Show();
                }
                break;

            case 3:
                {
                    yield return goMyGuildRewards.Hide();
                    yield return goMyRewards.Show();
                }
                break;
        }
    }

    private IEnumerator OnClose()
    {
        yield return this.goMyRewards.Hide();

        yield return GUI_2D.Instance.CloseIE(this);

        yield break;
    }
}
