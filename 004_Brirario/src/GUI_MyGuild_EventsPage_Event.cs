/*
 * Renders one guild-war event as a panel and handles its enter, reminder and results buttons. Init
 * picks the visible state group from the event's active and finished flags and its status, and
 * fills name, icons, rank, points and times. Update dispatches taps and, once a second, hides the
 * reminder button when the start is under 15 minutes away by server time. Showing results
 * subscribes to the manager's result and failure events, opens a waiting popup and sends the
 * request; whichever handler fires first unsubscribes both and closes the popup.
 */
using System;
using System.Collections;
using Brirario.Game.NotificationManaging;
using UnityEngine;

public class GUI_MyGuild_EventsPage_Event : MonoBehaviour
{
	public TextMesh lbl_name;

	[Header("Event")]
	public GameObject go_state_not_joined;
	public GameObject go_state_joined;
	public TextMesh lbl_current_rank;
	public TextMesh lbl_warpoint;
	public ZZSprite zz_war_icon;
	public ZZSprite zz_building_icon;
	public TextMesh lbl_scoreType;

	[Header("Active")]
	public GameObject go_active;
	public TextMesh lbl_active_endtime;
	public Transform btn_enter;

	[Header("Waiting to finish")]
	public GameObject go_waitingToFinish;
	public TextMesh lbl_finished_endtime;

	[Header("Upcoming")]
	public GameObject go_upcoming;
	public TextMesh lbl_upcoming_starttime;
	public TextMesh lbl_upcoming_duration;
	public Transform btn_notification;
	public GameObject go_pipe;

	[Header("Finished")]
	public GameObject go_finished;
	public Transform btn_show_results;

	private GuildWarEvent_EventInfo eventInfo;

	/// <summary>
	/// True only for an event that is active and not finished; set by Init.
	/// </summary>
	[NonSerialized]
	public bool isActiveEvent;

	public GuildWarEvent_EventInfo EventInfo
	{
		get { return this.eventInfo; }
	}

	/// <summary>
	/// Real time of the next reminder check; -1 makes the first Update check at once, and
	/// float.MaxValue stops checks once the button is hidden.
	/// </summary>
	private float _nextNotiUpdate = -1f;

	public void Init(GuildWarEvent_EventInfo eventInfo, GuildWarEvent_GuildInfo guildInfo)
	{
		this.eventInfo = eventInfo;

		bool isActive = eventInfo.IsActive();
		bool isFinished = eventInfo.IsFinished();
		
		lbl_name.SetText(eventInfo.Data.Name);
		
		// The joined and not-joined markers show only while the event is active, split by whether
		// the status value is 0.
		go_state_not_joined.SetActive((int)eventInfo.Status == 0 && isActive);
		go_state_joined.SetActive((int)eventInfo.Status != 0 && isActive);

		this.isActiveEvent = isActive && !isFinished;

		go_active.SetActive(this.isActiveEvent);
		go_waitingToFinish.SetActive(eventInfo.Status == eGuildWarEvent_Status.waiting_to_finish);
		// An event that is neither active nor finished counts as upcoming.
		go_upcoming.SetActive(!isActive && !isFinished);
		go_finished.SetActive(isFinished);

		if (zz_war_icon != null)
		{
			zz_war_icon.Set(eventInfo.Data.zzWarSpriteID);
		}

		if (zz_building_icon != null)
		{
			zz_building_icon.Set(eventInfo.Data.zzBuildingSpriteID);
			zz_building_icon.UpdateColor(GuildWarManager.centerColor);
		}

		if (guildInfo != null)
		{
			// A rank of 0 shows "-"; other ranks show with a leading "#".
			lbl_current_rank.SetText(guildInfo.CurrentRank == 0 ? "-" : "#" + Util.FormatCash(guildInfo.CurrentRank, false));
			lbl_warpoint.SetText(Util.FormatCash(guildInfo.WarsPoints, false));
		}
		else
		{
			lbl_current_rank.SetText("-");
			lbl_warpoint.SetText("-");
		}
        
        if(lbl_scoreType != null)
        {
			// Leaderboard type 2 labels the score as wars won; any other type as total war points.
			lbl_scoreType.SetText(GuildWarManager.Instance.GetLeaderboardType() == 2 ? "Wars Won:" : "Total War Points:");
        }

		lbl_upcoming_starttime.SetText(string.Format("Starts {0}", eventInfo.StartDate.ToLocalTime().ToString()));
		// Days truncates, so an event spanning 2 days and 20 hours shows 2.
		lbl_upcoming_duration.SetText(string.Format("Duration: {0} days", (eventInfo.EndDate - eventInfo.StartDate).Days));

		lbl_active_endtime.SetText(string.Format("Ends in {0}", Util.GetFormattedTime5(eventInfo.EndDate.ToLocalTime() - DateTime.Now)));
		lbl_finished_endtime.SetText(string.Format("Ended {0} ago", Util.GetFormattedTime5(DateTime.Now.ToLocalTime() - eventInfo.EndDate.ToLocalTime())));

		// 15 mins away from event begin => hide notification button
		float secondsToStart = (float)(eventInfo.StartDate - ServerCommunication.Instance.GetServerTime()).TotalSeconds;
		// 900 seconds is 15 minutes; closer than that, or already started, the reminder button is
		// hidden, otherwise its check mark shows the stored reminder setting.
		if (secondsToStart < 900f)
		{
			this.btn_notification.gameObject.SetActive(false);
		}
		else
		{
			this.go_pipe.SetActive(NotificationHelper.GetGuildWarSoonNotification(eventInfo.ID));
		}
	}

	private void Update()
	{
		if (GUI_2D.Instance.tappedObject != null)
		{
			if (GUI_2D.Instance.tappedObject == this.btn_enter)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

				GUI_2D.Instance.StartCoroutine(OnEnter());
			}
			else if (GUI_2D.Instance.tappedObject == this.btn_notification)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

				GUI_2D.Instance.StartCoroutine(OnNotification());
			}
			else if (GUI_2D.Instance.tappedObject == this.btn_show_results)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

				GUI_2D.Instance.StartCoroutine(OnShowResults());
			}
		}

		if (Time.realtimeSinceStartup > _nextNotiUpdate && eventInfo != null)
		{
			// Checks at most once a second of real time.
			_nextNotiUpdate = Time.realtimeSinceStartup + 1f; // 1 seconds later

			float secondsToStart = (float)(eventInfo.StartDate - ServerCommunication.Instance.GetServerTime()).TotalSeconds;
			if (secondsToStart < 900f)
			{
				this.btn_notification.gameObject.SetActive(false);
				// Once hidden, the button is not checked again.
				_nextNotiUpdate = float.MaxValue;
			}
		}
	}
    
	private IEnumerator OnEnter()
	{
		yield return GUI_CrossFader.Show();
		yield return GUI_2D.Instance.ShowIE<GUI_GuildWarEvent>(eventInfo.ID);
	}

	private IEnumerator OnNotification()
	{
		if (eventInfo != null)
		{
			// Flips the stored reminder for this event, scheduled from its start date, and mirrors
			// the new state on the check mark.
			bool turnOn = !NotificationHelper.GetGuildWarSoonNotification(eventInfo.ID);
			NotificationHelper.SetGuildWarSoonNotification(eventInfo.ID, eventInfo.StartDate, turnOn);
			go_pipe.SetActive(turnOn);
		}

		yield return 0;
	}

	private IEnumerator OnShowResults()
	{
		// Removing before adding keeps one subscription per handler even if results are requested
		// twice.
		GuildWarEventManager.Instance.OnResultsArrived -= OnResultsArrived;
		GuildWarEventManager.Instance.OnResultsArrived += OnResultsArrived;

		GuildWarEventManager.Instance.OnResultsFailed -= OnResultsFailed;
		GuildWarEventManager.Instance.OnResultsFailed += OnResultsFailed;

		yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

		// The request is sent after the waiting popup has opened; both handlers close that popup.
		GuildWarEventManager.Instance.GuildWarEvent_GetResults(this.eventInfo.ID, User.Me.GuildID);
	}

	private void OnResultsArrived(GuildWarEvent_Results result)
	{
		// Both handlers are removed so only the first outcome is handled.
		GuildWarEventManager.Instance.OnResultsArrived -= OnResultsArrived;
		GuildWarEventManager.Instance.OnResultsFailed -= OnResultsFailed;

		GUI_2D.Instance.StartCoroutine(OnResultsArrived_IE(result));
	}

	private IEnumerator OnResultsArrived_IE(GuildWarEvent_Results result)
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return GUI_2D.Instance.ShowIE<GUI_GuildWarEventResults>(new object[] { eventInfo.ID, result });
	}

	private void OnResultsFailed(int errorCode)
	{
		GuildWarEventManager.Instance.OnResultsArrived -= OnResultsArrived;
		GuildWarEventManager.Instance.OnResultsFailed -= OnResultsFailed;

		GUI_2D.Instance.StartCoroutine(OnResultsFailed_IE(errorCode));
	}

	/// <summary>
	/// A failure only closes the waiting popup; the error code is not shown.
	/// </summary>
	private IEnumerator OnResultsFailed_IE(int errorCode)
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
	}
}
