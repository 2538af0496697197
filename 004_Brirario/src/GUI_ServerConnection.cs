/*
 * Runs the startup connection screen. Show resets the panels to the loading view, hooks the
 * asset-bundle download events, picks a random background and fills the version label, then runs
 * CheckConnection and stays alive until the screen closes or isShown2 is cleared. CheckConnection
 * turns reachability, the server error code and the user's login state into one eState.
 * ChangeState activates the panel object that matches that state. Update turns taps on the panel
 * buttons into login, retry, store, quit, restart or support actions, and a finished download
 * re-enters CheckConnection. State is shared by all these paths, and several coroutines loop until
 * it changes.
 */
using Brirario.Game.ResourceManaging;
using UnityEngine;
using System.Collections;
using System;
using DradeLix.Enums;
using System.Collections.Generic;


/// <summary>
/// Handle the error informations of server communication
/// </summary>
public class GUI_ServerConnection: GUI_Base
{
	/// <summary>
	/// Each value selects one panel in ChangeState; loading is also what a retry tap shows while
	/// the server check runs.
	/// </summary>
	public enum eState
	{
		loading,
		loaded,
		error_noNet,
		error_noServer,
		login_guest_attention,
		loaded_FB,
		newVersion,
		banned,
		time_out_of_sync,
		other_server_error,
		invalidToken
	}
	/// <summary>
	/// NonSerialized keeps Unity from storing State with the object, so it starts at loaded until
	/// ChangeState assigns it.
	/// </summary>
	[NonSerialized]
	public eState State = eState.loaded;
	
	public GameObject goLoading;
	public GameObject goLoaded;
	public GameObject goLoaded_FB;
	public GameObject goErrorNoNet;
	public GameObject goErrorServerIssue;
	public GameObject goGuestLoginAttention;
	public GameObject goNewVersionAvailable;
	public GameObject goBanned;
	public GameObject goTimeOutOfSync;
	public GameObject goOtherServerIssue;
    public GameObject goInvalidToken;

    public Transform btn_login_fb;
	public Transform btn_login_guest;
	public Transform btn_login_guest_ok;
	public Transform btn_login_guest_fb;
	public Transform btn_retry_nointernet;
	public Transform btn_retry_noserver;
	public Transform btn_retry_otherServerIssue;
	public Transform btn_fb_logged_in;
	public Transform btn_new_version;
    public Transform btn_banned_ok;
    public Transform btn_invalid_token_restart;
	public Transform splash;
	public TextMesh lbl_serverErrorDescription;
	public TextMesh lbl_version;
	public GameObject goDebugError;
	public TextMesh lbl_error;

	[Header("Downloading")]
	public GameObject   goDownloading;
	public TextMesh     lbl_DownloadingCount;
	public TextMesh     lbl_DownloadingSize;
    public Progressbar downloadingProgress;

    /// <summary>
    /// Set true by Show and false by CheckConnection once the user is ready; Show's final loop ends
    /// when either this or isShown turns false.
    /// </summary>
    private bool 		isShown2 = true;
    /// <summary>
    /// Minimum seconds after timeAtShow before a successful check is allowed to close the screen.
    /// </summary>
    private const float FIX_WAITING_TIME = 2;	// since v.1.4.0, use waiting at least as short as this many seconds
    private float		timeAtShow = 0;
    /// <summary>
    /// Label text captured in Show, so the code suffix added by CheckConnection is built from the
    /// untouched text each time instead of piling up.
    /// </summary>
    private string		originalServerErrorText = string.Empty;
    public List<GameObject> backgrounds;
    public Transform[] btnContacts;

    #region Temp data
    /// <summary>
    /// Stored in PlayerPrefs as 1 or 0. OnClose sets it, so the guest-login attention panel only
    /// appears on guest taps made before the screen has first been closed.
    /// </summary>
    private bool IsNotificationShowed
    {
        get { return PlayerPrefs.GetInt("zz_scns", 0) == 1; }
        set { PlayerPrefs.SetInt("zz_scns", value ? 1 : 0); }
    }
    #endregion

    private float GetScale()
    {
        // Aspect ratio relative to 16:9, e.g. 1920x1080 gives 9*1.778/16 = 1.0 and 2400x1080 gives
        // 1.25.
        float scale = 9 * ((float)Screen.width / (float)Screen.height) / 16;

        return scale;
    }

    protected override void Awake ()
	{
		base.Awake ();

		float scale = GetScale ();
		// Splash is only enlarged on screens wider than 16:9 so it still covers the width;
		// narrower screens keep the authored scale.
		if(scale > 1)
		{
			splash.localScale = new Vector3(scale, scale, 1);
		}
	}

    public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive (true);
		instantShow = true;
		isShown2 = true;

		// Every show starts from the loading view with the error, login and download panels
		// hidden.
		goLoading.SetActive (true);
		goLoaded.SetActive (false);
		goLoaded_FB.SetActive (false);
		goErrorNoNet.SetActive (false);
		goErrorServerIssue.SetActive (false);
		goGuestLoginAttention.SetActive (false);
		goNewVersionAvailable.SetActive (false);
		goBanned.SetActive (false);
		goOtherServerIssue.SetActive (false);
		goDownloading.SetActive (false);
        goInvalidToken.SetActive(false);

        originalServerErrorText = lbl_serverErrorDescription.text;

		// Removing before adding keeps one subscription per handler when Show runs again on the
		// same instance; OnDestroy removes them for good.
		AssetBundleManager.onUpdateDownloadInfo -= OnDownloadDataChanged;
		AssetBundleManager.onUpdateDownloadInfo += OnDownloadDataChanged;

		AssetBundleManager.onDownloadAssetsFailed -= OnDownloadAssetsFailed;
		AssetBundleManager.onDownloadAssetsFailed += OnDownloadAssetsFailed;

		AssetBundleManager.onDownloadAssetsSuccess -= OnDownloadAssetsSuccess;
		AssetBundleManager.onDownloadAssetsSuccess += OnDownloadAssetsSuccess;

        // background
        if (backgrounds != null && backgrounds.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so idx is 0..Count-1 and exactly
            // one background stays active.
            int idx = UnityEngine.Random.Range(0, backgrounds.Count);
            for (int i = 0; i < backgrounds.Count; ++i)
            {
                backgrounds[i].SetActive(idx == i);
            }
        }

        // versioning
        lbl_version.SetText("v" + Application.version + " (" + ServerCommunication.CLIENT_VERSION + "." + ServerCommunication.PLATFORM_ID + "." + ServerCommunication.BALANCE_VERSION_ID + (string.Empty) + ")");
        lbl_error.SetText(string.Empty);

        yield return base.Show();

        // Taken after base.Show finishes, so the minimum waiting time counts from when the screen
        // is fully shown.
        timeAtShow = Time.time;
		yield return CheckConnection();

		// Keeps Show running, so callers yielding on it wait until this screen is done.
		while (isShown && isShown2)
		{
			yield return 0;
		}
	}

    protected  override void OnDestroy ()
    {
		AssetBundleManager.onUpdateDownloadInfo -= OnDownloadDataChanged;
		AssetBundleManager.onDownloadAssetsFailed -= OnDownloadAssetsFailed;
		AssetBundleManager.onDownloadAssetsSuccess -= OnDownloadAssetsSuccess;

		base.OnDestroy ();
    }

	/// <summary>
	/// Callback
	/// </summary>
	/// <param name="progress">Value between 0.0f ~ 1.0f</param>
	public void OnDownloadDataChanged (int idx, int count, float size, float progress)
	{
		// Download progress replaces the loading panel.
		goDownloading.SetActive (true);
		goLoading.SetActive (false);

		// idx is zero-based and shown one-based, e.g. idx 0 of 3 prints (1/3); size is divided by
		// 1024 and truncated, so 2560 prints 2 kB.
		lbl_DownloadingCount.SetText(string.Format("DOWNLOADING CONTENT ({0}/{1})", idx + 1, count));
		lbl_DownloadingSize.SetText(string.Format("{0} kB", (int)(size / 1024)));
		downloadingProgress.SetProgress(progress);
    }

	/// <summary>
	/// A banned error code chooses the banned panel, anything else the no-internet panel; the loop
	/// then yields every frame until State is changed elsewhere, such as by a retry tap.
	/// </summary>
	private IEnumerator OnDownloadAssetsFailed()
	{
		if (ServerCommunication.Instance.ErrorCode == eErrorCodes.ERROR_Banned) {
			ChangeState(eState.banned);
			while (State == eState.banned) {
				yield return 0;
			}
		} else {
			ChangeState(eState.error_noNet);
			while (State == eState.error_noNet) {
				yield return 0;
			}
		}
	}

	private void OnDownloadAssetsSuccess()
	{
		goDownloading.SetActive (false);
		// Started on GUI_2D rather than this component, so the check does not depend on this
		// object's coroutine host.
		GUI_2D.Instance.StartCoroutine (CheckConnection ());
	}

	public IEnumerator CheckConnection()
	{
		lbl_error.SetText(string.Empty);
		goDebugError.SetActive (false);

		// Without internet any running game is torn down, timeScale is restored to 1 and the
		// garage level is loaded, unless already there.
		if (!GUI_2D.Instance.IsInternetReachable ()) 
		{
			ChangeState (eState.error_noNet);
			if (CGame.Level != eLevel.Garage) {
				CGame.Instance.DestroyGamelogic ();
				Time.timeScale = 1;
				CGame.SetLevel (eLevel.Garage);
			}
			
		} 
		else 
		{
			// If the screen is no longer shown, the check ends without changing state or the error
			// label.
			if (!isShown) 
			{
				yield break;
			}

			// Order matters: a disabled gameplay flag is tested before banned, new-version and
			// invalid-token codes, so a banned code with gameplay disabled shows loading.
			if (ServerCommunication.Instance.ErrorCode == eErrorCodes.ERROR_Connection) 
			{
				ChangeState (eState.error_noServer);
				
			} 
			else if (ServerCommunication.Instance.ErrorCode == eErrorCodes.ERROR_MISSING_CLIENT_TIME) 
			{
				ChangeState (eState.newVersion);
				

			} else if (ServerCommunication.Instance.ErrorCode == eErrorCodes.ERROR_WRONG_CLIENT_TIME) 
			{
				ChangeState (eState.time_out_of_sync);
				

			} 
			else if (!ServerCommunication.Instance.IsGameplayEnabled) 
			{
				ChangeState (eState.loading);
				
				
			} 
			else if (ServerCommunication.Instance.ErrorCode == eErrorCodes.ERROR_Banned) 
			{
				ChangeState (eState.banned);
				
				
			} 
			else if (ServerCommunication.Instance.ErrorCode == eErrorCodes.ERROR_HasNewVersion) 
			{
				ChangeState (eState.newVersion);
				
			} 
			else if (ServerCommunication.Instance.ErrorCode == eErrorCodes.ERROR_WWW || ServerCommunication.Instance.ErrorCode == eErrorCodes.ERROR_Server_maintenance) 
			{
				ChangeState (eState.error_noServer);
				
			} 
            else if (ServerCommunication.Instance.ErrorCode == eErrorCodes.InvalidToken)
            {
                ChangeState(eState.invalidToken);

            }
            else if (User.IsAvatarSet && User.ID > 0 && User.IsloggedIn && AssetBundleManager.initied) 
			{
				if (ServerCommunication.Instance.ErrorCode != eErrorCodes.NO_ERROR) 
				{
					ChangeState (eState.other_server_error);
					Debug.LogError ("SERVER ERROR: " + (int)ServerCommunication.Instance.ErrorCode + " " + ServerCommunication.Instance.ErrorCode);

				} 
				else 
				{	
					// Example: timeAtShow 10, Time.time 10.5 gives 8.5 < 10, so it waits 10 - 8.5
					// = 1.5 s and the screen closes at 12.
					if (Time.time - FIX_WAITING_TIME < timeAtShow) 
					{
						ChangeState (eState.loading);

						yield return new WaitForSeconds(timeAtShow - (Time.time - FIX_WAITING_TIME));
					}

					// Clearing isShown2 lets Show's waiting loop finish.
					isShown2 = false;
					yield return new WaitForEndOfFrame();
					
					// The code is read again after the waits, since it may have changed while
					// yielding.
					if (ServerCommunication.Instance.ErrorCode != eErrorCodes.ERROR_HasNewVersion) {
						yield return OnClose ();
					}
				}

			} 
			else 
			{
				// User not ready yet: choose a login panel, or an error panel when the server
				// reported one.
				if (AssetBundleManager.initied) 
				{
					if (ServerCommunication.Instance.ErrorCode != eErrorCodes.NO_ERROR) 
					{
						ChangeState(eState.other_server_error);
					}
					else 
					{
						if (PluginManager.social.IsLoggedIn(eSocialAdapter.Facebook)) 
						{
							ChangeState (eState.loaded_FB);
						}
						else if(User.Me.Age <= 13 && State != eState.login_guest_attention) 
						{
							// check age
							GUI_2D.Instance.StartCoroutine(OnClose());
						}
						else 
						{
							// is first login
							if(State != eState.login_guest_attention)
							{
								ChangeState( eState.loaded );
								// Marks that a login choice is pending; a guest tap clears it.
								User.WaitForUserSelection = true;
							}
						}
					}
				}
			}
		}

		// TEMP fix for UI text error, set wrong text on newer version
		{
			// Two frames pass before the raw error code is appended, e.g. original text plus
			// (code: 5).
			yield return null;
			yield return null;

			if(lbl_serverErrorDescription != null)
			{
				lbl_serverErrorDescription.SetText(originalServerErrorText + " (code: " + ServerCommunication._errorCode + ")");
			}
		}
	}

	/// <summary>
	/// State and the panels in this method change together; goDownloading is not touched here.
	/// </summary>
	public void ChangeState(eState st)
	{
		State = st;
		
		goLoading.SetActive (st == eState.loading);
		goLoaded.SetActive (st == eState.loaded);
		goLoaded_FB.SetActive (st == eState.loaded_FB);
		goErrorNoNet.SetActive (st == eState.error_noNet);
		goErrorServerIssue.SetActive (st == eState.error_noServer);
		goGuestLoginAttention.SetActive (st == eState.login_guest_attention);
		goNewVersionAvailable.SetActive (st == eState.newVersion);
		goBanned.SetActive (st == eState.banned);
		goTimeOutOfSync.SetActive (st == eState.time_out_of_sync);
		goOtherServerIssue.SetActive (st == eState.other_server_error);
        goInvalidToken.SetActive(st == eState.invalidToken);
    }

    public void CheckOK()
    {
    }

    protected override void Update ()
	{
		base.Update ();

		// Taps count only while inputEnabled; the else-if chain acts on one button per frame.
		if (GUI_2D.Instance.tappedObject != null && inputEnabled)
		{
			if (GUI_2D.Instance.tappedObject == btn_login_fb || GUI_2D.Instance.tappedObject == btn_login_guest_fb) 
			{
				PluginManager.social.Login(eSocialAdapter.Facebook);
			} 
			else if (GUI_2D.Instance.tappedObject == btn_login_guest) 
			{
                // The first guest tap shows the attention panel; once the notice has been marked
                // shown, a guest tap closes the screen directly.
                User.WaitForUserSelection = false;

                if (!IsNotificationShowed)
                {
                    ChangeState(eState.login_guest_attention);
                    
                }
                else
                {
                    GUI_2D.Instance.StartCoroutine(OnClose());
                }
            } 
			else if (GUI_2D.Instance.tappedObject == btn_login_guest_ok || GUI_2D.Instance.tappedObject == btn_fb_logged_in) 
			{
				GUI_2D.Instance.StartCoroutine (OnClose());
			} 
			else if (GUI_2D.Instance.tappedObject == btn_retry_nointernet) 
			{
				GUI_2D.Instance.StartCoroutine (OnServerRetry ());
			} 
			else if (GUI_2D.Instance.tappedObject == btn_new_version) 
			{
				GUI_2D.Instance.StartCoroutine (OnNewVersion ());
			} 
			else if (GUI_2D.Instance.tappedObject == btn_retry_noserver) 
			{
				GUI_2D.Instance.StartCoroutine (OnServerRetry ());
			} 
			else if (GUI_2D.Instance.tappedObject == btn_retry_otherServerIssue) 
			{
				GUI_2D.Instance.StartCoroutine (OnServerRetry ());
			} 
			else if (GUI_2D.Instance.tappedObject == btn_banned_ok) 
			{
				GUI_2D.Instance.StartCoroutine (OnBannedOk ());
			}
            else if (GUI_2D.Instance.tappedObject == btn_invalid_token_restart)
            {
                GUI_2D.Instance.StartCoroutine(OnRestart());
            }
            else 
			{
                // Any of the contact buttons opens the support page.
                foreach( var btn in btnContacts )
                {
                    if( GUI_2D.Instance.tappedObject == btn )
                    {
                        OnContactUs();
                        break;
                    }
                }
			}
		}
	}

    void OnContactUs()
    {
        GUI_2D.Instance.ShowSupportPage();
    }

	/// <summary>
	/// The inputEnabled guard makes repeated taps or automatic closes run once; marking the notice
	/// shown affects later guest taps.
	/// </summary>
	IEnumerator OnClose()
	{
		if (inputEnabled) 
		{
            IsNotificationShowed = true;

            inputEnabled = false;
			yield return GUI_2D.Instance.CloseIE (this);
		}
	}
    
	IEnumerator OnNewVersion()
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.dorlevio.gcz");
        yield return 0;
    }
	
	/// <summary>
	/// Shows loading for at least one second, then reruns the server-side connection check.
	/// </summary>
	IEnumerator OnServerRetry()
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
		ChangeState (eState.loading);

		yield return new WaitForSeconds (1);

		yield return ServerCommunication.Instance.CheckConnection ();
	}

	/// <summary>
	/// The ban acknowledgement quits the application.
	/// </summary>
	IEnumerator OnBannedOk()
	{
        Application.Quit();
        yield return 0;
    }

	/// <summary>
	/// Input is disabled, the loading screen shown and the top bar hidden before the whole game
	/// restarts.
	/// </summary>
	IEnumerator OnRestart()
	{
		inputEnabled = false;
		yield return GUI_2D.Instance.ShowIE<GUI_Loading> ();
		GUI_2D.Instance.HideTopBar ();
		
		
		CGame.Instance.RestartAll();
	}

    /// <summary>
    /// Forces an error code and shows this screen, so CheckConnection routes to the panel for that
    /// code.
    /// </summary>
    public static IEnumerator TestError( eErrorCodes errorCode )
    {
        ServerCommunication.Instance.ErrorCode = errorCode;

        yield return GUI_2D.Instance.ShowIE<GUI_ServerConnection>();
    }
}
