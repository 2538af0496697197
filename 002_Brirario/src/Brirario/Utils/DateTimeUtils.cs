using System;

namespace Brirario.Utils {
    public static class DateTimeUtils {
        static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        
        // Convert a DateTime to Unix Time
        public static long ToUnixTimestamp(this DateTime dateTime){ 
            // Non-UTC values are converted first; Convert.ToInt64 rounds to the nearest second, so
            // 1.6 s gives 2.
            return Convert.ToInt64((dateTime.ToUniversalTime() - _epoch).TotalSeconds); 
        } 

        // Convert a Unix Time to a DateTime
        public static DateTime FromUnixTimestamp(long unixTime){ 
            // The result is a UTC DateTime; for example, 86400 gives 1970-01-02 00:00 UTC.
            return _epoch.AddMilliseconds(unixTime * 1000); 
        } 
    }
}
