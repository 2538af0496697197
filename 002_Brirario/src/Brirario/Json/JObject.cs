/*
 * JSON object value: a string-keyed dictionary of JValue that can be frozen against writes. It can
 * be written out as JSON text or binary, read back from binary, and converted to plain Dictionary
 * or Hashtable forms. Once the object is frozen, writes through Add, Remove, Clear or the indexer
 * setter are refused with JsonObjectAccessException. Serialize writes the pair count, then for
 * each pair the key, a type byte and the value's own encoding, and finally the frozen flag.
 * Deserialize reads them back in that order, recursing for nested objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Brirario.Json
{
	public class JObject : JValue, IDictionary<string, JValue>
	{
		private readonly Dictionary<string, JValue> _values = new Dictionary<string, JValue>();

		/// <summary>
		/// Built on first read and frozen, so the single shared instance cannot gain keys.
		/// </summary>
		private static JObject _empty;
		public static JObject Empty
		{
			get
			{
				if (_empty == null)
				{
					_empty = new JObject();
					_empty.Freeze();
				}
				return _empty;
			}
		}

		public override JValueType ValueType
		{
			get { return JValueType.Object; }
		}

		/// <summary>
		/// Set by Freeze; nothing in this class clears it, and IsReadOnly reports it.
		/// </summary>
		private bool _frozen;

		public JObject()
		{

		}

		/// <summary>
		/// A null dictionary gives an empty, writable object; the pairs are copied, not the
		/// dictionary itself.
		/// </summary>
		public JObject(Dictionary<string, JValue> values)
		{
			if (values == null)
				return;
			foreach (var pair in values)
			{
				_values.Add(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Each value goes through JValue.FromObject, so types it does not handle are stored as
		/// JNull.Null.
		/// </summary>
		public JObject(Dictionary<string, object> values)
		{
			if (values == null)
				return;
			foreach (var pair in values)
				_values.Add(pair.Key, JValue.FromObject(pair.Value));
		}

		/// <summary>
		/// Keys are made into strings with ToString; two keys with the same text make
		/// Dictionary.Add throw ArgumentException.
		/// </summary>
		public JObject(Hashtable table)
		{
			if (table == null)
				return;
			var e = table.GetEnumerator();
			while (e.MoveNext())
			{
				var key = e.Key.ToString();
				_values.Add(key, JValue.FromObject(e.Value));
			}
		}

		/// <summary>
		/// Freezing affects only this object's own pairs: nested JObject values stay writable
		/// unless they are frozen themselves.
		/// </summary>
		public void Freeze()
		{
			_frozen = true;
		}

		public override JObject AsObject()
		{
			return this;
		}

		public override string ToJson()
		{
			var builder = new StringBuilder();
			ToJson(builder);
			return builder.ToString();
		}

		/// <summary>
		/// Pairs follow the dictionary's enumeration order, separated by commas with no spaces.
		/// Keys are appended as they are, and values write themselves. Key a with JString x gives
		/// {"a":"x"}.
		/// </summary>
		public override void ToJson(StringBuilder builder)
		{
			builder.Append("{");
			var first = true;
			foreach (var pair in _values)
			{
				if (!first)
					builder.Append(",");
				first = false;
				builder.Append("\"");
				builder.Append(pair.Key);
				builder.Append("\":");
				pair.Value.ToJson(builder);
			}
			builder.Append("}");
		}

		public override string ToString()
		{
			// Braces are doubled so the text reads literally if used as a composite format string:
			// {"a":"x"} becomes {{"a":"x"}}.
			return this.ToJson().Replace("{", "{{").Replace("}", "}}");
		}

		public override void Serialize(BinaryWriter writer)
		{
			writer.Write(_values.Count);
			foreach (var pair in _values)
			{
				writer.Write(pair.Key);
				// The type byte lets Deserialize choose the matching reader for the value that
				// follows.
				writer.Write((byte)pair.Value.ValueType);
				pair.Value.Serialize(writer);
			}
			writer.Write(_frozen);
		}

		public static JObject Deserialize(BinaryReader reader)
		{
			var output = new JObject();

			var count = reader.ReadInt32();
			for (var i = 0; i < count; i++)
			{
				var key = reader.ReadString();

				var type = (JValueType) reader.ReadByte();
				JValue value = null;
				// A type byte outside these cases leaves value null, so nothing is stored for that
				// key.
				switch (type)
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
						value = Deserialize(reader);
						break;
					case JValueType.String:
						value = JString.Deserialize(reader);
						break;
				}

				// Indexing instead of Add keeps the last value for a repeated key.
				if (value != null)
					output._values[key] = value;
			}
			// The frozen flag is the last item Serialize writes.
			if (reader.ReadBoolean())
				output.Freeze();
			return output;
		}

		#region IDictionary<string, JValue>

		public void Add(string key, JValue value)
		{
			if (_frozen)
				throw new JsonObjectAccessException("Attempting to set key on readonly object");
			if (value == null)
				throw new JsonObjectAccessException("Attempting to add null value to object");
            _values.Add(key, value);
		}

		public void Add(KeyValuePair<string, JValue> pair)
		{
			if (_frozen)
				throw new JsonObjectAccessException("Attempting to set key on readonly object");
			if (pair.Value == null)
				throw new JsonObjectAccessException("Attempting to add null value to object");
			_values.Add(pair.Key, pair.Value);
		}

		public bool Remove(string key)
		{
			if (_frozen)
				throw new JsonObjectAccessException("Attempting to remove on readonly object");

			return _values.Remove(key);
		}

		/// <summary>
		/// Removes only when the stored value equals the given one. A mismatch returns false
		/// without the frozen check, which only Remove(string) performs.
		/// </summary>
		public bool Remove(KeyValuePair<string, JValue> pair)
		{
			if (!Contains(pair))
				return false;

			return Remove(pair.Key);
		}

		public void Clear()
		{
			if (_frozen)
				throw new JsonObjectAccessException("Attempting to clear readonly object");

			_values.Clear();
		}

		public bool ContainsKey(string key)
		{
			return _values.ContainsKey(key);
		}

		public bool Contains(KeyValuePair<string, JValue> pair)
		{
			JValue value;
			if (!_values.TryGetValue(pair.Key, out value))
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
		/// Missing keys read as JNull.Null instead of throwing; the setter replaces the value of an
		/// existing key.
		/// </summary>
		public override JValue this[string key]
		{
			get
			{
				JValue value;
				if (_values.TryGetValue(key, out value))
					return value;
				return JNull.Null;
			}
			set
			{
				if (_frozen)
					throw new JsonObjectAccessException("Attempting to set key on readonly object");
				if (value == null)
					throw new JsonObjectAccessException("Attempting to set null value to object");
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

		public bool IsReadOnly
		{
			get { return _frozen; }
		}

		#endregion

		#region IEnumerator<..>

		public IEnumerator<KeyValuePair<string, JValue>> GetEnumerator()
		{
			return _values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _values.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Copies references, so the new dictionary shares the same JValue instances.
		/// </summary>
		public static implicit operator Dictionary<string, JValue>(JObject obj)
		{
			var output = new Dictionary<string, JValue>();
			if (obj != null)
			{
				foreach (var value in obj)
				{
					output.Add(value.Key, value.Value);
				}
			}
			return output;
		}

		/// <summary>
		/// Nested arrays and objects go through JArray's and this class's conversions, so the
		/// result holds plain lists and dictionaries; numbers become boxed doubles.
		/// </summary>
		public static implicit operator Dictionary<string, object>(JObject obj)
		{
			var list = new Dictionary<string, object>();
			if (obj != null)
			{
				foreach (var value in obj)
				{
					var type = value.Value.ValueType;
					switch (type)
					{
						case JValueType.Array:
							var jarray = (List<object>)value.Value.AsArray();
							list.Add(value.Key, jarray);
							break;

						case JValueType.Object:
							var jobject = (Dictionary<string, object>)value.Value.AsObject();
							list.Add(value.Key, jobject);
							break;

						case JValueType.Boolean:
							list.Add(value.Key, value.Value.AsBool());
							break;

						case JValueType.Null:
							list.Add(value.Key, null);
							break;

						case JValueType.Number:
							list.Add(value.Key, value.Value.AsDouble());
							break;

						case JValueType.String:
							list.Add(value.Key, value.Value.AsString());
							break;
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Same mapping as the Dictionary conversion, with ArrayList and Hashtable used for nested
		/// values.
		/// </summary>
		public static implicit operator Hashtable(JObject obj)
		{
			var output = new Hashtable();
			if (obj != null)
			{
				foreach (var value in obj)
				{
					var type = value.Value.ValueType;
					switch (type)
					{
						case JValueType.Array:
							var jarray = (ArrayList)value.Value.AsArray();
							output.Add(value.Key, jarray);
							break;

						case JValueType.Object:
							var jobject = (Hashtable)value.Value.AsObject();
							output.Add(value.Key, jobject);
							break;

						case JValueType.Boolean:
							output.Add(value.Key, value.Value.AsBool());
							break;

						case JValueType.Null:
							output.Add(value.Key, null);
							break;

						case JValueType.Number:
							output.Add(value.Key, value.Value.AsDouble());
							break;

						case JValueType.String:
							output.Add(value.Key, value.Value.AsString());
							break;
					}
				}
			}
			return output;
		}

	}
}
