/*
 * Represents JSON true and false through two shared instances. The private constructor stops any
 * other instance from being made, so values compare by reference.
 */
using System.IO;
using System.Text;

namespace Brirario.Json
{
	/// <summary>
	/// A JSON true or false; the two shared instances are compared by reference.
	/// </summary>
	public sealed class JBoolean : JValue
	{
		public static readonly JBoolean True = new JBoolean(true);
		public static readonly JBoolean False = new JBoolean(false);

		private readonly bool _value;

		private JBoolean(bool value)
		{
			_value = value;
		}

		public override JValueType ValueType
		{
			get { return JValueType.Boolean; }
		}

		public override bool? AsBool()
		{
			return _value;
		}

		public override string ToJson()
		{
			return _value ? "true" : "false";
		}

		public override void ToJson(StringBuilder builder)
		{
			builder.Append(ToJson());
		}

		public override string ToString()
		{
			return ToJson();
		}

		/// <summary>
		/// Writes only the bool; JArray.Deserialize reads it back as True or False.
		/// </summary>
		public override void Serialize(BinaryWriter writer)
		{
			writer.Write(_value);
		}
	}
}
