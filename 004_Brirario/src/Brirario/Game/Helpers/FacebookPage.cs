/*
 * Opens the game's Facebook page, using the Facebook app's page scheme when the main Facebook app
 * package is installed on the Android device and the web address otherwise.
 */
using Brirario.Logging;
using UnityEngine;

namespace Brirario.Game.Helpers
{
    public class FacebookPage
    {
        private static string bundleID_Facebook = "com.facebook.katana";
        private static string bundleID_FacebookLite = "com.facebook.lite";

        private static string schemeWebBrowser = "http://www.facebook.com/";
        private static string schemeApp        = "fb://page/";
        
        private static string pageID = "YOUR_FACEBOOK_PAGE_ID";

        public static void OpenPage()
        {
            if(IsAppInstalled(bundleID_Facebook))
            {
                Application.OpenURL(schemeApp + pageID);
            }
            else
            {
                Application.OpenURL(schemeWebBrowser + pageID);
            }
        }

        private static bool IsAppInstalled(string bundleId)
        {
            // Goes through Unity's Java bridge to the current activity's PackageManager, fetches
            // the list of installed packages and compares each package name to bundleId; returns
            // true on the first exact match and false if none matches.
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
            // Flags value 0 asks Android for plain package info, which is enough to read
            // packageName.
            AndroidJavaObject launchIntent = packageManager.Call<AndroidJavaObject>("getInstalledPackages", new object[] { 0 });

            int size = launchIntent.Call<int>("size");
            for (int i = 0; i < size; i++)
            {
                AndroidJavaObject jo = launchIntent.Call<AndroidJavaObject>("get", new object[] { i });
                string jo_packageName = jo.Get<string>("packageName");
                if (jo_packageName.CompareTo(bundleId) == 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
