/*
 * Static helpers for a Unity game. They cover real-time waits, delayed calls and slow-motion
 * coroutines, list shuffling, gzip plus Base64 compression through lzip, rich-text color tags,
 * interpolation and easing curves, parsing and formatting of numbers, cash, times, distances and
 * store prices, hierarchy helpers, and camera captures to textures or PNG files. Most methods
 * stand alone. The delayed-call helpers and TakeScreenShot run through CGame.Instance, which hosts
 * the coroutines and supplies the main camera. The parse and format methods share static scratch
 * fields and one StringBuilder, and each call overwrites these before use, so no value carries
 * over between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;
using System.IO;
using System.Text;

public static class Util
{
    /// <summary>
    /// One generator is shared by every Shuffle call, so shuffles made back to back continue one
    /// sequence instead of each creating a new generator.
    /// </summary>
    private static System.Random rng = new System.Random();

    /// <summary>
    /// Counts real time from Time.realtimeSinceStartup, so it keeps running while Time.timeScale is
    /// lowered or zero (for example during BulletTime). It yields null once per frame until the
    /// time has passed, and ends at once when time is zero or negative.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }

    /// <summary>
    /// In-place Fisher–Yates shuffle running from the back. For Count 3, index 2 is swapped with a
    /// random index in 0..2, then index 1 with a random index in 0..1. Lists with 0 or 1 items are
    /// left unchanged.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        for(int i = list.Count; i > 1;)
        {
            // The loop tests i > 1 before decrementing, so the last pass has i == 1 and index 0 is
            // never chosen on its own.
            i--;
            int random = rng.Next(i + 1);
            T value = list[random];
            list[random] = list[i];
            list[i] = value;
        }
    }

    public static Color32 GetColor(byte[] bytes)
    {
        // Reads only the first three bytes as red, green and blue, so the array needs at least
        // three entries; alpha is always fully opaque.
        return new Color32(bytes[0], bytes[1], bytes[2], 255);
    }

    public static float Kmph_to_mps(float v)
    {
        // The factor is 1/3.6, the inverse of Mps_to_kmph: 36 km/h gives 10 m/s.
        return v * 0.2777777f;
    }

    public static float Mps_to_kmph(float v)
    {
        return v * 3.6f;
    }

    public static string CompressString(string source)
    {
        // Encodes to UTF-8, gzips into a 50000-byte scratch buffer at level 6 and Base64-encodes
        // the result. DecompressString(string) reverses this.
        byte[] bytes = Encoding.UTF8.GetBytes(source);
        byte[] zip = new byte[50000];
        // The returned count is used as the number of valid bytes in zip; the two flags are passed
        // to lzip unchanged.
        int count = lzip.gzip(bytes, zip, 6, true, true);
        byte[] compressed = new byte[count];
        // Copying only count bytes trims the scratch buffer, so Base64 covers just the compressed
        // data and not the unused tail.
        for(int i = 0; i < count; ++i)
        {
            compressed[i] = zip[i];
        }
        string result = Convert.ToBase64String(compressed);
        return result;
    }

    public static byte[] CompressBytes(byte[] source)
    {
        // Pairs with DecompressString(byte[]), which calls lzip.decompressBuffer, and not with
        // DecompressBytes, which calls unGzip.
        byte[] zip = lzip.compressBuffer(source, 6);
        return zip;
    }

    public static string DecompressBytes(byte[] zip)
    {
        byte[] compressedBytes = zip;
        byte[] deCompressedBytes = null;

        // The output size is not known in advance. Each attempt with a non-positive result is
        // retried with the buffer doubled, up to 11 attempts of 5000, 10000, … 5,120,000 bytes.
        int deCompressedLength = 5000;
        int length = -1;
        int count = 0;
        while(length <= 0 && count <= 10)
        {
            deCompressedBytes = new byte[deCompressedLength];
            length = lzip.unGzip(compressedBytes, deCompressedBytes, true, true);
            count++;
            deCompressedLength *= 2;
        }

        // A zero result after all attempts falls through and yields an empty string; only a
        // negative result reaches this error path.
        if (length < 0)
        {
            Debug.LogError("FATAL ERROR - DecompressBytes - length < 0");
            throw new Exception("length < 0; str: " + zip);
        }

        // Copies only the decompressed length, so the unused end of the oversized buffer is not
        // decoded as text.
        byte[] original = new byte[length];
        for(int i = 0; i < length; ++i)
        {
            original[i] = deCompressedBytes[i];
        }

        string result = Encoding.UTF8.GetString(original);

        return result;
    }

    public static string DecompressString(string zip)
    {
        // Reverses CompressString: Base64 decode first, then gunzip and UTF-8 decode.
        return DecompressBytes(Convert.FromBase64String(zip));
    }

    public static byte[] DecompressString(byte[] zip)
    {
        // Reverses CompressBytes and returns the raw bytes without text decoding.
        byte[] original = lzip.decompressBuffer(zip);
        return original;
    }

    public static string Colorize(float f, int colorCode = 2)
    {
        // The float is turned into text by string concatenation, which uses the current culture's
        // number format.
        return Colorize(f + string.Empty, colorCode);
    }

    /// <summary>
    /// Hex color strings without '#', picked by index in Colorize; index 2 is the default. Entries
    /// have either 3 or 6 digits, and both lengths are matched by regex_colorTag.
    /// </summary>
    static string[] colorCodes = new string[] {
        "fff",
        "112",
        "ac6",
        "CD8",
        "fc5",
        "B6B6B6",
        "D88",
		"DEEF33"
    };

    public static string Colorize(this string s, int colorCode = 2)
    {
        // colorCode must be 0..7, or the array lookup throws. The result is a Unity rich-text
        // color tag around s.
        return string.Format("<color=#{0}>{1}</color>", colorCodes[colorCode], s);
    }

    public static string Colorize(string s, string colorCode)
    {
        // Takes a raw hex string with no '#', such as the output of ColorToHexString.
        return string.Format("<color=#{0}>{1}</color>", colorCode, s);
    }

    /// <summary>
    /// The 6-digit alternative is listed first, so a full 6-digit code is removed whole rather than
    /// leaving three digits behind.
    /// </summary>
    private static readonly Regex regex_colorTag = new Regex(@"#([a-fA-F0-9]{6}|[a-fA-F0-9]{3})");

    public static string RemoveColorString(string s)
    {
        // Null or empty input returns an empty string instead of null.
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }

        // Order matters: removing the hex code turns "<color=#fc5>12</color>" into
        // "<color=>12</color>", which the next two replacements reduce to "12". Any other '#'
        // followed by 3 or 6 hex digits in the text is removed too, as are all square brackets.
        s = regex_colorTag.Replace(s, string.Empty);
        s = s.Replace("<color=>", string.Empty);
        s = s.Replace("</color>", string.Empty);
        s = s.Replace("[", string.Empty);
        s = s.Replace("]", string.Empty);

        return s;
    }

    public static Transform FindChildWithName(Transform root, string name)
    {
        // Depth-first, pre-order search that does not test root itself. Each child is checked,
        // then its whole subtree, before the next sibling. The first match wins; null means no
        // match.
        for(int i = 0; i < root.childCount; ++i)
        {
            if(root.GetChild(i).gameObject.name == name)
            {
                return root.GetChild(i);
            }
            else
            {
                Transform result = FindChildWithName(root.GetChild(i), name);
                if (result != null && result.gameObject.name == name)
                {
                    return result;
                }
            }
        }

        return null;
    }

    public static Vector3 Hermite(Vector3 P1, Vector3 T1, Vector3 P2, Vector3 T2, float t)
    {
        // Cubic Hermite basis: at t = 0 only h1 is 1, giving P1, and at t = 1 only h2 is 1, giving
        // P2. T1 and T2 shape the curve in between through h3 and h4.
        float t3 = Mathf.Pow(t, 3);
        float t2 = Mathf.Pow(t, 2);
        float h1 = 2 * t3 - 3 * t2 + 1;
        float h2 = -2 * t3 + 3 * t2;
        float h3 = t3 - 2 * t2 + t;
        float h4 = t3 - t2;

        Vector3 result = h1 * P1 + h2 * P2 + h3 * T1 + h4 * T2;
        return result;
    }

    public static float EaseBounce(float t, float b, float c, float d)
    {
        // t is elapsed time, b the start value, c the change and d the duration. Dividing t by d
        // maps it to 0..1. The range is split into four parabolic arcs at 1/2.75, 2/2.75 and
        // 2.5/2.75, and each later branch first moves t to its arc's centre. At t = d the last
        // branch gives 7.5625·(0.125/2.75)² + 0.984375 = 1, so the result is b + c.
        if ((t /= d) < (1.0f / 2.75f))
        {
            return c * (7.5625f * t * t) + b;
        }
        else if (t < (2.0f / 2.75f))
        {
            return c * (7.5625f * (t -= (1.5f / 2.75f)) * t + .75f) + b;
        }
        else if (t < (2.5 / 2.75))
        {
            return c * (7.5625f * (t -= (2.25f / 2.75f)) * t + .9375f) + b;
        }
        else
        {
            return c * (7.5625f * (t -= (2.625f / 2.75f)) * t + .984375f) + b;
        }
    }

    public static float Angle(Vector2 v1, Vector2 v2)
    {
        // The Vector2 arguments become Vector3 with z = 0, so the cross product's z sign shows the
        // turn direction. For (1,0) to (0,1) z is +1 and the result is +90; swapping them gives
        // −90. Vector3.Angle alone only returns 0..180.
        int sign = (Vector3.Cross(v1, v2).z < 0) ? -1 : 1;
        return sign * Vector3.Angle(v1, v2);
    }
    public static float Hermite(float start, float end, float value)
    {
        // Smoothstep-shaped blend that starts and ends slowly: value 0.25 gives weight 0.15625.
        // Mathf.Lerp clamps the weight to 0..1.
        return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
    }

    public static float Sinerp(float start, float end, float value)
    {
        // Ease-out: value 0.5 gives weight sin(π/4) ≈ 0.707, so it moves fast at first and slows
        // near end.
        return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
    }

    public static float Coserp(float start, float end, float value)
    {
        // Ease-in, the mirror of Sinerp: value 0.5 gives weight 1 − cos(π/4) ≈ 0.293.
        return Mathf.Lerp(start, end, 1f - Mathf.Cos(value * Mathf.PI * 0.5f));
    }

    public static Vector3 Coserp(Vector3 start, Vector3 end, float value)
    {
        return new Vector3(Coserp(start.x, end.x, value), Coserp(start.y, end.y, value), Coserp(start.z, end.z, value));
    }

    public static float Berp(float start, float end, float value)
    {
        // value is clamped here, but the final line does not clamp, so the result can pass end and
        // then settle. At value 0 the weight is 0, so the result is start. At value 1 the sine
        // term is multiplied by 0 and the trailing factor is 1, so the result is exactly end.
        value = Mathf.Clamp01(value);
        value = (Mathf.Sin(value * Mathf.PI * (0.2f + 2.5f * value * value * value)) * Mathf.Pow(1f - value, 2.2f) + value) * (1f + (1.2f * (1f - value)));
        return start + (end - start) * value;

    }

    public static float Berp2(float start, float end, float value)
    {
        // Same formula as Berp with different constants; both endpoints still map exactly to start
        // and end.
        value = Mathf.Clamp01(value);
        value = (Mathf.Sin(value * Mathf.PI * (0.2f + 2.3f * value * value * value)) * Mathf.Pow(1f - value, 2.1f) + value) * (1f + (1.1f * (1f - value)));
        return start + (end - start) * value;

    }

    public static Vector3 Berp(Vector3 start, Vector3 end, float value)
    {
        return new Vector3(Berp(start.x, end.x, value), Berp(start.y, end.y, value), Berp(start.z, end.z, value));
    }

    public static Vector3 Berp2(Vector3 start, Vector3 end, float value)
    {
        return new Vector3(Berp2(start.x, end.x, value), Berp2(start.y, end.y, value), Berp2(start.z, end.z, value));
    }

    public static float SmoothStep(float x, float min, float max)
    {
        // Clamps x into [min, max] and returns 3v² − 2v³ for v normalised to 0..1: x = 5 with
        // 0..10 gives 0.5. When min equals max the normalisation is 0/0.
        x = Mathf.Clamp(x, min, max);
        float v1 = (x - min) / (max - min);
        float v2 = (x - min) / (max - min);
        return -2 * v1 * v1 * v1 + 3 * v2 * v2;
    }

    public static float Lerp(float start, float end, float value)
    {
        // Unlike Mathf.Lerp this does not clamp: value 2 from 0 to 10 gives 20.
        return ((1.0f - value) * start) + (value * end);
    }

    public static Vector3 NearestPoint(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        // Projects point onto the infinite line through both points. Since the direction is
        // normalised, the divisor is about 1. For a zero-length line, Vector3.Normalize returns
        // the zero vector and the division becomes 0/0, which IsValid can detect.
        Vector3 lineDirection = Vector3.Normalize(lineEnd - lineStart);
        float closestPoint = Vector3.Dot(point - lineStart, lineDirection) / Vector3.Dot(lineDirection, lineDirection);
        return lineStart + (closestPoint * lineDirection);
    }

    public static Vector3 NearestPointStrict(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        Vector3 fullDirection = lineEnd - lineStart;
        Vector3 lineDirection = Vector3.Normalize(fullDirection);
        float closestPoint = Vector3.Dot(point - lineStart, lineDirection) / Vector3.Dot(lineDirection, lineDirection);
        // Clamping the distance along the line to 0..segment length keeps the result on the
        // segment. From (0,0,0) to (10,0,0), point (15,3,0) projects to 15, which is clamped to
        // 10, giving (10,0,0).
        return lineStart + (Mathf.Clamp(closestPoint, 0f, Vector3.Magnitude(fullDirection)) * lineDirection);
    }

    public static float Bounce(float x)
    {
        // A rectified sine whose frequency rises with (x + 1)² and whose height falls linearly to
        // 0 at x = 1; 6.28 is close to 2π.
        return Mathf.Abs(Mathf.Sin(6.28f * (x + 1f) * (x + 1f)) * (1f - x));
    }

    public static bool Approx(float val, float about, float range)
    {
        // The comparison is strict, so a difference exactly equal to range, or any range of 0,
        // returns false.
        return ((Mathf.Abs(val - about) < range));
    }

    public static bool Approx(Vector3 val, Vector3 about, float range)
    {
        // Comparing squared lengths gives the same result as comparing distances, without a square
        // root.
        return ((val - about).sqrMagnitude < range * range);
    }

    public static float Clerp(float start, float end, float value)
    {
        // Interpolates angles in degrees the short way around 360. From start 350 to end 10, end −
        // start = −340 < −180, so the result is 350 + 20·value: value 0.5 gives 360. The result is
        // not wrapped back into 0..360, and from 10 to 350 with value 1 it is −10.
        float min = 0.0f;
        float max = 360.0f;
        float half = Mathf.Abs((max - min) / 2.0f);
        float retval = 0.0f;
        float diff = 0.0f;
        if ((end - start) < -half)
        {
            diff = ((max - start) + end) * value;
            retval = start + diff;
        }
        else if ((end - start) > half)
        {
            diff = -((max - end) + start) * value;
            retval = start + diff;
        }
        else
        {
            retval = start + (end - start) * value;
        }
        return retval;
    }

    public static Vector3 ComputeSplinePoint(float t, int segmentNumber, Vector3[] controlPoints)
    {
        // Catmull-Rom style segment between controlPoints[segmentNumber] and [segmentNumber + 1].
        // It uses one neighbour on each side, so segmentNumber must be in 1..Length − 3. Null or
        // fewer than 4 points gives Vector3.zero.
        if (controlPoints == null || controlPoints.Length < 4)
        {
            return Vector3.zero;
        }

        Vector3 p0 = controlPoints[segmentNumber - 1];
        Vector3 p1 = controlPoints[segmentNumber];
        Vector3 p2 = controlPoints[segmentNumber + 1];
        Vector3 p3 = controlPoints[segmentNumber + 2];
        float tension = 0.5f;
        // Each tangent is half the difference between the neighbours on either side of its point,
        // so the curve passes through p1 and p2 smoothly.
        Vector3 m0 = (p2 - p0) * tension;
        Vector3 m1 = (p3 - p1) * tension;
        return (Util.Hermite(p1, m0, p2, m1, t));
    }

    public static Coroutine CallWithDelay(float delay, System.Action function)
    {
        // The coroutine is hosted on CGame.Instance. When there is none, function is never called
        // and null is returned; otherwise the handle can be passed to StopDelayedAction.
        if (CGame.Instance != null)
        {
            return CGame.Instance.StartCoroutine(CallWithDelayIE(delay, function));
        }
        return null;
    }

    public static void StopDelayedAction(Coroutine coroutine)
    {
        // Does nothing when CGame.Instance is absent.
        if (CGame.Instance != null)
        {
            CGame.Instance.StopCoroutine(coroutine);
        }
    }

    private static IEnumerator CallWithDelayIE(float delay, System.Action function)
    {
        // WaitForSeconds counts scaled time, so BulletTime stretches this delay, unlike
        // WaitForRealSeconds.
        yield return new WaitForSeconds(delay);
        function();
        yield break;
    }

    public static void SetLayerRecursively(this GameObject obj, int layer)
    {
        // foreach over a Transform visits its direct children; the recursion covers the whole
        // subtree. SetLayerRecursive does the same with an index loop.
        obj.layer = layer;

        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    public static void CallWithOneFrameDelay(System.Action function)
    {
        // Without CGame.Instance the message is logged and function is never called.
        if (CGame.Instance == null)
        {
            Logger.Log("AssetUnloadFailed");
            return;
        }
        CGame.Instance.StartCoroutine(CallWithOneFrameDelayIE(function));
    }

    private static IEnumerator CallWithOneFrameDelayIE(System.Action function)
    {
        // Yielding 0 resumes on the next frame, so function runs one frame later.
        yield return 0;
        function();
        yield break;
    }

    private static int tryParseIntRet = 0;

    public static int Int_TryParse(this string parseStr)
    {
        // Reset first, so a failed parse returns 0 and not the previous call's value.
        tryParseIntRet = 0;
        if (!int.TryParse(parseStr, out tryParseIntRet))
        {
            Debug.LogError("ERROR Parsing data: " + parseStr);

            // Out-of-range numbers are saturated: "3000000000" gives int.MaxValue and
            // "-3000000000" gives int.MinValue, though the error is still logged. Text that is not
            // a number, or is beyond long range, stays 0. This writes tryParseLongRet, which
            // Long_TryParse shares.
            if (long.TryParse(parseStr, out tryParseLongRet))
            {
                if (tryParseLongRet > int.MaxValue)
                {
                    tryParseIntRet = int.MaxValue;
                }
                else if (tryParseLongRet < int.MinValue)
                {
                    tryParseIntRet = int.MinValue;
                }
            }
        }
        return tryParseIntRet;
    }

    private static long tryParseLongRet = 0;

    public static long Long_TryParse(string parseStr)
    {
        tryParseLongRet = 0L;
        // Returns 0 and logs an error when the text is not a valid long.
        if (!long.TryParse(parseStr, out tryParseLongRet))
        {
            Debug.LogError("ERROR Parsing data: " + parseStr);
        }
        return tryParseLongRet;
    }

    private static float tryParseFloatRet = 0;

    public static float Float_TryParse(string parseStr)
    {
        tryParseFloatRet = 0;
        // Parses with the current culture's number format and returns 0, with a logged error, on
        // failure.
        if (!float.TryParse(parseStr, out tryParseFloatRet))
        {
            Debug.LogError("ERROR Parsing data: " + parseStr);
        }
        return tryParseFloatRet;
    }

    public static string FormatRomanNumber(int number)
    {
        // Greedy recursion: each step emits the largest numeral or subtractive pair that fits and
        // recurses on the remainder. 1994 gives M, then CM for 994, XC for 94 and IV for 4, so
        // "MCMXCIV". 0 and values outside 1..3999 give an empty string.
        if (number < 0 || number > 3999)
            return string.Empty;
        if (number < 1) return string.Empty;
        if (number >= 1000) return "M" + FormatRomanNumber(number - 1000);
        if (number >= 900) return "CM" + FormatRomanNumber(number - 900);
        if (number >= 500) return "D" + FormatRomanNumber(number - 500);
        if (number >= 400) return "CD" + FormatRomanNumber(number - 400);
        if (number >= 100) return "C" + FormatRomanNumber(number - 100);
        if (number >= 90) return "XC" + FormatRomanNumber(number - 90);
        if (number >= 50) return "L" + FormatRomanNumber(number - 50);
        if (number >= 40) return "XL" + FormatRomanNumber(number - 40);
        if (number >= 10) return "X" + FormatRomanNumber(number - 10);
        if (number >= 9) return "IX" + FormatRomanNumber(number - 9);
        if (number >= 5) return "V" + FormatRomanNumber(number - 5);
        if (number >= 4) return "IV" + FormatRomanNumber(number - 4);
        if (number >= 1) return "I" + FormatRomanNumber(number - 1);
        return string.Empty;
    }

    private static string cashStr = string.Empty;

    public static string FormatCash(this int cash, bool shorten = false)
    {
        // The sign is taken off first so that the grouping below works on a non-negative value.
        cashStr = cash < 0 ? "-" : string.Empty;
        if (cash < 0)
        {
            cash = -cash;
        }

        if(shorten)
        {
            // Short form: 2,500,000 gives "2.5M" through FormatFloat, 12,345 gives "12K" because
            // the thousands are truncated, and anything below 10,000 is returned as plain digits.
            if(cash >= 1000000)
            {
                return FormatFloat(cash / 1000000f) + "M";
            }
            else if(cash >= 10000)
            {
                return (cash / 1000) + "K";
            }

            return cash.ToString();
        }

        // Becomes true once a higher group has been written, so every lower group is padded to
        // three digits. 1,002,005 gives "1," + "002," + "005". A zero middle group becomes "000,",
        // so 1,000,000,007 gives "1,000,000,007".
        bool leadingZero = false;

        if (cash >= 1000000000)
        {
            cashStr += (cash / 1000000000) + ",";
            cash %= 1000000000;
            leadingZero = true;
        }

        if (cash >= 1000000)
        {
            cashStr += (leadingZero ? IntAddLeadingZero(cash / 1000000) : (cash / 1000000).ToString()) + ",";
            cash %= 1000000;
            leadingZero = true;
        }
        else if (leadingZero)
        {
            cashStr += "000,";
        }

        if (cash >= 1000)
        {
            cashStr += (leadingZero ? IntAddLeadingZero(cash / 1000) : (cash / 1000).ToString()) + ",";
            cash %= 1000;
            leadingZero = true;
        }
        else if (leadingZero)
        {
            cashStr += "000,";
        }

        cashStr += (leadingZero ? IntAddLeadingZero(cash) : cash.ToString());

        return cashStr;
    }

    public static string FormatCash(this long cash, bool shorten = false)
    {
        cashStr = cash < 0 ? "-" : string.Empty;
        if (cash < 0)
        {
            cash = -cash;
        }

        // Values of a million or more use the same "2.5M" form as the int version.
        if (shorten && cash >= 1000000)
        {
            return FormatFloat(cash / 1000000f) + "M";
        }

        // From 10,000 to 999,999 the value is divided by 1000 and grouped, then "K" is appended at
        // the end: 12,345 gives "12K".
        bool shortened = shorten && cash >= 10000;
        if (shortened)
        {
            cash = cash / 1000;
        }

        if (cash >= 1000000000)
        {
            cashStr += (cash / 1000000000) + ",";
        }

        if (cash >= 1000000)
        {
            // The cast applies to the remainder, which is below 1e9 and fits an int, before the
            // integer division. For 1,234,567 this gives 1, so "1," is written.
            int _tmp = (int)(cash % 1000000000) / 1000000;
            if (cash >= 1000000000)
            {
                cashStr += (IntAddLeadingZero(_tmp)) + ",";
            }
            else
            {
                cashStr += _tmp + ",";
            }
        }

        if (cash >= 1000)
        {

            // Pads this group only when a millions group came before. For 1,234,567 it writes
            // "234,", then "567", giving "1,234,567".
            int _tmp = (int)(cash % 1000000) / 1000;
            if (cash >= 1000000)
            {
                cashStr += (IntAddLeadingZero(_tmp)) + ",";
            }
            else
            {
                cashStr += _tmp + ",";
            }

            int _tmp2 = (int)(cash % 1000);

            cashStr += (IntAddLeadingZero(_tmp2));
        }
        else
        {
            cashStr += cash;
        }

        if (shortened)
        {
            cashStr += "K";
        }

        return cashStr;
    }

    public static string FormatOrdinal(int val)
    {
        int ones = val % 10;
        int tens = (val / 10) % 10;
        string suffix;

        // Any tens digit of 1 forces "th", so 11, 12, 13 and 112 all end in "th", while 21 gives
        // "21st" and 102 gives "102nd".
        if (tens == 1)
        {
            suffix = "th";
        }
        else
        {
            switch (ones)
            {
                case 1: suffix = "st"; break;
                case 2: suffix = "nd"; break;
                case 3: suffix = "rd"; break;
                default: suffix = "th"; break;
            }
        }

        return val.ToString() + suffix;
    }

    public static string FormatFloat(float val)
    {
        // Whole values print with no decimals (2.0 gives "2"), others with one (2.46 gives "2.5").
        // A small fraction can still print as "2.0", as 2.04 does.
        if (val - (int)val == 0)
        {
            return val.ToString("F0");
        }
        return val.ToString("F1");
    }

    public static string FormatDistance(int distance)
    {
        // Treats distance as thousandths and prints two truncated decimals after a comma: 1234
        // gives "1,23", and 1050 has tail 50, padded to "1,05".
        int tail = distance % 1000;
        return (distance / 1000) + "," + ((tail < 100) ? "0" : string.Empty) + (tail / 10);
    }

    public static string IntAddLeadingZero(int c)
    {
        // Pads to three digits for the cash groups: 7 gives "007", 42 gives "042", 123 stays
        // "123".
        string _tmp = string.Empty;
        if (c < 10)
        {
            _tmp = "00" + c;
        }
        else if (c < 100)
        {
            _tmp = "0" + c;
        }
        else
        {
            _tmp = string.Empty + c;
        }

        return _tmp;
    }

    public static List<int> CreateIntList(int param)    //! в диапазоне [0;param]
    {
        List<int> list = new List<int>();
        // Returns an empty list for param ≤ 0.
        if (param > 0)
        {
            // Steps by param/20 and truncates each step to an int, so small ranges repeat values.
            // For param 10 the step is 0.5, giving 0,0,1,1,…,9,9, then the final param is added.
            float iteration_count = (param) / 20f;
            for (float p = 0; p < param; p += iteration_count)
            {
                list.Add((int)p);
            }

            list.Add(param);
        }
        return list;
    }

    public static IEnumerator BulletTime(float scale, float duration)
    {
        // The starting fixedDeltaTime is saved so that it can be restored once time scale returns
        // to 1.
        float fdt = Time.fixedDeltaTime;

        while (Time.timeScale > scale)
        {
            // Time.deltaTime is scaled, so the slowdown itself slows as timeScale falls.
            // fixedDeltaTime is scaled by the same factor so that physics keeps the same number of
            // steps per real second.
            Time.timeScale = Mathf.Max(Time.timeScale - Time.deltaTime * 5, scale);
            Time.fixedDeltaTime = fdt * Time.timeScale;
            yield return new WaitForEndOfFrame();
        }

        Time.timeScale = scale;
        Time.fixedDeltaTime = fdt * scale;
        // The hold uses scaled time, so its real length is duration / scale: scale 0.2 and
        // duration 1 hold for about 5 real seconds.
        yield return new WaitForSeconds(duration);

        while (Time.timeScale < 1)
        {
            Time.timeScale += Time.deltaTime * 5;
            Time.fixedDeltaTime = fdt * Time.timeScale;
            yield return new WaitForEndOfFrame();
        }
        // The loop may overshoot 1, so both values are set exactly at the end.
        Time.timeScale = 1;
        Time.fixedDeltaTime = fdt;
    }

    public static void SetLayerRecursive(Transform tr, int layer)
    {
        tr.gameObject.layer = layer;
        for (int i = 0; i < tr.childCount; ++i)
        {
            SetLayerRecursive(tr.GetChild(i), layer);
        }
    }

    /// <summary>
    /// Digits used to find where the numeric part of a store price begins and ends.
    /// </summary>
    private static char[] NUM_CHARS = "0123456789".ToCharArray();

    public static string GetFormattedPrice(int priceDrop, string formattedPrice)
    {
        // Splits a store price into currency text and number, then divides by (1 − priceDrop/100)
        // to get the price before a discount of priceDrop percent. "$4.99" with priceDrop 50 gives
        // 4.99 / 0.5, shown as "$9.98". No digits, or a failed parse, gives an empty string.
        formattedPrice = formattedPrice.Trim();

        int index = formattedPrice.IndexOfAny(NUM_CHARS);
        if (index > 0)
        {
            string currency = formattedPrice.Substring(0, index);
            string price = formattedPrice.Substring(index);
            // Non-breaking and ordinary spaces used as digit grouping are removed before parsing.
            price = price.Replace('\u00A0' + string.Empty, string.Empty);
            price = price.Replace(" ", string.Empty);

            // A comma becomes the decimal point only when the text has no '.'. "4,99" becomes
            // "4.99", while "1,299.00" keeps its comma.
            if (price.IndexOf(".") == -1)
            {
                price = price.Replace(',', '.');
            }

            float value = 0;

            if (float.TryParse(price, out value))
            {
                value = value / (1f - priceDrop * 0.01f);
                return currency + value.ToString("F2");
            }
        }
        else if (index == 0)
        {
            // Here the number comes first, so everything after the last digit is kept as the
            // currency suffix. "4,99 EUR" with priceDrop 20 gives 4.99 / 0.8, shown as "6.24 EUR".
            int indexedNumber = formattedPrice.LastIndexOfAny(NUM_CHARS);

            string price = formattedPrice.Substring(0, indexedNumber + 1);
            string currency = formattedPrice.Substring(indexedNumber + 1);
            price = price.Replace(" ", string.Empty);
            price = price.Replace('\u00A0' + string.Empty, string.Empty);
            if (price.IndexOf(".") == -1)
            {
                price = price.Replace(',', '.');
            }

            float value = 0;

            if (float.TryParse(price, out value))
            {
                value = value / (1f - priceDrop * 0.01f);
                return value.ToString("F2") + currency;
            }
        }

        return string.Empty;
    }

    public static float GetPrice(string formattedPrice)
    {
        // Parses a store price the same way as GetFormattedPrice, without the discount step, and
        // returns −1 when there is no digit or the number does not parse.
        formattedPrice = formattedPrice.Trim();

        int index = formattedPrice.IndexOfAny(NUM_CHARS);
        if (index > 0)
        {
            string price = formattedPrice.Substring(index);
            price = price.Replace('\u00A0' + string.Empty, string.Empty);
            price = price.Replace(" ", string.Empty);

            if (price.IndexOf(".") == -1)
            {
                price = price.Replace(',', '.');
            }

            float value = 0;

            if (float.TryParse(price, out value))
            {
                return value;
            }
        }
        else if (index == 0)
        {
            int indexedNumber = formattedPrice.LastIndexOfAny(NUM_CHARS);

            string price = formattedPrice.Substring(0, indexedNumber + 1);
            price = price.Replace(" ", string.Empty);
            price = price.Replace('\u00A0' + string.Empty, string.Empty);
            if (price.IndexOf(".") == -1)
            {
                price = price.Replace(',', '.');
            }

            float value = 0;

            if (float.TryParse(price, out value))
            {
                return value;
            }
        }

        return -1;
    }

    /// <summary>
    /// Scratch fields shared by all the GetFormattedTime variants and ToTimeString, and reset on
    /// each call.
    /// </summary>
    private static float formattedMinutes = 0;
    private static float formattedSeconds = 0;
    private static string formattedTimeRet = "";

    public static string GetFormattedTime(float timer)
    {
        // Formats as mm:ss with minutes not capped at 59: 125 gives "02:05", 3725 gives "62:05".
        formattedMinutes = Mathf.Floor(timer / 60);
        formattedSeconds = Mathf.RoundToInt(timer % 60);

        formattedTimeRet = "";

        if (formattedMinutes < 10)
        {
            formattedTimeRet += "0" + formattedMinutes;
        }
        else
        {
            formattedTimeRet += formattedMinutes;
        }

        formattedTimeRet += ":";

        if (formattedSeconds < 10)
        {
            formattedTimeRet += "0" + Mathf.RoundToInt(formattedSeconds);
        }
        else
        {
            formattedTimeRet += formattedSeconds;
        }

        return formattedTimeRet;
    }

    public static string GetFormattedTime2(float timer)
    {
        // Writes only the parts that are non-zero, padding minutes and seconds to two digits: 3725
        // gives "1h 02m 05s", 125 gives "02m 05s", and 0 gives an empty string.
        formattedHours = Mathf.Floor(timer / 3600);
        formattedMinutes = Mathf.Floor((timer % 3600) / 60);
        formattedSeconds = Mathf.RoundToInt(timer % 60);

        formattedTimeRet = "";

        if (formattedHours > 0)
        {
            formattedTimeRet += formattedHours + "h" + " ";
        }


        if (formattedMinutes > 0)
        {
            if (formattedMinutes < 10)
            {
                formattedTimeRet += "0" + formattedMinutes + "m" + " ";
            }
            else
            {
                formattedTimeRet += formattedMinutes + "m" + " ";
            }
        }

        if (formattedSeconds > 0)
        {
            if (formattedSeconds < 10)
            {
                formattedTimeRet += "0" + Mathf.RoundToInt(formattedSeconds) + "s";
            }
            else
            {
                formattedTimeRet += formattedSeconds + "s";
            }
        }

        return formattedTimeRet;
    }

    /// <summary>
    /// Also used by the GetFormattedTime methods and ToTimeString above.
    /// </summary>
    private static float formattedHours = 0;
    private static float formattedDays = 0;

    private static readonly string DAYS = " days "
           , DAY = " day ";

    private static readonly string TIME_SEPARATOR = ":"
           , ZERO_TIME = "00:00"
           , ZERO = "0";

    public static string GetFormattedTime3(this float timer, bool needDays = true)
    {
        // Negative time is shown as "00:00".
        if (timer < 0)
        {
            return ZERO_TIME;
        }

        formattedDays = 0;
        formattedTimeRet = string.Empty;

        // The test is strictly greater, so exactly 86400 shows as "24:00:00". 90061 gives "1 day
        // ", then the remaining 3661 gives "01:01:01".
        if (needDays && timer > 24f * 3600f)
        {
            formattedDays = Mathf.Floor(timer / (24f * 3600f));
            timer -= formattedDays * 24f * 3600f;

            if (formattedDays > 1)
            {
                formattedTimeRet += formattedDays + DAYS;
            }
            else
            {
                formattedTimeRet += formattedDays + DAY;
            }
        }

        formattedHours = Mathf.Floor(timer / 3600f);
        formattedMinutes = Mathf.Floor((timer % 3600f) / 60f);
        // Seconds are floored here, while GetFormattedTime rounds them.
        formattedSeconds = Mathf.Floor(timer % 60f);

        // The hour field is kept whenever days were written, so a day plus five minutes shows "1
        // day 00:05:00".
        if (formattedHours > 0 || formattedDays > 0)
        {
            if (formattedHours >= 10)
            {
                formattedTimeRet += formattedHours + TIME_SEPARATOR;
            }
            else
            {
                formattedTimeRet += ZERO + formattedHours + TIME_SEPARATOR;
            }
        }

        if (formattedMinutes < 10)
        {
            formattedTimeRet += ZERO + formattedMinutes;
        }
        else
        {
            formattedTimeRet += formattedMinutes;
        }

        formattedTimeRet += TIME_SEPARATOR;

        if (formattedSeconds < 10)
        {
            formattedTimeRet += ZERO + Mathf.RoundToInt(formattedSeconds);
        }
        else
        {
            formattedTimeRet += formattedSeconds;
        }

        return formattedTimeRet;
    }

    public static string GetFormattedTime4(float timer)
    {
        // Shows hours and minutes only; seconds are dropped. 3900 gives "1 h 05 min ", 300 gives
        // "5 min ", and anything under a minute gives an empty string. Minutes are padded only
        // after an hour field.
        formattedHours = Mathf.Floor(timer / 3600);
        formattedMinutes = Mathf.Floor((timer % 3600) / 60);

        formattedTimeRet = string.Empty;

        if (formattedHours > 0)
        {
            formattedTimeRet += formattedHours + " h ";
        }

        if (formattedMinutes > 0)
        {
            if (formattedMinutes < 10 && formattedHours > 0)
            {
                formattedTimeRet += "0" + formattedMinutes + " min ";
            }
            else
            {
                formattedTimeRet += formattedMinutes + " min ";
            }
        }

        return formattedTimeRet;
    }

    private static string s5 = string.Empty;

    public static string GetFormattedTime5(TimeSpan ts)
    {
        // Compact countdown with at most two units. Zero or negative gives "OVER". From one day up
        // it shows days and hours (1 day 3 h 20 min gives "1d 3h"), from one hour up it shows
        // hours and minutes, and otherwise minutes and seconds (45 s gives "45s").
        s5 = string.Empty;
        if (ts.TotalSeconds <= 0)
        {
            s5 = "OVER";
        }
        else if (ts.TotalHours >= 1)
        {
            if (ts.Days >= 1)
            {
                s5 += ts.Days + "d";
                if (ts.Hours > 0)
                {
                    s5 += " " + ts.Hours + "h";
                }
                return s5;
            }
            else
            {
                s5 += ts.Hours + "h";
                if (ts.Minutes > 0)
                {
                    s5 += " " + ts.Minutes + "m";
                }
            }
        }
        else
        {
            if (ts.Minutes > 0)
            {
                s5 += ts.Minutes + "m ";
            }

            if (ts.Seconds > 0)
            {
                s5 += ts.Seconds + "s";
            }
        }
        return s5;
    }

    public static float ConvertReloadSpeedToTime(float spd)
    {
        // Simplifies to 40 · spd^(−0.1 − spd/30000). spd 1 gives 40, and above 1 a larger spd
        // gives a smaller result, because both the base and the negative exponent grow.
        return (spd / Mathf.Pow(spd, 1.1f + spd / 30000f)) * 40f;
    }

    public static string ColorToHexString(Color color)
    {
        // Color to Color32 maps 0..1 channels to 0..255. Alpha is dropped, and the six uppercase
        // hex digits come with no '#', ready for Colorize(string, string).
        Color32 c32 = (Color32)color;
        return c32.r.ToString("X2") + c32.g.ToString("X2") + c32.b.ToString("X2");
    }

    /// <summary>
    /// http://answers.unity3d.com/questions/458207/copy-a-component-at-runtime.html
    /// </summary>
    public static T CopyComponent<T>(T original, GameObject destination) where T : Component
    {
        // Adds a component of the original's runtime type, which may be derived from T.
        // Type.GetFields() with no flags returns only public fields, so properties and non-public
        // fields are not copied.
        Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        System.Reflection.FieldInfo[] fields = type.GetFields();
        foreach (System.Reflection.FieldInfo field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }
        return copy as T;
    }

    public static Texture2D GetBackgroundBlurRender()
    {
        Texture2D screenShot;

        // Returns null when ZZPostEffect.instance is absent. Otherwise the caller gets a new
        // half-screen-size texture.
        if (ZZPostEffect.instance == null)
        {
            return null;
        }

        int w = Screen.width / 2;
        int h = Screen.height / 2;

        Camera cam = ZZPostEffect.instance.gameObject.GetComponent<Camera>();

        screenShot = new Texture2D(w, h, TextureFormat.RGB24, false);
        screenShot.filterMode = FilterMode.Trilinear;

        RenderTexture rt = new RenderTexture(w, h, 24);
        // Directing the camera into the render texture makes the manual Render below draw there
        // instead of to the screen.
        cam.targetTexture = rt;

        // Saves the five effect settings so they can be put back right after the one forced
        // render.
        bool shaderState = ZZPostEffect.instance.Enable_Blur;
        float shaderIntensity = ZZPostEffect.instance.Blur_Intensity;
        bool blurState = ZZPostEffect.instance.Enable_SimpleOverlay;
        float overlayIntensity = ZZPostEffect.instance.SimpleOverlay_Intensity;
        float overlayOpacity = ZZPostEffect.instance.SimpleOverlay_Opacity;

        ZZPostEffect.instance.Enable_Blur = true;
        ZZPostEffect.instance.Blur_Intensity = 0.004f;
        ZZPostEffect.instance.Enable_SimpleOverlay = true;
        ZZPostEffect.instance.SimpleOverlay_Intensity = 1f;
        ZZPostEffect.instance.SimpleOverlay_Opacity = 0f;

        // Render runs at once, so the forced blur and overlay settings apply only to this frame's
        // capture and can be restored on the next lines.
        cam.Render();

        ZZPostEffect.instance.Enable_Blur = shaderState;
        ZZPostEffect.instance.Blur_Intensity = shaderIntensity;
        ZZPostEffect.instance.Enable_SimpleOverlay = blurState;
        ZZPostEffect.instance.SimpleOverlay_Intensity = overlayIntensity;
        ZZPostEffect.instance.SimpleOverlay_Opacity = overlayOpacity;

        // ReadPixels reads from RenderTexture.active, so the render texture must be made active
        // first; Apply then uploads the pixels.
        RenderTexture.active = rt;

        screenShot.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        screenShot.Apply();

        // Resetting the target and the active texture before destroying rt returns the camera to
        // normal screen rendering.
        cam.targetTexture = null;

        RenderTexture.active = null;

        UnityEngine.Object.DestroyImmediate(rt);

        return screenShot;
    }

    public static Vector2 GetCameraPlaneSize(Camera cam, float distance)
    {
        Vector2 result;
        result = new Vector2();

        // Height of the view at the given distance is 2·d·tan(fov/2), with the vertical
        // fieldOfView in degrees. Fov 60 at distance 10 gives about 11.55; aspect 16/9 then gives
        // a width of about 20.53. This holds for perspective cameras.
        result.y = 2f * distance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
        result.x = cam.aspect * result.y;

        return result;
    }

    public static Vector3 GetWorldScale(Transform transform)
    {
        // Multiplies local scales up the parent chain component by component, ignoring rotations.
        Vector3 worldScale = transform.localScale;
        Transform parent = transform.parent;

        while (parent != null)
        {
            worldScale = Vector3.Scale(worldScale, parent.localScale);
            parent = parent.parent;
        }

        return worldScale;
    }

    /// <summary>
    /// Shared by ToTimeString and ToDistance, and cleared with Length = 0 at the start of each.
    /// </summary>
    private static StringBuilder sb = new StringBuilder(32);
    /// <summary>
    /// Seconds per unit for GetTimeAgoString, with a month taken as 30 days and a year as 365.
    /// </summary>
    private const int _HOUR = 60 * 60
                    , _DAY = _HOUR * 24
                    , _WEEK = _DAY * 7
                    , _MONTH = _DAY * 30
                    , _YEAR = 365 * _DAY;

    private const string COMA = ","
           , ZERO_DIST = "0,00";

    /// <summary>
    /// Переводит время в секундах в строку.    
    /// Пример: 
    /// int a = 123321;
    /// Debug.Log(Util.ToTimeString(a));
    /// Будет выведено: 1 day 10:15:21
    /// </summary>
    /// <param name="time">Время в секундах</param>
    public static string ToTimeString(this int time, bool needDays = true)
    {
        // Zero or negative gives "00:00".
        if (time <= 0)
        {
            return ZERO_TIME;
        }

        sb.Length = 0;
        // Peels off seconds, minutes and hours by repeated division. With needDays, exactly 86400
        // gives "1 day 00:00:00"; without it, hours are unbounded, so 90061 gives "25:01:01".
        formattedSeconds = time % 60;

        time /= 60;
        formattedMinutes = time % 60;

        time /= 60;
        if (needDays)
        {
            formattedHours = time % 24;

            time /= 24;
            formattedDays = time;
        }
        else
        {
            formattedHours = time;
            formattedDays = 0;
        }

        if (formattedDays > 0)
        {
            sb.Append(formattedDays)
                .Append(formattedDays > 1 ? DAYS : DAY);
        }

        if (formattedHours > 0 || formattedDays > 0)
        {
            if (formattedHours < 10) sb.Append(ZERO);
            sb.Append(formattedHours)
                .Append(TIME_SEPARATOR);
        }

        if (formattedMinutes < 10) sb.Append(ZERO);
        sb.Append(formattedMinutes).Append(TIME_SEPARATOR);

        if (formattedSeconds < 10) sb.Append(ZERO);
        sb.Append(formattedSeconds);

        return sb.ToString();
    }

    public static string ToTimeString(this float timer, bool needDays = true)
    {
        if (timer <= 0)
        {
            return ZERO_TIME;
        }
        // Rounds up, so 0.2 seconds shows "00:01" and a running timer never reads "00:00" before
        // it ends.
        return ToTimeString(Mathf.CeilToInt(timer), needDays);
    }

    public static string ToTimeString(this double timer, bool needDays = true)
    {
        if (timer <= 0)
        {
            return ZERO_TIME;
        }
        // The value is narrowed to float before rounding up.
        return ToTimeString(Mathf.CeilToInt((float)timer), needDays);
    }

    /// <summary>
    /// Переводит дату в строку вида \"... назад\".
    /// </summary>
    /// <param name="dateTime">Дата, прошедшая до данного момента.</param>
    /// <param name="now">Текущая дата.</param>
    public static string GetTimeAgoString(this DateTime dateTime, DateTime now)
    {
        TimeSpan ts = now - dateTime;
        // Elapsed seconds, truncated. A date later than now gives a negative delta, which falls
        // into "just now".
        int delta = (int)ts.TotalSeconds;
        string s = string.Empty;

        if (delta < 1 * 60)
        {
            s = "just now";
        }
        else if (delta < 2 * 60)
        {
            s = "a min ago";
        }
        else if (delta < _HOUR)
        {
            // Below an hour, the Minutes component equals the total minutes; the same holds for
            // Hours below a day. Days is the whole-day count.
            s = ts.Minutes + " mins ago";
        }
        else if (delta < 120 * 60)
        {
            s = "an hour ago";
        }
        else if (delta < _DAY)
        {
            s = ts.Hours + " hrs ago";
        }
        else if (delta < 2 * _DAY)
        {
            s = "a day ago";
        }
        else if (delta < _MONTH)
        {
            s = ts.Days + " days ago";
        }
        else if (delta < 2 * _MONTH)
        {
            // 45 days falls below 2 · _MONTH (60 days) and reads "a month ago". 100 days reaches
            // the next branch and gives 100/30 = 3, "3 months ago".
            s = "a month ago";
        }
        else if (delta < _YEAR)
        {
            s = (ts.Days / 30) + " months ago";
        }
        else if (delta < 2 * _YEAR)
        {
            s = "a year ago";
        }
        else
        {
            s = (ts.Days / 365) + " years ago";
        }

        return s;
    }

    /// <summary>
    /// Переводит дистанцию из int в string. Пример: 1234 -> "1,23"
    /// </summary>
    public static string ToDistance(this int distance)
    {
        // Same layout as FormatDistance, but zero or negative returns "0,00" and the text is built
        // in the shared sb.
        if (distance <= 0) return "0,00";

        sb.Length = 0;
        int tail = distance % 1000;
        sb.Append(distance / 1000).Append(",");
        if (tail < 100) sb.Append("0");
        sb.Append(tail / 10);
        return sb.ToString();
    }

    /// <summary>
    /// Переводит дистанцию из float в string. Пример: 1234.5f -> "1,23"
    /// </summary>
    public static string ToDistance(this float distance)
    {
        // The cast truncates toward zero: 1234.9 becomes 1234, giving "1,23".
        return ToDistance((int)distance);
    }

    private static string ScreenShotPath
    {
        get
        {
            // The name carries a timestamp to the second, so two captures within the same second
            // get the same path.
            return string.Format("{0}/GCZ_{1}.png", Application.persistentDataPath, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
        }
    }

    public static string TakeScreenShot()
    {
        // Assumes CGame.Instance is set. Renders only MainCamera into a full-screen render
        // texture, so content drawn by other cameras is not captured.
        Camera c = CGame.Instance.MainCamera;
        if (c == null)
        {
            return null;
        }

        string screenshotPath = ScreenShotPath;
        int w = Screen.width;
        int h = Screen.height;
        RenderTexture rt = new RenderTexture(w, h, 24);
        c.targetTexture = rt;
        Texture2D ss = new Texture2D(w, h, TextureFormat.RGB24, false);
        c.Render();
        RenderTexture.active = rt;
        ss.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        c.targetTexture = null;
        RenderTexture.active = null;

        GameObject.Destroy(rt);

        byte[] bytes = ss.EncodeToPNG();

        try
        {
            // A failed write returns null instead of throwing. An existing file at the path is
            // overwritten.
            File.WriteAllBytes(screenshotPath, bytes);
        }
        catch (Exception)
        {
            return null;
        }

        return screenshotPath;
    }

    public static string TakeScreenShotWithGUI()
    {
        string screenshotPath = ScreenShotPath;
        // Unity captures the whole screen, including UI, at the end of the frame, so the file may
        // not exist yet when the path is returned.
        ScreenCapture.CaptureScreenshot(screenshotPath);

        return screenshotPath;
    }

    public static bool IsValid(this Vector3 v)
    {
        // Only NaN is checked; infinite components still count as valid.
        return !float.IsNaN(v.x) && !float.IsNaN(v.y) && !float.IsNaN(v.z);
    }
}
