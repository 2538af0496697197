/*
 * Holds a JSON string value. Null input is stored as empty text, so _value is never null, which
 * Equals, GetHashCode and the conversions rely on. The As methods parse the text on demand and
 * return null when it does not fit the type. Serialize and Deserialize form a pair through
 * BinaryWriter.Write(string) and ReadString.
 */
using System;
using System.IO;
using System.Text;

namespace Brirario.Json
{
	public class JString : JValue
	{
		public override JValueType ValueType { get { return JValueType.String; } }

		private readonly string _value;

		public JString()
		{
			_value = string.Empty;
		}

		public JString( string value )
		{
			_value = value ?? string.Empty;
		}

		public override bool Equals( object obj )
		{
			var jstr = ( obj as JString );
			if( jstr == null )
				return false;
			return jstr._value.Equals( _value );
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public override bool? AsBool()
		{
			// Only the exact lowercase words match, so "True" gives null.
			if( _value == "true" )
				return true;

			if( _value == "false" )
				return false;

			return null;
		}

		public override double? AsDouble()
		{
			double val;

			// This overload parses with the current culture, unlike JsonParser, which uses the
			// invariant culture for numbers.
			if( double.TryParse( _value, out val ) )
				return val;

			return null;
		}

		public override float? AsFloat()
		{
			float val;

			if( float.TryParse( _value, out val ) )
				return val;

			return null;
		}

		public override int? AsInt()
		{
			int val;

			if( int.TryParse( _value, out val ) )
				return val;

			return null;
		}

		public override long? AsLong()
		{
			long val;

			if( long.TryParse( _value, out val ) )
				return val;

			return null;
		}

		public override string AsString()
		{
			return _value;
		}

		public override string ToJson()
		{
			var sb = new StringBuilder();
			ToJson( sb );
			return sb.ToString();
		}

		public override void ToJson( StringBuilder builder )
		{
			builder.Append( "\"" + _value + "\"" );
		}

		public override string ToString()
		{
			return _value;
		}

		public override void Serialize( BinaryWriter writer )
		{
			// Writes a length-prefixed string, which Deserialize reads back with ReadString.
			writer.Write( _value );
		}

		public static JString Deserialize( BinaryReader reader )
		{
			return new JString( reader.ReadString() );
		}
	}
}
