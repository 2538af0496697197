/*
 * Parses JSON text into the JObject and JArray tree and reads it through typed accessors. It
 * writes the tree back with ToJson and with the binary Serialize and Deserialize pair. It also
 * checks that malformed text, and writes to the shared empty objects, throw. Round trips compare
 * the written text, so any change to output formatting fails here.
 */
using System.Collections;
using System.IO;
using Brirario.Json;
using Xunit;

namespace Brirario.Tests.Framework
{
    // JSON read and written through JsonParser and the JValue tree.
    public class JsonTests
    {
        [Fact]
        public void ParsesReadsAndWritesBack()
        {
            // 1700000000000 is beyond int range, so it is read with AsLong. 1e3 has an exponent
            // yet reads as the int 1000.
            var obj = JsonParser.ParseObject("{\"a\":1,\"b\":[true,null,2.5],\"t\":1700000000000,\"e\":1e3,\"s\":\"x\\\"y\\n\"}");

            Assert.Equal(1, obj["a"].AsInt());
            Assert.True(obj["b"][0].AsBool());
            Assert.Equal("null", obj["b"][1].ToString());
            Assert.Equal(2.5, obj["b"][2].AsDouble());
            Assert.Equal(1700000000000L, obj["t"].AsLong());
            Assert.Equal(1000, obj["e"].AsInt());
            Assert.Equal("x\"y\n", obj["s"].AsString());
            // A missing key returns the default that was passed in.
            Assert.Equal("d", obj["zz"].AsString("d"));
            // An index past the end, and a key looked up on a number, both give the shared
            // JNull.Null instead of throwing.
            Assert.Same(JNull.Null, obj["b"][9]);
            Assert.Same(JNull.Null, obj["a"]["k"]);

            var back = JsonParser.ParseObject(obj.ToJson());
            Assert.Equal("x\"y\n", back["s"].AsString());
            Assert.Equal("[true,null,2.5]", back["b"].ToJson());

            var msg = new JObject();
            msg["cmd"] = 5;
            // 0.1f is written as 0.1, without the float's extra digits.
            msg["f"] = 0.1f;
            Assert.Equal("{\"cmd\":5,\"f\":0.1}", msg.ToJson());

            // The tree converts to Hashtable: numbers become double, arrays become ArrayList and
            // nested objects become Hashtable.
            Hashtable table = JsonParser.ParseObject("{\"n\":2,\"l\":[1,{\"k\":\"v\"}]}");
            Assert.Equal(2.0, table["n"]);
            Assert.Equal("v", ((Hashtable)((ArrayList)table["l"])[1])["k"]);
        }

        [Fact]
        public void SerializesAndDeserializes()
        {
            var obj = JsonParser.ParseObject("{\"a\":[1,\"s\",false,null,{\"b\":2}]}");
            var stream = new MemoryStream();
            obj.Serialize(new BinaryWriter(stream));
            // Rewinds the stream so the reader starts at the first written byte.
            stream.Position = 0;
            Assert.Equal(obj.ToJson(), JObject.Deserialize(new BinaryReader(stream)).ToJson());
        }

        [Fact]
        public void RejectsMalformedTextAndFrozenWrites()
        {
            Assert.Throws<JsonParseException>(() => JsonParser.ParseObject("{\"a\":1,}"));
            Assert.Throws<JsonParseException>(() => JsonParser.ParseArray("[1 2]"));
            Assert.Same(JObject.Empty, JsonParser.ParseObject(""));
            Assert.Throws<JsonObjectAccessException>(() => JObject.Empty["a"] = 1);
            Assert.Throws<JsonObjectAccessException>(() => JArray.Empty.Add(1));
            // Storing null under a key is refused, even on a fresh object.
            Assert.Throws<JsonObjectAccessException>(() => new JObject()["a"] = null);
        }
    }
}
