/*
 * Checks the extension helpers for hex, Unix time, lists, random ranges, transforms and expression
 * symbols. It also checks JObjectBodyParser, fed through the small Request class. Request answers
 * as a UTF-8 POST whose body stream the caller sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Brirario.Network;
using Brirario.Utils;
using Xunit;

namespace Brirario.Tests.Framework
{
    // The utilities and the HTTP body parser.
    public class UtilsTests
    {
        /// <summary>
        /// Only Stream is set per test; the other members return fixed values.
        /// </summary>
        class Request : IRequest
        {
            public Stream Stream { get; set; }
            public Encoding ContentEncoding { get { return Encoding.UTF8; } }
            public string HttpMethod { get { return "POST"; } }
            public Uri Url { get { return null; } }
            public string RemoteEndPoint { get { return null; } }
            public IEnumerable<string> Headers { get { return new string[0]; } }
            public string GetHeaderValue(string header) { return null; }
        }

        static void Target(int x) { }

        [Fact]
        public void UtilitiesWork()
        {
            Assert.Equal("00ff10", new byte[] { 0, 255, 16 }.Encode());
            Assert.Equal(new byte[] { 0, 255, 16 }, "00ff10".Decode());
            // Empty text decodes to null, not to an empty array.
            Assert.Null("".Decode());

            var when = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            // The time is UTC, so the round trip compares equal.
            Assert.Equal(when, DateTimeUtils.FromUnixTimestamp(when.ToUnixTimestamp()));

            var list = new List<int> { 1, 2, 3 };
            // 2 is already present, so nothing is added.
            list.AddUnique(2);
            list.RemoveFast(9);
            list.RemoveFast(1);
            // RemoveFast(9) finds nothing. RemoveFast(1) moves the last element into the removed
            // slot, so [1, 2, 3] becomes [3, 2] and order is not kept.
            Assert.Equal(new[] { 3, 2 }, list);

            // The hash depends on the order of its arguments.
            Assert.NotEqual(NumericUtils.HashInts(1, 2), NumericUtils.HashInts(2, 1));
            var rand = new Random(1);
            var r = rand.Range(2f, 3f);
            Assert.InRange(r, 2f, 3f);
            Assert.Throws<ArgumentOutOfRangeException>(() => rand.Range(3, 2));

            var root = new UnityEngine.GameObject("root");
            new UnityEngine.GameObject("child").transform.SetParent(root.transform, false);
            root.transform.DestroyChildren();
            // Checked after one engine step, since Unity destroys objects at the end of the frame.
            UnityEngine.EngineHost.Step(0.02f);
            Assert.Equal(0, root.transform.childCount);

            Assert.Equal("Target", SymbolUtils.GetMethodInfo<int>(x => Target(x)).Name);
            // The body is not a method call, so no method can be taken from it.
            Assert.Throws<ArgumentException>(() => SymbolUtils.GetMethodInfo<int, int>(x => x + 1));
        }

        [Fact]
        public void BodyParserReadsJsonAndSwallowsBadBodies()
        {
            var good = new JObjectBodyParser(new Request { Stream = new MemoryStream(Encoding.UTF8.GetBytes("{\"a\":3}")) });
            Assert.Equal(3, good.Data["a"].AsInt());
            var bad = new JObjectBodyParser(new Request { Stream = new MemoryStream(Encoding.UTF8.GetBytes("{\"a\":")) });
            // A truncated body gives empty Data instead of an exception.
            Assert.Equal(0, bad.Data.Count);
        }
    }
}
