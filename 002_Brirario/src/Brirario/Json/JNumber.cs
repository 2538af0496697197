using System.Globalization;
using System.IO;
using System.Text;

namespace Brirario.Json
{
	/// <summary>
	/// A JSON number, held as a double. Whole numbers are written without a fraction, always in
	/// the invariant culture.
	/// </summary>
	public sealed class JNumber : JValue
	{
		private readonly double _value;

		public JNumber(int value)
		{
			_value = value;
		}

		public JNumber(long value)
		{
			_value = value;
		}

		/// <summary>
		/// Goes through the float's shortest text, so 0.1f is written as 0.1.
		/// </summary>
		public JNumber(float value)
		{
			_value = double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}

		public JNumber(double value)
		{
			_value = value;
		}

		public override JValueType ValueType
		{
			get { return JValueType.Number; }
		}

		public override int? AsInt()
		{
			return (int)_value;
		}

		public override long? AsLong()
		{
			return (long)_value;
		}

		public override float? AsFloat()
		{
			return (float)_value;
		}

		public override double? AsDouble()
		{
			return _value;
		}

		public override bool Equals(object obj)
		{
			var value = obj as JNumber;
			return value != null && value._value.Equals(_value);
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public override string ToJson()
		{
			return _value.ToString("R", CultureInfo.InvariantCulture);
		}

		public override void ToJson(StringBuilder builder)
		{
			builder.Append(ToJson());
		}

		public override string ToString()
		{
			return ToJson();
		}

		public override void Serialize(BinaryWriter writer)
		{
			writer.Write(_value);
		}

		public static JNumber Deserialize(BinaryReader reader)
		{
			return new JNumber(reader.ReadDouble());
		}
	}
}
