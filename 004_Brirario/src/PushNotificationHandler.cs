/*
 * Keeps one instance across scene loads and reports the push device token through the static
 * OnTokenArrived callback. On Android it checks Google Play Services and, if they are available,
 * subscribes to Firebase TokenReceived to pass on non-empty tokens. Exceptions are logged,
 * recorded in Crashlytics, and reported as a null token. Platforms other than iOS and Android get
 * null straight away.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

using Firebase.Messaging;

public class PushNotificationHandler : MonoBehaviour
{
	public static PushNotificationHandler instance;

	public static Action<string> OnTokenArrived;

	private static EventHandler<TokenReceivedEventArgs> ccs;

	void Awake()
	{
		// A later instance destroys its own object, so the first one stays the only instance.
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
	}

	void Start()
	{
		DontDestroyOnLoad(this);
	}

	public void RetrieveDeviceToken()
	{
		GetPushNotiDeviceToken();
	}

	public void OnDeviceTokenArrived(string token)
	{
		// Forwards the token only when a subscriber is attached.
		if(OnTokenArrived != null)
		{
			OnTokenArrived(token);
		}
	}

	static void GetPushNotiDeviceToken()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
            try
            {
                int playServiceStateValue = PlayServicesState();
                // A status of 0 means Play Services are available; for any other status no handler
                // is added and no callback fires.
                if (playServiceStateValue == 0)
                {
                    // The token arrives later through this event, not as a return value.
                    FirebaseMessaging.TokenReceived += (object sender, TokenReceivedEventArgs args) =>
					{
                        // Null or empty tokens are ignored.
                        if(args != null && args.Token != null && args.Token != String.Empty)
                        {
	                        Debug.Log("TOKEN: received");
	                        if(OnTokenArrived !=null)
                            {
                            	OnTokenArrived(args.Token);
                            }
                        }                        
                    };
                }
            } catch(Exception ex)
            {
                Debug.Log("FIREBASE ERROR: " + ex.ToString());
				Fabric.Crashlytics.Crashlytics.RecordCustomException("Push Notification", ex.ToString(), ex.StackTrace);                
                // On failure, subscribers receive null instead of a token.
                if (OnTokenArrived != null)
				{
					OnTokenArrived(null);
				}
            }
		}
		else if (OnTokenArrived != null)
		{
			OnTokenArrived(null);
		}
	}

	public static void RegisterForRemoteNotifications()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
		}
	}

    /// <summary>
    /// Calls GoogleApiAvailability.isGooglePlayServicesAvailable through JNI with the current Unity
    /// activity and returns the raw status code; it is called only from the Android branch.
    /// </summary>
    public static int PlayServicesState()
    {
        AndroidJavaClass googleApiClass = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
        AndroidJavaObject googleApiInstance = googleApiClass.CallStatic<AndroidJavaObject>("getInstance");

        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        int result = googleApiInstance.Call<int>("isGooglePlayServicesAvailable", activity);

        return result;
    }
}
