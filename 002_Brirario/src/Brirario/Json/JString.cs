/*
 * JSON string value over an immutable text that is never null. Its accessors parse the text as a
 * bool or a number and give null when parsing fails. ToJson writes it as a quoted, escaped JSON
 * literal, and Serialize and Deserialize move it through a BinaryWriter string.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Brirario.Json
{
	public class JString : JValue
	{
		private readonly string _value;

		private static readonly Regex _quoteImport = new Regex(@"(?<=\\\\)\""");
		private static readonly Regex _quoteExport = new Regex(@"(?<!\\)\""");
		private static readonly Regex _slashExport = new Regex(@"\\(?!\"")");

		public override JValueType ValueType
		{
			get { return JValueType.String; }
		}

		public JString()
		{
			_value = string.Empty;
		}

		public JString(string value)
		{
			_value = value ?? string.Empty;
			_value = _quoteImport.Replace(_value, @"""");
		}

		public override bool Equals(object obj)
		{
			var value = obj as JString;
			if (value == null)
				return false;
			return value._value.Equals(_value);
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		/// <summary>
		/// Only the exact lowercase words convert; "True" gives null.
		/// </summary>
		public override bool? AsBool()
		{
			if (_value == "true")
				return true;
			if (_value == "false")
				return false;
			return null;
		}

		public override double? AsDouble()
		{
			var output = 0.0;
			// This overload of TryParse uses the current culture, whereas JsonParser reads numbers
			// with the invariant culture.
			if (double.TryParse(_value, out output))
				return output;
			return null;
		}

		public override float? AsFloat()
		{
			var output = 0f;
			if (float.TryParse(_value, out output))
				return output;
			return null;
		}

		public override int? AsInt()
		{
			int output = 0;
			// "2.5" gives null here, since int.TryParse accepts no fraction.
			if (int.TryParse(_value, out output))
				return output;
			return null;
		}

		public override long? AsLong()
		{
			long output = 0;
			if (long.TryParse(_value, out output))
				return output;
			return null;
		}

		public override string AsString()
		{
			return _value;
		}

		public override string ToJson()
		{
			var builder = new StringBuilder();
			ToJson(builder);
			return builder.ToString();
		}

		public override void ToJson(StringBuilder builder)
		{
			// Quotes, backslashes and control characters are escaped. Example: a"b becomes a\"b,
			// a\b becomes a\\b, and a newline becomes \n.
			builder.Append('"');
			foreach (var c in _value)
			{
				if (c == '"' || c == '\\')
					builder.Append('\\').Append(c);
				else if (c == '\n')
					builder.Append("\\n");
				else if (c < ' ')
					builder.Append("\\u").Append(((int)c).ToString("x4"));
				else
					builder.Append(c);
			}
			builder.Append('"');
		}

		/// <summary>
		/// Returns the bare text, without the quotes and escapes that ToJson adds.
		/// </summary>
		public override string ToString()
		{
			return _value;
		}

		public override void Serialize(System.IO.BinaryWriter writer)
		{
			writer.Write(_value);
		}

		public static JString Deserialize(System.IO.BinaryReader reader)
		{
			var value = reader.ReadString();
			return new JString(value);
		}
	}
}
