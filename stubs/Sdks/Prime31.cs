// Stand-in for the Prime31 plugins (Etcetera, Flurry Analytics, P31RestKit JSON): sharing and analytics do nothing; Json.encode is real, through MiniJSON.
namespace Prime31
{
    public static class EtceteraAndroid
    {
        public static void shareImageWithNativeShareIntent(string pathToImage, string chooserText)
        {
        }
    }

    public static class FlurryAnalytics
    {
        public static void setUserID(string userId)
        {
        }
    }

    public static class Json
    {
        public static string encode(object obj)
        {
            return MiniJSON.JsonEncode(obj);
        }
    }
}

namespace P31 { }
namespace P31RestKit { }
namespace p31.rest.json { }
namespace p31.rest.request { }
