/*
 * Holds a JSON array as a list of JValue, writes it as JSON text or in a binary form that
 * Deserialize reads back, and converts it into plain .NET lists. Every change goes through
 * CheckWrite, so once Freeze has run any write throws, while a read at a bad index gives JNull
 * instead of throwing. The shared Empty instance is frozen for that reason: it can be handed to
 * any caller without one caller filling it for the others.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Brirario.Json
{
	/// <summary>
	/// A JSON array backed by a list. Like JObject, a frozen array throws
	/// JsonObjectAccessException on every write, and reads past the end give JNull.
	/// </summary>
	public class JArray : JValue, IList<JValue>
	{
		private readonly List<JValue> _values = new List<JValue>();
		private bool _frozen;

		/// <summary>
		/// Created on the first read of Empty and frozen at once, so an Add on it throws.
		/// </summary>
		private static JArray _empty;
		public static JArray Empty
		{
			get
			{
				if (_empty == null)
				{
					_empty = new JArray();
					_empty.Freeze();
				}
				return _empty;
			}
		}

		public override JValueType ValueType
		{
			get { return JValueType.Array; }
		}

		public JArray()
		{
		}

		/// <summary>
		/// AddRange copies the references, so later changes to the passed list don't reach this
		/// array; a null list leaves it empty.
		/// </summary>
		public JArray(List<JValue> values)
		{
			if (values != null)
				_values.AddRange(values);
		}

		/// <summary>
		/// Each element is converted through FromObject; a null list leaves the array empty.
		/// </summary>
		public JArray(List<object> values)
		{
			if (values == null)
				return;
			foreach (var value in values)
				_values.Add(FromObject(value));
		}

		public JArray(ArrayList values)
		{
			if (values == null)
				return;
			foreach (var value in values)
				_values.Add(FromObject(value));
		}

		public void Freeze()
		{
			_frozen = true;
		}

		public override JArray AsArray()
		{
			return this;
		}

		public override JValue this[int index]
		{
			get
			{
				// Index 2 on a two-element array gives JNull here. The setter has no such check,
				// so a bad index there throws from List.
				if (index < 0 || index >= _values.Count)
					return JNull.Null;
				return _values[index];
			}
			set
			{
				CheckWrite(value);
				_values[index] = value;
			}
		}

		public override string ToJson()
		{
			var builder = new StringBuilder();
			ToJson(builder);
			return builder.ToString();
		}

		public override void ToJson(StringBuilder builder)
		{
			builder.Append("[");
			// A comma goes before every element but the first, so elements 1 and true give
			// [1,true] and no elements give [].
			for (var i = 0; i < _values.Count; i++)
			{
				if (i != 0)
					builder.Append(",");
				_values[i].ToJson(builder);
			}
			builder.Append("]");
		}

		public override string ToString()
		{
			return ToJson();
		}

		/// <summary>
		/// Same layout as JObject without keys: an Int32 count, a type byte and payload per element,
		/// then the frozen flag.
		/// </summary>
		public override void Serialize(BinaryWriter writer)
		{
			// The count comes first so Deserialize knows how many type-byte and payload pairs
			// follow.
			writer.Write(_values.Count);
			foreach (var value in _values)
			{
				writer.Write((byte)value.ValueType);
				value.Serialize(writer);
			}
			writer.Write(_frozen);
		}

		public static JArray Deserialize(BinaryReader reader)
		{
			var output = new JArray();
			var count = reader.ReadInt32();
			for (var i = 0; i < count; i++)
			{
				// A null element has no payload, so only its type byte is read; a boolean comes
				// back as the shared True or False.
				switch ((JValueType)reader.ReadByte())
				{
					case JValueType.Array:
						output._values.Add(Deserialize(reader));
						break;
					case JValueType.Boolean:
						output._values.Add(reader.ReadBoolean() ? JBoolean.True : JBoolean.False);
						break;
					case JValueType.Null:
						output._values.Add(JNull.Null);
						break;
					case JValueType.Number:
						output._values.Add(JNumber.Deserialize(reader));
						break;
					case JValueType.Object:
						output._values.Add(JObject.Deserialize(reader));
						break;
					case JValueType.String:
						output._values.Add(JString.Deserialize(reader));
						break;
				}
			}
			// Read last to match Serialize. The elements above go straight into _values, so
			// freezing here blocks only later writes.
			if (reader.ReadBoolean())
				output.Freeze();
			return output;
		}

		private void CheckWrite(JValue value)
		{
			if (_frozen)
				throw new JsonObjectAccessException("Attempting to change readonly array");
			if (value == null)
				throw new JsonObjectAccessException("Attempting to add null value to array");
		}

		#region IList<JValue>

		public void Add(JValue value)
		{
			CheckWrite(value);
			_values.Add(value);
		}

		public void Insert(int index, JValue value)
		{
			CheckWrite(value);
			_values.Insert(index, value);
		}

		public void RemoveAt(int index)
		{
			// A removal has no new value, so JNull.Null is passed: it passes the null test and
			// leaves only the frozen check.
			CheckWrite(JNull.Null);
			_values.RemoveAt(index);
		}

		public bool Remove(JValue value)
		{
			CheckWrite(JNull.Null);
			return _values.Remove(value);
		}

		public void Clear()
		{
			CheckWrite(JNull.Null);
			_values.Clear();
		}

		public int IndexOf(JValue value)
		{
			return _values.IndexOf(value);
		}

		public bool Contains(JValue value)
		{
			return _values.Contains(value);
		}

		public void CopyTo(JValue[] array, int arrayIndex)
		{
			_values.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return _values.Count; }
		}

		/// <summary>
		/// Reports the frozen flag, so IList callers see a frozen array as read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get { return _frozen; }
		}

		public IEnumerator<JValue> GetEnumerator()
		{
			return _values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _values.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Copies the elements into a new list.
		/// </summary>
		public static implicit operator List<JValue>(JArray array)
		{
			return array == null ? new List<JValue>() : new List<JValue>(array._values);
		}

		/// <summary>
		/// Converts recursively, as JObject's conversions do: numbers become doubles, nested arrays
		/// lists and nested objects dictionaries.
		/// </summary>
		public static implicit operator List<object>(JArray array)
		{
			var output = new List<object>();
			if (array != null)
			{
				foreach (var value in array._values)
				{
					switch (value.ValueType)
					{
						// Nested arrays recurse through this same operator and objects use
						// JObject's conversion, so a whole tree becomes lists and dictionaries;
						// JNull becomes null.
						case JValueType.Array: output.Add((List<object>)value.AsArray()); break;
						case JValueType.Object: output.Add((Dictionary<string, object>)value.AsObject()); break;
						case JValueType.Boolean: output.Add(value.AsBool()); break;
						case JValueType.Number: output.Add(value.AsDouble()); break;
						case JValueType.String: output.Add(value.AsString()); break;
						default: output.Add(null); break;
					}
				}
			}
			return output;
		}

		public static implicit operator ArrayList(JArray array)
		{
			var output = new ArrayList();
			if (array != null)
			{
				foreach (var value in array._values)
				{
					switch (value.ValueType)
					{
						// Same walk as the List<object> conversion, but nested values become
						// ArrayList and Hashtable.
						case JValueType.Array: output.Add((ArrayList)value.AsArray()); break;
						case JValueType.Object: output.Add((Hashtable)value.AsObject()); break;
						case JValueType.Boolean: output.Add(value.AsBool()); break;
						case JValueType.Number: output.Add(value.AsDouble()); break;
						case JValueType.String: output.Add(value.AsString()); break;
						default: output.Add(null); break;
					}
				}
			}
			return output;
		}
	}
}
