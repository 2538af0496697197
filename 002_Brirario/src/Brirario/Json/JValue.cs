/*
 * Abstract base of the JSON value types. It holds the implicit conversions from string, bool, int,
 * float and double, and FromObject for boxed values and collections. Its As... accessors return
 * neutral defaults (null, the empty string, or the shared empty array or object), which subclasses
 * override where a conversion applies. Indexer reads go through AsObject or AsArray, and indexer
 * writes throw unless a subclass overrides them. The exceptions used by the parser and by JObject
 * are declared alongside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Brirario.Json
{
	public abstract class JValue
	{
		public abstract JValueType ValueType { get; }

		public abstract string ToJson();

		public abstract void ToJson(StringBuilder builder);

		public abstract void Serialize(BinaryWriter writer);

		#region implicit ctors

		public static implicit operator JValue(string value)
		{
			return new JString(value);
		}

		public static implicit operator JValue(bool value)
		{
			return value ? (JValue) JBoolean.True : JBoolean.False;
		}

		public static implicit operator JValue(int value)
		{
			return new JNumber(value);
		}

		public static implicit operator JValue(float value)
		{
			return new JNumber(value);
		}

		public static implicit operator JValue(double value)
		{
			return new JNumber(value);
		}

		#endregion

		#region create convenience

		/// <summary>
		/// Checks run in order and stop at the first match; any other type falls through to
		/// JNull.Null, as null does. Example: 5 gives a JNumber, but 5L, a long, gives JNull.Null.
		/// </summary>
		public static JValue FromObject(object obj)
		{
			if (obj == null)
				return JNull.Null;
            if (obj is bool)
				return ((bool) obj) ? (JValue) JBoolean.True : JBoolean.False;
            if (obj is int)
				return new JNumber((int) obj);
            if (obj is float)
				return new JNumber((float) obj);
            if (obj is double)
				return new JNumber((double) obj);
            if (obj is uint)
                return new JNumber((uint) obj);
            if (obj is string)
				return new JString((string) obj);
            if (obj is ArrayList)
				return new JArray(obj as ArrayList);
            if (obj is List<JValue>)
				return new JArray(obj as List<JValue>);
            if (obj is List<object>)
				return new JArray(obj as List<object>);
            if (obj is Hashtable)
				return new JObject(obj as Hashtable);
            if (obj is Dictionary<string, object>)
				return new JObject(obj as Dictionary<string, object>);
            if (obj is Dictionary<string, JValue>)
				return new JObject(obj as Dictionary<string, JValue>);

			return JNull.Null;
		}

		#endregion

		#region convenience get's (base returns default)

		public virtual JArray AsArray()
		{
			return JArray.Empty;
		}

		public virtual JObject AsObject()
		{
			return JObject.Empty;
		}

		public virtual bool? AsBool()
		{
			return null;
		}

		/// <summary>
		/// Each defaulted overload returns the result of its nullable form unless that result is
		/// null.
		/// </summary>
		public virtual bool AsBool(bool defaultValue)
		{
			return AsBool() ?? defaultValue;
		}

		public virtual int? AsInt()
		{
			return null;
		}

		public virtual int AsInt(int defaultValue)
		{
			return AsInt() ?? defaultValue;
		}

		public virtual long? AsLong()
		{
			return null;
		}

		public virtual long AsLong(long defaultValue)
		{
			return AsLong() ?? defaultValue;
		}

		public virtual float? AsFloat()
		{
			return null;
		}

		public virtual float AsFloat(float defaultValue)
		{
			return AsFloat() ?? defaultValue;
		}

		public virtual double? AsDouble()
		{
			return null;
		}

		public virtual double AsDouble(double defaultValue)
		{
			return AsDouble() ?? defaultValue;
		}

		public virtual string AsString()
		{
			return string.Empty;
		}

		/// <summary>
		/// Empty text also falls back: a JString holding "" with default "x" gives "x".
		/// </summary>
		public virtual string AsString(string defaultString)
		{
			var output = AsString();
			return string.IsNullOrEmpty(output) ? defaultString : output;
		}

		#endregion

		#region array/object access

		public virtual JValue this[string key]
		{
			get
			{
				// On a value that is not an object, this reads from JObject.Empty, whose indexer
				// gives JNull.Null.
				return AsObject()[key];
			}
			set
			{
				throw new JsonObjectAccessException("Attempting to [] access on a non-object value");
			}
		}

		public virtual JValue this[int index]
		{
			get
			{
				return AsArray()[index];
			}
			set
			{
				throw new JsonObjectAccessException("Attempting to [] access on a non-array value");
			}
		}

		#endregion
	}

	/// <summary>
	/// Thrown by JsonParser when input breaks the expected structure.
	/// </summary>
	public class JsonParseException : Exception
	{
		public JsonParseException(string message) : base(message)
		{

		}

		public JsonParseException(string message, Exception inner) : base(message, inner)
		{
			
		}
	}

	/// <summary>
	/// Thrown on writes to a frozen JObject, on null values given to one, and on indexer writes to
	/// types that do not allow them.
	/// </summary>
	public class JsonObjectAccessException : Exception
	{
		public JsonObjectAccessException(string message) : base(message)
		{
			
		}
	}

}
