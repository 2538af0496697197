using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Manages the Guild War log.

public class GUI_GuildWar_WarLogPopup : GUI_Base
{
	/// <summary>
	/// Rows are stacked downward from y = 180 in steps of this height, e.g. the third visible row
	/// sits at 180 - 2 * 100 = -20.
	/// </summary>
	private const float ROW_HEIGHT				= 100;

	public Transform	btn_close;
	public GameObject	go_anim;

	public GUI_ScrollList_Simple scrollList;	///< reference to the scroll list for the log rows.
	// log entry prefabs that must be connected in inspector.
	public GUI_GuildWar_WarLogEntry pr_battleMyGuild;
	public GUI_GuildWar_WarLogEntry pr_battleEnemyGuild;
	public GUI_GuildWar_WarLogEntry pr_destroyMyGuild;
	public GUI_GuildWar_WarLogEntry pr_destroyEnemyGuild;
	public GUI_GuildWar_WarLogEntry pr_captureMyGuild;
	public GUI_GuildWar_WarLogEntry pr_captureEnemyGuild;
	public GUI_GuildWar_WarLogEntry pr_addItemMyGuild;
	public GUI_GuildWar_WarLogEntry pr_addItemEnemyGuild;
	public GUI_GuildWar_WarLogEntry pr_repairMyGuild;	///< not used currently but some day maybe.
	public GUI_GuildWar_WarLogEntry pr_repairEnemyGuild;///< not used currently but some day maybe.

	[Header("Filter")]
	public GameObject go_filter;					///< the filter ui that contains the 4 buttons.
	public Transform btn_myLog;
	public GameObject go_myLogSelected;
	public Transform btn_myGuild;
	public GameObject go_myGuildSelected;
	public Transform btn_opponentGuild;
	public GameObject go_opponentGuildSelected;
	public Transform btn_all;
	public GameObject go_allSelected;

	/// <summary>
	/// Static, so the filter picked last survives closing the popup and is applied again on the
	/// next Show.
	/// </summary>
	private static GuildWar_WarLogEntry.eFilterFlag	filter				= GuildWar_WarLogEntry.eFilterFlag.All;	///< my gui instance knows the current filter so other guiwindows can reuse the recently used.

	private Guild guild;															///< ref. to a object containing my guild infos.
	private Guild opponentGuild;													///< ref. to a object containing the opponent guild infos.
	private List<GuildWar_WarLogEntry> warLog;								///< received war log used by this window.
	private List<DecodedWarLogEntry> decodedWarLog = null;					///< our converted list of received war log used by this window.
	// callbacks 
	private Action<int, int> showBuilding;
	private Action<int, int> showReplay;
	private List<GUI_GuildWar_WarLogEntry> logEntries = new List<GUI_GuildWar_WarLogEntry>();
	/// <summary>
	/// Starts at -1 so the first Update after creation refreshes the row times at once.
	/// </summary>
	private float _nextUpdateTime = -1;
	private const float UPDATE_INTERVAL = 20.0f;

	/// <summary>
	/// Expects up to two optional Action&lt;int, int&gt; arguments: values[0] opens a building and
	/// values[1] opens a replay. The replay callback is only taken when the building callback is
	/// present.
	/// </summary>
	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

		gameObject.SetActive(true);

		OnCloseAction	= OnClose;
		inputEnabled	= false;

		// hide prefabs.
		pr_battleMyGuild.gameObject.SetActive( false );
		pr_battleEnemyGuild.gameObject.SetActive( false );
		pr_destroyMyGuild.gameObject.SetActive( false );
		pr_destroyEnemyGuild.gameObject.SetActive( false );
		pr_captureMyGuild.gameObject.SetActive( false );
		pr_captureEnemyGuild.gameObject.SetActive( false );
		pr_addItemMyGuild.gameObject.SetActive( false );
		pr_addItemEnemyGuild.gameObject.SetActive( false );
		pr_repairMyGuild.gameObject.SetActive( false );
		pr_repairEnemyGuild.gameObject.SetActive( false );

		warLog = GuildWarManager.Instance.warLog;

		// A non-callback first argument leaves both callbacks unset, so rows get a null action.
		if(values.Length > 0  && values[0] != null && values[0] is Action<int, int> )
		{
			showBuilding = values[0] as Action<int, int>;

			if (values.Length > 1  && values[1] != null && values[1] is Action<int, int> )
				showReplay = values[1] as Action<int, int>;
		}

		// If the opponent guild is not cached yet, it is requested and Refresh runs again when it
		// arrives. Until then Refresh shows no rows.
		if (GuildWarManager.Instance.actualGuildWar_opponentGuildInfo != null)
			opponentGuild = GuildWarManager.Instance.actualGuildWar_opponentGuildInfo;
		else
			GuildManager.GetGuildData(GetOpponentGuildID(), true, false, false, OnOpponentGuildInfoArrived);

		go_filter.SetActive( true );
		
		// UpdateFilter also runs Refresh, so the list is built here from the cached warLog before
		// any new log arrives.
		UpdateFilter( filter );	// set the last known filter
		
		scrollList.SetScrollPositionY(0);

		yield return base.Show();

		while (isShown)
			yield return 0;
	}

	//------------------------------------------------------------------------
	protected override void Update()
	{
		base.Update();

		if(inputEnabled == true && GUI_2D.Instance.tappedObject != null)
		{
			if(GUI_2D.Instance.tappedObject == btn_close)
			{
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
			else if(GUI_2D.Instance.tappedObject == btn_myLog)	// show only log entries that belong to me.
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				UpdateFilter( GuildWar_WarLogEntry.eFilterFlag.Me );
			}
			else if(GUI_2D.Instance.tappedObject == btn_myGuild) // show only log entries that belong to any of my guild members.
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				UpdateFilter( GuildWar_WarLogEntry.eFilterFlag.MyGuild );
			}
			else if(GUI_2D.Instance.tappedObject == btn_opponentGuild)	// show only log entries that belong to any of opponent's guild members.
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				UpdateFilter( GuildWar_WarLogEntry.eFilterFlag.OpponentGuild );
			}
			else if(GUI_2D.Instance.tappedObject == btn_all)	// show all log entries.
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				UpdateFilter( GuildWar_WarLogEntry.eFilterFlag.All );
			}
		}

		UpdateTimers();
	}

    /// <summary>
    /// Rewrites the relative time on every row at most once per UPDATE_INTERVAL seconds of real
    /// time, so a paused timescale does not stop it.
    /// </summary>
    void UpdateTimers()
    {
        if (Time.realtimeSinceStartup > _nextUpdateTime)
        {
            _nextUpdateTime = Time.realtimeSinceStartup + UPDATE_INTERVAL;
            var serverTime = ServerCommunication.Instance.GetServerTime();
            for (int i = 0; i < logEntries.Count; i++)
            {
                if (logEntries[i] != null)
                    logEntries[i].UpdateTime(serverTime);

            }
        }
    }

	//------------------------------------------------------------------------
	void OnEnable()
	{
		// Removing first keeps the handler from being added twice if OnEnable runs again without a
		// matching OnDisable.
		GuildWarManager.Instance.OnWarLogArrived -= OnWarLogArrived;	// first we call -= so there is no problem if it was already added before being disabled.

		GuildWarManager.Instance.OnWarLogArrived += OnWarLogArrived;
	}

	//------------------------------------------------------------------------
	void OnDisable()
	{
		GuildWarManager.Instance.OnWarLogArrived -= OnWarLogArrived;
	}

	//------------------------------------------------------------------------
	public override void PrepareShowAnim()
	{
		GUIAnimation.PrepareAnimation( go_anim );
	}

	//------------------------------------------------------------------------
	public override IEnumerator PlayShowAnim()
	{
		yield return GUIAnimation.PlayShowAnim_TOP( go_anim );
	}

	//------------------------------------------------------------------------
	public override IEnumerator PlayHideAnim()
	{
		yield return GUIAnimation.PlayHideAnim_BOTTOM( go_anim );
	}

	//------------------------------------------------------------------------
	IEnumerator OnClose()
	{
		if(inputEnabled == true)
		{
			inputEnabled		= false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

			yield return ( GUI_2D.Instance.CloseIE( this ) );
		}
	}
	
	//------------------------------------------------------------------------
	private int GetOpponentGuildID()
	{
		if(GuildWarManager.Instance != null && GuildWarManager.Instance.actualGuildWar_WarInfo != null)
		{
			// Whichever of the two war guilds is not mine is the opponent. Returns 0 when no war
			// info is loaded.
			return (User.Me.GuildID == GuildWarManager.Instance.actualGuildWar_WarInfo.GuildID1 ? GuildWarManager.Instance.actualGuildWar_WarInfo.GuildID2 : GuildWarManager.Instance.actualGuildWar_WarInfo.GuildID1);
		}
		return 0;
	}

	//------------------------------------------------------------------------
	IEnumerator OnOpponentGuildInfoArrived(object[] values)
	{
		if (values != null && values.Length > 0 && values[0] != null && values[0] is Guild)
		{
			opponentGuild = (Guild)values[0];
			Refresh();
		}
		yield return null;
	}
	
	//------------------------------------------------------------------------
	void OnWarLogArrived(List<GuildWar_WarLogEntry> warLog)
	{
		this.warLog = warLog;
		// A new log replaces the decoded cache before the rows are rebuilt, so Refresh never
		// reuses stale decoded entries.
		decodedWarLog = DecodeWarLog();
		Refresh();
	}

	//------------------------------------------------------------------------
	// we have to refresh the list and create the warlog entries again and again.
	void Refresh()
	{
		// Every row is destroyed and built again on each refresh, so logEntries only ever holds
		// the rows of the current filter.
		for (int i = 0; i < logEntries.Count; i++)
		{
			Destroy(logEntries[i].gameObject);
		}
		logEntries.Clear();
		
		// If there is no opponent guild or the log is empty, the list stays empty after the old
		// rows are cleared.
		if(null != opponentGuild && null != warLog && warLog.Count > 0)	// this must be addded, else there could be an exception (e.g. after I have kicked the opponent from the guild).
		{
			GUI_GuildWar_WarLogEntry l_logEntryObj;
			int l_iEntryCount = 0;
			
			float l_fFirstEntryY = 180;
			GUI_GuildWar_WarLogEntry prefab = null;
			DecodedWarLogEntry tDecodedWarLogEntry = null;
			
			if( null == decodedWarLog )
				decodedWarLog = DecodeWarLog();
			// show newer entries first.
			for (int i = decodedWarLog.Count - 1; i >= 0; i--)
			{
				prefab = null;
				
				DecodedWarLogEntry tWarLogEntry = decodedWarLog[i];
				
				// && binds tighter than ||, so the first part tests the flag bits. The second part
				// also lets entries flagged Me show under the MyGuild filter.
				if (tWarLogEntry != null && (filter & tWarLogEntry.filterFlag) != 0 || 
					(filter == GuildWar_WarLogEntry.eFilterFlag.MyGuild && tWarLogEntry.filterFlag == GuildWar_WarLogEntry.eFilterFlag.Me))					
				{
					switch (tWarLogEntry.EventType) 
					{
					case GuildWar_WarLogEntry.eLogType.battle:				prefab = tWarLogEntry.isOurEvent ? pr_battleMyGuild : pr_battleEnemyGuild;		break;
					case GuildWar_WarLogEntry.eLogType.building_destroyed:	prefab = tWarLogEntry.isOurEvent ? pr_destroyMyGuild : pr_destroyEnemyGuild;	break;
					case GuildWar_WarLogEntry.eLogType.building_captured:	prefab = tWarLogEntry.isOurEvent ? pr_captureMyGuild : pr_captureEnemyGuild;	break;
					case GuildWar_WarLogEntry.eLogType.add_item:					prefab = tWarLogEntry.isOurEvent ? pr_addItemMyGuild : pr_addItemEnemyGuild;	break;
					case GuildWar_WarLogEntry.eLogType.repair_building:			prefab = tWarLogEntry.isOurEvent ? pr_repairMyGuild : pr_repairEnemyGuild;	break;
					}
					
					// Event types without a case in the switch leave prefab null and are skipped
					// without using a row slot.
					if (prefab != null)
					{
						l_logEntryObj = Instantiate(prefab, scrollList.container) as GUI_GuildWar_WarLogEntry;
						l_logEntryObj.transform.localScale = Vector3.one;
						l_logEntryObj.transform.localPosition = new Vector3 (0, l_fFirstEntryY - (l_iEntryCount * ROW_HEIGHT) , 0);
						l_logEntryObj.gameObject.SetActive(true);
						
						// Battle rows get the replay callback and all other rows get the building
						// callback.
						l_logEntryObj.Init(tWarLogEntry, 
							tWarLogEntry.EventType == GuildWar_WarLogEntry.eLogType.battle ? showReplay : showBuilding);
						
						logEntries.Add (l_logEntryObj);
						
						l_iEntryCount++;
					}
				}
			}
			
			// 590 is the height in view. With 10 rows, 10 * 100 - 590 = 410 of scrolling. Short
			// lists keep the minimum position.
			scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, l_iEntryCount * ROW_HEIGHT - 590);
			
		}
	}

	//------------------------------------------------------------------------
	private List<DecodedWarLogEntry> DecodeWarLog()
	{
		List<DecodedWarLogEntry> tDecodedList = new List<DecodedWarLogEntry>();

		DecodedWarLogEntry tEntry = null;
		// Guild 1 is the first entry of the war guild list when at least two are known. Otherwise
		// it is my own guild.
		int l_guid1			= (null != GuildWarManager.Instance.actualGuildWar_guildInfos && GuildWarManager.Instance.actualGuildWar_guildInfos.Count > 1 ?  GuildWarManager.Instance.actualGuildWar_guildInfos[0].GuildID : User.Me.GuildID);
		if (null != warLog)
		{
			foreach (GuildWar_WarLogEntry l_warLogEntry__iterator in warLog)
			{
				if (l_warLogEntry__iterator != null)
				{
					tEntry = new DecodedWarLogEntry();
					tEntry.EventID 				= l_warLogEntry__iterator.EventID;
					tEntry.WarID 					= l_warLogEntry__iterator.WarID;
					tEntry.Date					= l_warLogEntry__iterator.Date;
					tEntry.EventType 			= l_warLogEntry__iterator.EventType;
					tEntry.GuildID 				= l_warLogEntry__iterator.GuildID;
					tEntry.isOurEvent 			= (l_warLogEntry__iterator.GuildID == User.Me.GuildID);
					// as 100% result from the battle replays mingt be different we need to check this for the color of the text
					tEntry.isSuccesfulEvent 	= (l_warLogEntry__iterator.EventType == GuildWar_WarLogEntry.eLogType.battle) ? l_warLogEntry__iterator.IntParam1 == l_warLogEntry__iterator.IntParam3 : true;
					tEntry.UserName1			= GuildWarManager.Instance.GetUserNameByID( l_warLogEntry__iterator.IntParam1 );
					tEntry.UserName2			= GuildWarManager.Instance.GetUserNameByID( l_warLogEntry__iterator.IntParam2 );
					tEntry.WarPoint			= l_warLogEntry__iterator.IntParam4;
					tEntry.BuildingID			= l_warLogEntry__iterator.IntParam5;
					
					if (l_warLogEntry__iterator.EventType == GuildWar_WarLogEntry.eLogType.battle)
					{
						if(!string.IsNullOrEmpty (l_warLogEntry__iterator.StrParam2))
						{
							string[] l_strParam2 = l_warLogEntry__iterator.StrParam2.Split(';');
							// BuildingHPChange is read only when StrParam2 has at least four
							// ';'-separated fields. Otherwise it stays 0.
							if(l_strParam2.Length > 3)
							{
								tEntry.BuildingHPChange = Util.Int_TryParse(l_strParam2[0]);
							}
						}
						
						// replace with actual/saved opponnentguildid (e.g. if we have to use PlayByPlay response due invalidation of direct replay we need the actual opponent guild id).
						tEntry.GuildID 		= GuildWarManager.Instance.GetActualOpponentGuildID(l_warLogEntry__iterator.GuildID);
					}
					
					// This uses the raw log GuildID, not the GuildID that was replaced above for
					// battle and destroy events.
					tEntry.isGuild1		= (l_warLogEntry__iterator.GuildID == l_guid1);
					
					// backup lastSeenEventID for notifying my guild mates.
					if ( l_warLogEntry__iterator.EventID > GuildWarManager.Instance.lastSeenWarLogEventID )
						GuildWarManager.Instance.lastSeenWarLogEventID = l_warLogEntry__iterator.EventID;
						
					// The filter flag is decided by the acting user in IntParam1, not by the guild
					// that owns the event.
					if (l_warLogEntry__iterator.IntParam1 == User.Me.ID)	// belongs to me.
						tEntry.filterFlag = GuildWar_WarLogEntry.eFilterFlag.Me;
					else  if (User.Me.guildData.IsUserInGuild(l_warLogEntry__iterator.IntParam1))
						tEntry.filterFlag = GuildWar_WarLogEntry.eFilterFlag.MyGuild;// one of my guild members.
					else// one of opponent guild members
						tEntry.filterFlag = GuildWar_WarLogEntry.eFilterFlag.OpponentGuild;

					// in case of repaired building, params are different.
					if(tEntry.EventType == GuildWar_WarLogEntry.eLogType.repair_building)
						tEntry.BuildingID = l_warLogEntry__iterator.IntParam2;

					// in case of captured building, params are different.
					if(tEntry.EventType == GuildWar_WarLogEntry.eLogType.building_captured)
						tEntry.BuildingID = 0;

					// in case of destroyed building, guild is the opponent 
					if(l_warLogEntry__iterator.EventType == GuildWar_WarLogEntry.eLogType.building_destroyed)
						tEntry.GuildID = GuildWarManager.Instance.GetActualOpponentGuildID(l_warLogEntry__iterator.GuildID);
					// add_item
					if(l_warLogEntry__iterator.EventType == GuildWar_WarLogEntry.eLogType.add_item)
					{	// add(input) item amount and btype(1 attack/2 hp/4 repair
						tEntry.itemID 		= l_warLogEntry__iterator.IntParam3;
						tEntry.itemAmount		= l_warLogEntry__iterator.IntParam4;
						tEntry.itemSpecialID	= l_warLogEntry__iterator.IntParam5;	// battle item id (e.g. combat rifle level) or repair unit id.
						tEntry.BuildingID		= -1;					// buildings id to repair or attack.
					}

					tDecodedList.Add(tEntry);
				}
			}
		}
		return tDecodedList;
	}
	
	//------------------------------------------------------------------------
	// choose which type of log will be displayed.
	private void UpdateFilter(GuildWar_WarLogEntry.eFilterFlag newFilter)
	{
		// Writes the static filter that later popups will reuse.
		filter = newFilter;// save the current filter.
		
		go_myLogSelected.SetActive( filter == GuildWar_WarLogEntry.eFilterFlag.Me );
		go_myGuildSelected.SetActive( filter == GuildWar_WarLogEntry.eFilterFlag.MyGuild );
		go_opponentGuildSelected.SetActive( filter == GuildWar_WarLogEntry.eFilterFlag.OpponentGuild );
		go_allSelected.SetActive( filter == GuildWar_WarLogEntry.eFilterFlag.All );

		Refresh();// update list.

		scrollList.SetScrollPositionY(0); // scroll top.
	}
}

public class DecodedWarLogEntry
{
	public long		EventID;
	public int		WarID;
	public DateTime	Date;
	public GuildWar_WarLogEntry.eLogType EventType;

	public GuildWar_WarLogEntry.eFilterFlag filterFlag;
	
	public bool		isOurEvent;
	public bool		isSuccesfulEvent;
	// name and id params have to be set according to event type :(
	public string	UserName1;
	public string	UserName2;
	public int		WarPoint;
	public int		GuildID;
	public int		BuildingHPChange;
	public int		BuildingID;//when we repair it should be the repaired buildings ID, not the unit that was used for repair
	public bool		isGuild1;

	//--
	public int		itemID;
	public int		itemAmount;
	public int		itemSpecialID;
}
