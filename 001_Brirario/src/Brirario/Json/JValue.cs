/*
 * Abstract base for every JSON value. Subclasses report their ValueType, write JSON text and
 * binary payloads, and override whichever typed accessors and indexers apply to them. The base
 * versions give neutral answers: null for nullable numbers and bools, String.Empty for strings and
 * shared empty containers, while both indexers throw JsonObjectAccessException. Implicit
 * conversions from string, bool, int, float and double let callers assign primitives directly, as
 * in obj["n"] = 5.
 */
using System;
using System.IO;
using System.Text;

namespace Brirario.Json
{
    public abstract class JValue
    {
        public abstract JValueType ValueType { get; }

        #region Implicit casts

        public static implicit operator JValue(string value)
        {
            return new JString(value);
        }
        /// <summary>
        /// Maps to the shared True and False instances rather than creating a new object for each
        /// conversion.
        /// </summary>
        public static implicit operator JValue(bool value)
        {
            return value ? JBoolean.True : JBoolean.False;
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

        #region Methods

        public abstract string ToJson();
        public abstract void ToJson(StringBuilder builder);

        /// <summary>
        /// Non-array values return JArray.Empty instead of null, so callers can read through the
        /// result without a null check.
        /// </summary>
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
        /// The default is used only when AsBool() returns null. The int, long, float and double
        /// overloads below follow the same pattern.
        /// </summary>
        public virtual bool AsBool(bool defaultValue)
        {
            bool? val = AsBool();
            return val ?? defaultValue;
        }

        public virtual int? AsInt()
        {
            return null;
        }

        public virtual int AsInt(int defaultValue)
        {
            int? val = AsInt();
            return val ?? defaultValue;
        }

        public virtual long? AsLong()
        {
            return null;
        }

        public virtual long AsLong(long defaultValue)
        {
            long? val = AsLong();
            return val ?? defaultValue;
        }

        public virtual float? AsFloat()
        {
            return null;
        }

        public virtual float AsFloat(float defaultValue)
        {
            float? val = AsFloat();
            return val ?? defaultValue;
        }

        public virtual double? AsDouble()
        {
            return null;
        }

        public virtual double AsDouble(double defaultValue)
        {
            double? val = AsDouble();
            return val ?? defaultValue;
        }

        public virtual string AsString()
        {
            return String.Empty;
        }

        /// <summary>
        /// Unlike the numeric overloads, an empty string also counts as missing: the base
        /// String.Empty, or any override that returns "", yields defaultString.
        /// </summary>
        public virtual string AsString(string defaultString)
        {
            string s = AsString();
            return String.IsNullOrEmpty(s) ? defaultString : s;
        }

        public abstract void Serialize(BinaryWriter writer);

        #endregion

        #region [] operators

        /// <summary>
        /// Only types that override this, such as JObject, accept key access; every other value
        /// throws on both get and set.
        /// </summary>
        public virtual JValue this[string key]
        {
            get { throw new JsonObjectAccessException("Attempting to [] access on a non-object value"); }
            set { throw new JsonObjectAccessException("Attempting to [] access on a non-object value"); }
        }

        public virtual JValue this[int index]
        {
            get { throw new JsonObjectAccessException("Attempting to [] access on a non-array value"); }
            set { throw new JsonObjectAccessException("Attempting to [] access on a non-array value"); }
        }

        #endregion
    }
}
