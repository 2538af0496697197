// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a sign-in service, so nobody is ever signed in and every log-in comes back cancelled.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult { }
    public interface IAppLinkResult : IResult { }
    public interface IPayResult : IResult { }

    public class AccessToken
    {
        public string UserId { get; private set; }
    }

    /// <summary>
    /// The answer of a request that did not go through: cancelled, no error, no access token.
    /// </summary>
    class CancelledResult : ILoginResult, IAccessTokenRefreshResult, IGraphResult, IAppLinkResult, IPayResult
    {
        public string Error { get { return null; } }
        public bool Cancelled { get { return true; } }
        public string RawResult { get { return "{\"cancelled\":true}"; } }
        public AccessToken AccessToken { get { return null; } }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return false; } }

        /// <summary>
        /// Only onInitComplete is used here, and it is called before Init returns; the real SDK
        /// uses the app id and settings it is given.
        /// </summary>
        public static void Init(string appId, string clientToken, bool cookie, bool logging, bool status, bool xfbml, bool frictionlessRequests, string authResponse, string javascriptSDKLocale, HideUnityDelegate onHideUnity, InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Answer(callback);
        }

        public static void LogOut()
        {
        }

        public static void ActivateApp()
        {
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
        }

        /// <summary>
        /// Every request here is answered at once, before the calling method returns, with a
        /// cancelled result and no access token; the real SDK first shows its dialog or asks
        /// Facebook.
        /// </summary>
        static void Answer<T>(FacebookDelegate<T> callback) where T : IResult
        {
            if (callback != null)
            {
                callback((T)(IResult)new CancelledResult());
            }
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
            {
                Answer(callback);
            }

            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback)
            {
                Answer(callback);
            }
        }

        public static class Canvas
        {
            public static void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax, string requestId, string pricepointId, string testCurrency, FacebookDelegate<IPayResult> callback)
            {
                Answer(callback);
            }
        }
    }
}
