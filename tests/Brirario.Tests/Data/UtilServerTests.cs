/*
 * Checks the server formatting helpers against fixed inputs. It also checks that the parse helpers
 * return zero on bad text instead of throwing.
 */
using System;
using Xunit;

namespace Brirario.Tests.Data
{
    // Server utilities (formatting, parsing).
    public class UtilServerTests
    {
        [Fact]
        public void CashAndTimeFormatting()
        {
            Assert.Equal("1,234,567", Util_Server.FormatCash(1234567));
            Assert.Equal("-1,234", Util_Server.FormatCash(-1234));
            Assert.Equal("1,004,321", Util_Server.FormatCash(1004321));
            // The true flag gives the short form, so 25300 comes out as 25K.
            Assert.Equal("25K", Util_Server.FormatCash(25300, true));
            Assert.Equal("2,000,000,000", Util_Server.FormatCash(2000000000));
            // Values past int range take the long overload and keep the comma grouping.
            Assert.Equal("12,345,678,901", Util_Server.FormatCash(12345678901L));

            // 90061 seconds is 86400 + 3600 + 60 + 1, which gives one day and 01:01:01.
            Assert.Equal("1 day 01:01:01", 90061.ToTimeString_SERVER());
            Assert.Equal("00:59", 59.ToTimeString_SERVER());
            Assert.Equal("01:00:00", 3600.ToTimeString_SERVER(false));
            // Negative durations come out as zero.
            Assert.Equal("00:00", (-5).ToTimeString_SERVER());
            DateTime now = new DateTime(2030, 1, 1);
            // The reference time is passed in, so the result does not depend on the clock.
            Assert.Equal("3 days ago", now.AddDays(-3).GetTimeAgoString_SERVER(now));
            Assert.Equal("22nd", Util_Server.FormatOrdinal(22));
            Assert.Equal("MCMXCIV", Util_Server.FormatRomanNumber(1994));
        }

        [Fact]
        public void GarbageParsesToZero()
        {
            // One trailing non-digit makes the whole text bad, so the result is 0 and not a
            // partial 12.
            Assert.Equal(0, Util_Server.Int_TryParse("12a"));
            Assert.Equal(0, Util_Server.Int_TryParse(null));
            Assert.Equal(0L, Util_Server.Long_TryParse("x"));
            Assert.Equal(2.5f, Util_Server.Float_TryParse("2.5"));
            Assert.Equal("", Util_Server.FormatRomanNumber(4000));
        }
    }
}
