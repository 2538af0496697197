/*
 * A JSON object that stays editable until it is frozen. It is a string-keyed dictionary of
 * non-null JValue entries that can write itself as JSON text and read or write itself in a binary
 * format. Every member that changes entries checks _frozen first and throws
 * JsonObjectAccessException once Freeze has been called, so one shared Empty instance can be
 * handed out without callers altering it. Serialize writes the entry count, then the key, a type
 * byte and the payload for each entry, and finally the frozen flag. Deserialize reads them back in
 * that order, picks each value's reader from the type byte and recurses for nested objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Brirario.Json
{
    public class JObject : JValue, IDictionary<string, JValue>
    {
        #region Static members

        /// <summary>
        /// Created on the first read of Empty and reused after that.
        /// </summary>
        private static JObject _empty;

        /// <summary>
        /// Shared empty object, frozen when it is created, so any Add, indexer set, Remove or Clear
        /// on it throws. JValue.AsObject returns it for values that are not objects.
        /// </summary>
        public static JObject Empty
        {
            get
            {
                if(_empty == null)
                {
                    _empty = new JObject();
                    _empty.Freeze();
                }
                return _empty;
            }
        }
        #endregion
        #region Properties

        private readonly Dictionary<string, JValue> _values = new Dictionary<string, JValue>();
        /// <summary>
        /// One-way flag: nothing in this class resets it, and Deserialize restores it from the
        /// stream.
        /// </summary>
        private bool _frozen;
        #endregion

        public override JValueType ValueType
        {
            get { return JValueType.Object; }
        }

        public void Freeze()
        {
            _frozen = true;
        }

        #region JValue implementation

        public override JObject AsObject()
        {
            return this;
        }

        public override string ToJson()
        {
            StringBuilder builder = new StringBuilder();
            ToJson(builder);
            return builder.ToString();
        }

        /// <summary>
        /// Puts a comma before every entry except the first. For example, entries a=1 and b=true
        /// give {"a":1,"b":true}, and an empty object gives {}. Keys are written between quotes as
        /// they are, and each value appends itself through its own ToJson(builder).
        /// </summary>
        public override void ToJson(StringBuilder builder)
        {
            builder.Append("{");

            bool firstOut = true;
            foreach(KeyValuePair<string, JValue> pair in _values)
            {
                if(!firstOut)
                    builder.Append(",");
                firstOut = false;

                builder.Append("\"");
                builder.Append(pair.Key);
                builder.Append("\":");
                pair.Value.ToJson(builder);
            }

            builder.Append("}");
        }

        /// <summary>
        /// Doubles every brace, which is how literal braces are escaped in .NET composite format
        /// strings, so {"a":1} becomes {{"a":1}}.
        /// </summary>
        public override string ToString()
        {
            string json = ToJson();
            return json.Replace("{", "{{").Replace("}", "}}");
        }

        /// <summary>
        /// Layout for each entry: the key as a BinaryWriter length-prefixed string, the ValueType
        /// cast to one byte, then the value's own payload. Deserialize reads these fields in
        /// exactly this order.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(_values.Count);
            foreach(KeyValuePair<string, JValue> pair in _values)
            {
                writer.Write(pair.Key);
                writer.Write((byte)pair.Value.ValueType);
                pair.Value.Serialize(writer);
            }

            // The frozen flag follows all the entries, so Deserialize applies it only after every
            // entry is in place.
            writer.Write(_frozen);
        }

        public static JObject Deserialize(BinaryReader reader)
        {
            JObject output = new JObject();
            int count = reader.ReadInt32();
            for(int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                // Boolean and Null are read here directly: one bool for Boolean and no payload for
                // Null, and both map to shared instances.
                byte b = reader.ReadByte();
                JValueType type = (JValueType)b;
                JValue value = null;
                switch(type)
                {
                    case JValueType.Array:
                        value = JArray.Deserialize(reader);
                        break;
                    case JValueType.Boolean:
                        value = reader.ReadBoolean() ? JBoolean.True : JBoolean.False;
                        break;
                    case JValueType.Null:
                        value = JNull.Null;
                        break;
                    case JValueType.Number:
                        value = JNumber.Deserialize(reader);
                        break;
                    case JValueType.Object:
                        value = JObject.Deserialize(reader);
                        break;
                    case JValueType.String:
                        value = JString.Deserialize(reader);
                        break;
                }
                // A type byte that matches no case leaves value null, and that key is left out of
                // the result.
                if(value != null)
                    output._values[key] = value;
            }

            // Entries were written straight into _values, which skips the frozen check, so
            // freezing last never blocks the reads above.
            if(reader.ReadBoolean())
                output.Freeze();
            return output;
        }

        #endregion

        #region IDictionary impl

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, whereas the indexer setter overwrites it.
        /// Rejecting null keeps every stored value non-null, which Contains depends on when it
        /// calls value.Equals.
        /// </summary>
        public void Add(string key, JValue value)
        {
            if(_frozen) throw new JsonObjectAccessException("Attempting to set key on readonly object");
            if(value == null) throw new JsonObjectAccessException("Attempting to add null value to object");
            _values.Add(key, value);
        }

        public void Add(KeyValuePair<string, JValue> pair)
        {
            if(_frozen) throw new JsonObjectAccessException("Attempting to set key on readonly object");
            if(pair.Value == null) throw new JsonObjectAccessException("Attempting to add null value to object");
            _values.Add(pair.Key, pair.Value);
        }

        /// <summary>
        /// Removes the entry only when its key holds a value that Equals the given one. On a
        /// mismatch it returns false before reaching Remove(key), so a frozen object does not throw
        /// in that case.
        /// </summary>
        public bool Remove(KeyValuePair<string, JValue> pair)
        {
            if(!Contains(pair)) return false;
            return Remove(pair.Key);
        }

        public bool Remove(string key)
        {
            if(_frozen) throw new JsonObjectAccessException("Attempting to remove on readonly object");
            return _values.Remove(key);
        }

        /// <summary>
        /// Throws on a frozen object even when the object is already empty.
        /// </summary>
        public void Clear()
        {
            if(_frozen) throw new JsonObjectAccessException("Attempting to clear readonly object");
            _values.Clear();
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<string, JValue> pair)
        {
            JValue value;
            if(!_values.TryGetValue(pair.Key, out value))
                return false;
            return value.Equals(pair.Value);
        }

        public bool TryGetValue(string key, out JValue value)
        {
            return _values.TryGetValue(key, out value);
        }

        public void CopyTo(KeyValuePair<string, JValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, JValue>>)_values).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Reading a missing key returns JNull.Null instead of throwing. Writing overwrites an
        /// existing key and goes through the same frozen and null checks as Add.
        /// </summary>
        public override JValue this[string key]
        {
            get
            {
                JValue ret;
                if(_values.TryGetValue(key, out ret)) return ret;
                return JNull.Null;
            }
            set
            {
                if(_frozen) throw new JsonObjectAccessException("Attempting to set key on readonly object");
                if(value == null) throw new JsonObjectAccessException("Attempting to set null value to object");
                _values[key] = value;
            }
        }

        public ICollection<string> Keys
        {
            get { return _values.Keys; }
        }

        public ICollection<JValue> Values
        {
            get { return _values.Values; }
        }

        public int Count
        {
            get { return _values.Count; }
        }

        /// <summary>
        /// Reports the frozen flag, so a frozen object shows as read-only through ICollection.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _frozen; }
        }

        public IEnumerator<KeyValuePair<string, JValue>> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        #endregion

    }
}
