/*
 * A recursive-descent JSON reader. Each public Parse method turns null or empty text into a shared
 * empty result. Otherwise it starts a cursor at 0 and hands it to private methods that all move
 * the same ref position forward. ParseValue looks at the first non-whitespace character and picks
 * a literal reader, the string reader, ParseNumber, or ParseObject/ParseArray, which call
 * ParseValue again for nested values. Each private method stops one character past what it
 * consumed, so the caller can skip whitespace and check for the next ',' or closing bracket.
 * Malformed input throws JsonParseException, and any text after the first complete value is not
 * read.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Brirario.Json
{
	/// <summary>
	/// Thrown when a JSON object is accessed as an incorrect type. (i.e. calling JArray.AsJObject()).
	/// </summary>
	public class JsonObjectAccessException : Exception
	{
		public JsonObjectAccessException( string message ) : base( message ) { }
	}

	/// <summary>
	/// Static class for parsing JSON text into JObject, JArray and JValue instances.
	/// </summary>
	public static class JsonParser
	{
		private static readonly Regex _unicodeRegex = new Regex( @"\\(?:u([0-9a-fA-F]{4})|(.))" );
		private static readonly byte[] _unicodeBytes = new byte[ 2 ];

		public static JObject ParseObject( string text )
		{
			// Whitespace-only text is not empty, so it reaches the private parser and throws on
			// EOF.
			if( string.IsNullOrEmpty( text ) )
				return JObject.Empty;
			int pos = 0;
			return ParseObject( ref text, ref pos );
		}

		public static JArray ParseArray( string text )
		{
			if( string.IsNullOrEmpty( text ) )
				return JArray.Empty;
			int pos = 0;
			return ParseArray( ref text, ref pos );
		}

		public static JValue ParseValue( string text )
		{
			// Empty text yields the shared empty object, returned here as a JValue.
			if( string.IsNullOrEmpty( text ) )
				return JObject.Empty;
			int pos = 0;
			return ParseValue( ref text, ref pos );
		}

		private static JObject ParseObject( ref string text, ref int pos )
		{
			SkipWhitespace( ref text, ref pos );

			if( text.Length <= pos )
				throw new JsonParseException( "Expected '{' for start of object, instead EOF" );

			if( text[ pos ] != '{' )
				throw new JsonParseException( "Expected '{' for start of object, instead found " + text[ pos ] );

			pos++;

			var jobj = new JObject();

			SkipWhitespace( ref text, ref pos );

			if( text.Length <= pos )
				throw new JsonParseException( "Expected '}' or '\"' for start of key, instead EOF" );

			// This check must come before the loop, because every loop pass demands a quoted key;
			// a ',' followed straight by '}' therefore throws.
			if( text[ pos ] == '}' )
			{
				//No properties, empty object
				pos++;
				return jobj;
			}

			// Each pass reads a key, a ':' and a value, then needs either '}' to finish or ',' to
			// go on.
			while( text.Length > pos )
			{
				SkipWhitespace( ref text, ref pos );

				if( text.Length <= pos )
					throw new JsonParseException( "Expected '\"' for start of key, instead EOF" );

				if( text[ pos ] != '"' )
					throw new JsonParseException( "Expected '\"' for start of key, instead found " + text[ pos ] );

				//Property starts with '"'

				var key = ReadJsonString( ref text, ref pos );
				SkipWhitespace( ref text, ref pos );

				if( text.Length <= pos )
					throw new JsonParseException( "Expected ':', instead EOF" );

				if( text[ pos ] != ':' )
					throw new JsonParseException( "Expected ':', instead found " + text[ pos ] );

				pos++;
				SkipWhitespace( ref text, ref pos );

				//Parse value
				var value = ParseValue( ref text, ref pos );
				jobj.Add( key, value );

				SkipWhitespace( ref text, ref pos );

				if( text.Length <= pos )
					throw new JsonParseException( "Expected either ',' or '}', instead EOF" );

				//Closed
				if( text[ pos ] == '}' )
				{
					pos++;
					break;
				}

				//Continue
				if( text[ pos ] != ',' )
					throw new JsonParseException( "Expected ',', instead found " + text[ pos ] );

				pos++;
			}

			return jobj;
		}

		private static JArray ParseArray( ref string text, ref int pos )
		{
			SkipWhitespace( ref text, ref pos );

			if( text.Length <= pos )
				throw new JsonParseException( "Expected '[' for start of object, instead EOF" );

			//Array must start with '['
			if( text[ pos ] != '[' )
				throw new JsonParseException( "Expected '[' for start of object, instead found " + text[ pos ] );

			pos++;

			var jarray = new JArray();

			SkipWhitespace( ref text, ref pos );

			if( text.Length <= pos )
				throw new JsonParseException( "Expected ']' or value, instead EOF" );

			//This hanldes empty arrays
			if( text[ pos ] == ']' )
			{
				pos++;
				return jarray;
			}

			// Same shape as the object loop but without keys; a ',' directly before ']' throws,
			// because ParseValue cannot start a value at ']'.
			while( text.Length > pos )
			{
				SkipWhitespace( ref text, ref pos );

				var value = ParseValue( ref text, ref pos );
				jarray.Add( value );

				SkipWhitespace( ref text, ref pos );

				if( text.Length <= pos )
					throw new JsonParseException( "Expected either ',' or ']', instead EOF" );

				//Closed
				if( text[ pos ] == ']' )
				{
					pos++;
					break;
				}

				//Continue
				if( text[ pos ] != ',' )
					throw new JsonParseException( "Expected ',', instead found " + text[ pos ] );

				pos++;
			}

			return jarray;
		}

		private static JValue ParseValue( ref string text, ref int pos )
		{
			SkipWhitespace( ref text, ref pos );

			if( text.Length <= pos )
				throw new JsonParseException( "Expected start of value type, instead EOF" );

			// The literals are checked letter by letter in ReadWord, so input like nul or tru e
			// throws at the first mismatch.
			switch( text[ pos ] )
			{
				case 'f':
					ReadWord( "false", ref text, ref pos );
					return JBoolean.False;
				case 't':
					ReadWord( "true", ref text, ref pos );
					return JBoolean.True;

				case 'n':
					ReadWord( "null", ref text, ref pos );
					return JNull.Null;

				case '"':
					return new JString( ReadJsonString( ref text, ref pos ) );

				case '{':
					return ParseObject( ref text, ref pos );

				case '[':
					return ParseArray( ref text, ref pos );

				// Any other first character is treated as a number, and ParseNumber rejects it
				// unless it is a digit or '-'.
				default:
					return ParseNumber( ref text, ref pos );
			}
		}

		private static JNumber ParseNumber( ref string text, ref int pos )
		{
			if( !char.IsDigit( text[ pos ] ) && text[ pos ] != '-' )
				throw new JsonParseException( "Expecting digit or -, instead found " + text[ pos ] );

			var startPos = pos;

			// The scan stops only at ',', ']', '}' or the end, so whitespace is included;
			// NumberStyles.Float allows trailing whitespace, so in [1.5 , 2] the text "1.5 " still
			// parses.
			while( pos < text.Length &&
				text[ pos ] != ',' &&
				text[ pos ] != ']' &&
				text[ pos ] != '}' )
			{
				pos++;
			}

			var numStr = text.Substring( startPos, pos - startPos );
			double num;

			//Use invariant culture to ensure "." is used for decimal separator
			if( !double.TryParse( numStr, NumberStyles.Float, CultureInfo.InvariantCulture, out num ) )
			{
				throw new JsonParseException( "Could not parse number" );
			}

			return new JNumber( num );
		}

		private static void ReadWord( string word, ref string text, ref int pos )
		{
			for( int i = 0; i < word.Length; i++, pos++ )
			{
				if( text.Length <= pos )
					throw new JsonParseException( "Expected '" + word[ i ] + "', instead EOF" );

				if( word[ i ] != text[ pos ] )
					throw new JsonParseException( "Expected '" + word[ i ] + "', instead found " + text[ pos ] );
			}
		}

		/// <summary>
		/// Expects pos on the opening quote and leaves it one past the closing quote. The raw text
		/// between the quotes is taken first and its escapes are decoded afterwards.
		/// </summary>
		private static string ReadJsonString( ref string text, ref int pos )
		{
			if( text.Length <= pos + 1 )
				throw new JsonParseException( "Expected '\"' for start of string, instead found EOF" );

			if( text[ pos ] != '"' )
				throw new JsonParseException( "Expected '\"' for start of string, instead found " + text[ pos ] );

			var start = pos;
			// IndexOf returns -1 when no quote follows, and the end <= start test catches that.
			var end = text.IndexOf( '"', start + 1 );

			if( end <= start )
				throw new JsonParseException( "Could not find closing '\"' for string." );

			// In "a\"b" the first quote found after the opening one has a single backslash before
			// it, so the search moves on to the next quote.
			while( IsEscaped( text, end ) )
			{
				//End is an escaped '"', so find next one
				end = text.IndexOf( '"', end + 1 );

				if( end <= start )
					throw new JsonParseException( "Could not find closing '\"' for string." );
			}

			var value = string.Empty;
			if( ( end - start ) > 1 )
				value = text.Substring( start + 1, end - start - 1 );

			pos = end + 1;

			//Find escaped chars such as \n and UNICODE \u0000 and replace matches
			Match m = null;
			var next = 0;
			// Each search starts at next, just past the text already substituted, so a backslash
			// produced by decoding \\ never starts a new escape; \\n becomes a backslash followed
			// by a plain n.
			while( ( m = _unicodeRegex.Match( value, next ) ).Success )
			{
				string val;
				if( m.Groups[ 1 ].Success )
					val = ( (char)int.Parse( m.Groups[ 1 ].Value, NumberStyles.HexNumber ) ).ToString();
				else
					val = UnescapeChar( m.Groups[ 2 ].Value[ 0 ] ).ToString();

				// Replaces only this escape. Decoded text is skipped, so it is never read again.
				value = value.Substring( 0, m.Index ) + val + value.Substring( m.Index + m.Length );
				next = m.Index + val.Length;
			}

			return value;
		}

		/// <summary>
		/// An odd run of backslashes before the quote means the quote is escaped; with two
		/// backslashes the second one is escaped instead, and the quote ends the string.
		/// </summary>
		private static bool IsEscaped( string text, int index )
		{
			var count = 0;
			while( text[ index - 1 - count ] == '\\' )
				count++;
			return count % 2 == 1;
		}

		/// <summary>
		/// Characters not listed map to themselves, so \" , \\ and \/ yield ", \ and /.
		/// </summary>
		private static char UnescapeChar( char c )
		{
			switch( c )
			{
				case 'b': return '\b';
				case 'f': return '\f';
				case 'n': return '\n';
				case 'r': return '\r';
				case 't': return '\t';
				default: return c;
			}
		}

		/// <summary>
		/// Leaves pos on the first non-whitespace character, or at text.Length if none remains.
		/// </summary>
		private static void SkipWhitespace( ref string text, ref int pos )
		{
			while( text.Length > pos )
			{
				if( !char.IsWhiteSpace( text[ pos ] ) )
					return; //Non-whitespace
				pos++; //Next char
			}
		}
	}
}
