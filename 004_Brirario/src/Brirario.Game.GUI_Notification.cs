/*
 * Queues in-game notifications and shows them one at a time as prefabs that slide in from the
 * left. Awake subscribes to guild war events and OnDestroy unsubscribes. Each handler queues an
 * entry through AddNotification, which drops types with no config entry or an unsubscribed topic.
 * The handler shows the queue at once unless a game is in progress. ShowNotifications_IE shows the
 * head entry, removes it and restarts itself until the queue is empty, while isShowing keeps a
 * second run from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirario.Game;
using Brirario.Game.Collections;
using Brirario.Game.NotificationManaging;
using UnityEngine;

public class GUI_Notification : GUI_Base
{
	/// <summary>
	/// Inspector entry mapping a notification type to its subscription topic and the Resources path
	/// of the prefab that shows it.
	/// </summary>
	[Serializable]
	public class NotificationIngame
	{
		public eType NotificationType;

		public eNotificationTopic NotificationTopic;

		[HideInInspector]
		public string resourcePath;
	}

	public class NotificationData
	{
		public eType type { get; set; }

		public int value { get; set; }

		public string reason { get; set; }
	}

	public enum eType
	{
		vip,
		prestige,
		warDeclared,
		warStarts,
		warEnded,
		eventStartSoon
	}

	private bool isShowing;

	/// <summary>
	/// Looked up by type; AddNotification drops a type with no entry here.
	/// </summary>
	public List<NotificationIngame> IngameNotis = new List<NotificationIngame>();

	private List<NotificationData> notis = new List<NotificationData>();

	private List<TimerSaveData> explorerTSDs = new List<TimerSaveData>();

	private List<TimerSaveData> dailyRewardBoxTSDs = new List<TimerSaveData>();

	protected override void Awake()
	{
		base.Awake();
		// Removing each handler before adding it keeps a second Awake from subscribing twice.
		GuildWarEventManager.Instance.OnGuildWarEventMatchMakingStarted -= OnGuildWarEventMatchMakingStarted;
		GuildWarEventManager.Instance.OnGuildWarEventMatchMakingStarted += OnGuildWarEventMatchMakingStarted;
		GuildWarEventManager.Instance.OnActualEventInfoArrived -= OnGuildEventInfoArrived;
		GuildWarEventManager.Instance.OnActualEventInfoArrived += OnGuildEventInfoArrived;
		GuildWarEventManager.Instance.OnGuildWarStarted -= OnGuildWarStarted;
		GuildWarEventManager.Instance.OnGuildWarStarted += OnGuildWarStarted;
		GuildWarEventManager.Instance.OnGuildWarEnded -= OnGuildWarEnded;
		GuildWarEventManager.Instance.OnGuildWarEnded += OnGuildWarEnded;
	}

	private NotificationIngame GetNotificationIngamebyType(eType type)
	{
		// List.Find returns the first entry of that type, or null when none is configured.
		return IngameNotis.Find((NotificationIngame notification) => notification.NotificationType == type);
	}

	/// <summary>
	/// Returns the second queued entry of the given type, or null when fewer than two exist. It
	/// walks a copy of the queue and skips null entries.
	/// </summary>
	private NotificationData GetSecondtNotificationData(eType type)
	{
		int count = 0;
		List<NotificationData> snapshot = new List<NotificationData>(notis);
		foreach (NotificationData data in snapshot)
		{
			if (data != null && data.type == type)
			{
				if (count == 1)
				{
					return data;
				}
				count++;
			}
		}
		return null;
	}

	public void AddNotification(eType _type, int _value, string _reason = "")
	{
		NotificationIngame notificationIngamebyType = GetNotificationIngamebyType(_type);
		if (notificationIngamebyType == null)
		{
			Debug.LogError("Szolj Bencenek: " + _type);
			return;
		}
		if (!NotificationSettings.IsSubscribedToTopic(notificationIngamebyType.NotificationTopic, eNotificationType.Ingame))
		{
			return;
		}
		// The head entry may already be on screen, and its text is set only once when shown. Later
		// values are therefore added to a second queued entry, so AddNotification keeps at most
		// two entries per type.
		NotificationData secondtNotificationData = GetSecondtNotificationData(_type);
		if (secondtNotificationData != null)
		{
			secondtNotificationData.value += _value;
		}
		else
		{
			notis.Add(new NotificationData
			{
				type = _type,
				value = _value,
				reason = _reason
			});
		}
	}

	public void RemoveNotification(eType type)
	{
		if (notis == null)
		{
			return;
		}
		int index = 0;
		// Stepping the index back after RemoveAt rechecks the element that shifted into that slot.
		// For [warStarts, warStarts, vip], both warStarts entries are removed and vip stays.
		while (index < notis.Count)
		{
			if (notis[index].type == type)
			{
				notis.RemoveAt(index);
				index--;
			}
			index++;
		}
	}

	public void ShowNotifications()
	{
		StartCoroutine(ShowNotifications_IE());
	}

	private IEnumerator ShowNotifications_IE()
	{
		if (isShowing)
		{
			yield break;
		}
		if (notis.Count <= 0)
		{
			yield break;
		}
		isShowing = true;
		// Countdown in seconds for how long the item stays before sliding out; the loop runs until
		// it drops below zero.
		float actualTime = 3f;
		GUI_NotificationItem trNoti = null;
		NotificationIngame ni = GetNotificationIngamebyType(notis[0].type);
		// The prefab is loaded asynchronously from the head entry's configured path.
		ResourceRequest rr = Resources.LoadAsync<GUI_NotificationItem>(ni.resourcePath);
		yield return rr;
		trNoti = UnityEngine.Object.Instantiate(rr.asset as GUI_NotificationItem, base.transform);
		trNoti.transform.localPosition = V3.zero;
		if (trNoti == null)
		{
			isShowing = false;
			yield break;
		}
		isShowing = true;
		trNoti.gameObject.SetActive(value: true);
		trNoti.SetText("+" + Util.FormatCash(notis[0].value), notis[0].reason);
		// Slides from x -500 to x 0, keeping the prefab's own y and z.
		Vector3 start = new Vector3(-500f, trNoti.transform.localPosition.y, trNoti.transform.localPosition.z);
		Vector3 end = new Vector3(0f, trNoti.transform.localPosition.y, trNoti.transform.localPosition.z);
		StartCoroutine(GUIAnimation.PlayAnim(trNoti.gameObject, start, end, 3f, Space.Self));
		while (actualTime >= 0f)
		{
			actualTime -= Time.deltaTime;
			yield return 0;
		}
		// The slide-out runs only once the item has reached x 0 or beyond; the clone is destroyed
		// 0.2 seconds after it starts.
		if (trNoti.transform.localPosition.x >= 0f)
		{
			end = new Vector3(-500f, trNoti.transform.localPosition.y, trNoti.transform.localPosition.z);
			start = new Vector3(0f, trNoti.transform.localPosition.y, trNoti.transform.localPosition.z);
			StartCoroutine(GUIAnimation.PlayAnim(trNoti.gameObject, start, end, 3f, Space.Self));
			yield return new WaitForSeconds(0.2f);
			UnityEngine.Object.Destroy(trNoti.gameObject);
		}
		// The head is removed whether or not it slid out, and the restart shows the next entry or
		// stops on an empty queue.
		notis.RemoveAt(0);
		isShowing = false;
		StartCoroutine(ShowNotifications_IE());
	}

	public void CloseNotification()
	{
	}

	protected override void Start()
	{
		base.Start();
	}

	private void OnGuildWarEventMatchMakingStarted()
	{
		// Nothing is queued while the war screen is open. The queue is shown right away only when
		// GameLogic exists and its state is not inprogress; otherwise the entry waits for a later
		// ShowNotifications call.
		if (!GUI_2D.Instance.IsOnWarScreen())
		{
			AddNotification(eType.warDeclared, 0);
			if (GameLogic.Instance != null && GameLogic.Instance.State != GameLogic.eState.inprogress)
			{
				ShowNotifications();
			}
		}
	}

	private void OnGuildEventInfoArrived(GuildWarEvent_EventInfo info)
	{
		// The event-start-soon entry also needs NotificationHelper to allow it for this event's ID
		// and start date.
		if (info != null && NotificationHelper.CanSendGuildWarSoonNotification(info.ID, info.StartDate) && !GUI_2D.Instance.IsOnWarScreen())
		{
			AddNotification(eType.eventStartSoon, 0);
			if (GameLogic.Instance != null && GameLogic.Instance.State != GameLogic.eState.inprogress)
			{
				ShowNotifications();
			}
		}
	}

	private void OnGuildWarStarted(int warID)
	{
		if (!GUI_2D.Instance.IsOnWarScreen())
		{
			// This handler and OnGuildWarEnded queue and show through
			// GUI_2D.Instance.guiNotification rather than calling the members on this object
			// directly.
			GUI_2D.Instance.guiNotification.AddNotification(eType.warStarts, 0);
			if (GameLogic.Instance != null && GameLogic.Instance.State != GameLogic.eState.inprogress)
			{
				GUI_2D.Instance.guiNotification.ShowNotifications();
			}
		}
	}

	private void OnGuildWarEnded(int warID, int reason)
	{
		if (!GUI_2D.Instance.IsOnWarScreen())
		{
			GUI_2D.Instance.guiNotification.AddNotification(eType.warEnded, 0);
			if (GameLogic.Instance != null && GameLogic.Instance.State != GameLogic.eState.inprogress)
			{
				GUI_2D.Instance.guiNotification.ShowNotifications();
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GuildWarEventManager.Instance.OnGuildWarEventMatchMakingStarted -= OnGuildWarEventMatchMakingStarted;
		GuildWarEventManager.Instance.OnActualEventInfoArrived -= OnGuildEventInfoArrived;
		GuildWarEventManager.Instance.OnGuildWarEnded -= OnGuildWarEnded;
		GuildWarEventManager.Instance.OnGuildWarStarted -= OnGuildWarStarted;
	}
}
