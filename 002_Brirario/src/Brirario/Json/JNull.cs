using System.IO;
using System.Text;

namespace Brirario.Json
{
	/// <summary>
	/// The JSON null, a single shared instance. Missing keys and out-of-range indexes give it, so
	/// lookups can be chained.
	/// </summary>
	public sealed class JNull : JValue
	{
		public static readonly JNull Null = new JNull();

		private JNull()
		{
		}

		public override JValueType ValueType
		{
			get { return JValueType.Null; }
		}

		public override string ToJson()
		{
			return "null";
		}

		public override void ToJson(StringBuilder builder)
		{
			builder.Append("null");
		}

		public override string ToString()
		{
			return "null";
		}

		/// <summary>
		/// The type byte alone says null, so there is no payload.
		/// </summary>
		public override void Serialize(BinaryWriter writer)
		{
		}
	}
}
