/*
 * Recursive-descent JSON reader that builds JObject, JArray and scalar JValue trees from a string
 * or a stream. For null or empty input the public entry points return the shared frozen empty
 * object or array. Otherwise they hand a TextReader to private methods that peek at the next
 * character to decide what comes next. ParseValue dispatches on the first character to the object,
 * array, string, word and number readers, which call back into ParseValue for nested values.
 * Structural errors throw JsonParseException, and any text after the first complete value is left
 * unread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Brirario.Json
{
	public static class JsonParser
	{
		public static JObject ParseObject(string text)
		{
			if (string.IsNullOrEmpty(text))
				return JObject.Empty;
			return ParseObject(new StringReader(text));
		}

		public static JObject ParseObject(Stream stream)
		{
			if (stream == null)
				return JObject.Empty;
			// StreamReader reads the stream as UTF-8 unless a byte order mark names another
			// encoding.
			return ParseObject(new StreamReader(stream));
		}

		public static JArray ParseArray(string text)
		{
			if (string.IsNullOrEmpty(text))
				return JArray.Empty;
			return ParseArray(new StringReader(text));
		}

		public static JArray ParseArray(Stream stream)
		{
			if (stream == null)
				return JArray.Empty;
			return ParseArray(new StreamReader(stream));
		}

		public static JValue ParseValue(string text)
		{
			// Empty input gives the shared empty object, not JNull.
			if (string.IsNullOrEmpty(text))
				return JObject.Empty;
			return ParseValue(new StringReader(text));
		}

		public static JValue ParseValue(Stream stream)
		{
			if (stream == null)
				return JObject.Empty;
			return ParseValue(new StreamReader(stream));
		}

		private static JObject ParseObject(TextReader reader)
		{
			SkipWhitespace(reader);
			var text = reader.Peek();
			if (-1 == text)
				throw new JsonParseException("Expected '{' for start of object, instead EOF");
			var c = (char)text;
			if (c != '{')
				throw new JsonParseException("Expected '{' for start of object, instead found " + c);

			reader.Read();

			var result = new JObject();

			// end of empty object
			SkipWhitespace(reader);
			text = reader.Peek();
			if (-1 == text)
				throw new JsonParseException("Expected '}' or '\"' for start of key, instead EOF");
			c = (char)text;
			// The empty case is taken here because the loop below requires a key after '{' and
			// after every ','. So {} returns at once, while {"a":1,} throws on the '}'.
			if (c == '}')
			{
				reader.Read();
				return result;
			}

			// The loop leaves only through the break on '}'; every other way out throws.
			while (-1 != text)
			{
				SkipWhitespace(reader);

				text = reader.Peek();
				if (-1 == text)
					throw new JsonParseException("Expected '\"' for start of key, instead EOF");
				c = (char)text;
				if (c != '"')
					throw new JsonParseException("Expected '\"' for start of key, instead found " + c);

				var key = ReadJsonString(reader);
				SkipWhitespace(reader);

				// expect key:value pair 
				text = reader.Peek();
				if (-1 == text)
					throw new JsonParseException("Expected ':', instead EOF");
				c = (char)text;
				if (c != ':')
					throw new JsonParseException("Expected ':', instead found " + c);

				reader.Read();
				SkipWhitespace(reader);

				var value = ParseValue(reader);

				// JObject.Add throws ArgumentException for a key already present, so a repeated
				// key in the input fails instead of overwriting.
				result.Add(key, value);

				SkipWhitespace(reader);

				text = reader.Peek();
				if (-1 == text)
					throw new JsonParseException("Expected either ',' or '}', instead EOF");
				c = (char)text;
				if (c == '}')
				{
					reader.Read();
					break;
				}
				if (c != ',')
					throw new JsonParseException("Expected ',', instead found " + c);

				reader.Read();
			}

			return result;
		}

		private static JArray ParseArray(TextReader reader)
		{
			SkipWhitespace(reader);
			var text = reader.Peek();
			if (-1 == text)
				throw new JsonParseException("Expected '[' for start of object, instead EOF");
			var c = (char)text;
			if (c != '[')
				throw new JsonParseException("Expected '[' for start of object, instead found " + c);

			reader.Read();

			var result = new JArray();

			// end of empty array
			SkipWhitespace(reader);
			text = reader.Peek();
			if (-1 == text)
				throw new JsonParseException("Expected ']' or value, instead EOF");
			c = (char)text;
			if (c == ']')
			{
				reader.Read();
				return result;
			}

			while (-1 != text)
			{
				SkipWhitespace(reader);

				// A trailing comma, as in [1,], brings ']' here, which ParseNumber rejects.
				var value = ParseValue(reader);

				result.Add(value);

				SkipWhitespace(reader);

				text = reader.Peek();
				if (-1 == text)
					throw new JsonParseException("Expected either ',' or ']', instead EOF");
				c = (char)text;
				if (c == ']')
				{
					reader.Read();
					break;
				}
				if (c != ',')
					throw new JsonParseException("Expected ',', instead found " + c);

				reader.Read();
			}

			return result;
		}

		private static JValue ParseValue(TextReader reader)
		{
			SkipWhitespace(reader);
			var text = reader.Peek();
			if (-1 == text)
				throw new JsonParseException("Expected start of value type, instead EOF");
			var c = (char)text;
			// Only the first character decides; ReadWord then checks the rest, so "fals" or "tru
			// e" throws.
			switch (c)
			{
				case 'f':
					ReadWord("false", reader);
					return JBoolean.False;

				case 't':
					ReadWord("true", reader);
					return JBoolean.True;

				case 'n':
					ReadWord("null", reader);
					return JNull.Null;

				case '\"':
					return new JString(ReadJsonString(reader));

				case '{':
					return ParseObject(reader);

				case '[':
					return ParseArray(reader);
			}

			// Anything else is tried as a number, and ParseNumber throws unless it starts with a
			// digit or '-'.
			return ParseNumber(reader);
		}

		private static JNumber ParseNumber(TextReader reader)
		{
			var text = reader.Peek();
			var c = (char)text;
			if (!char.IsDigit(c) && c != '-')
				throw new JsonParseException("Expecting digit or -, instead found " + c);

			var builder = new StringBuilder();
			var isDouble = false;
			// Characters are taken up to ',', ']', '}' or end of input. Trailing whitespace passes
			// the number styles used below, but other characters, as in "12a", make the parse
			// fail.
			while (-1 != text && c != ',' && c != ']' && c != '}')
			{
				reader.Read();

				builder.Append(c);
				if (c == '.' || c == 'e' || c == 'E')
					isDouble = true;

				text = reader.Peek();
				c = (char)text;
			}

			// A '.' or an exponent selects double: "2.5" gives 2.5 and "1e5" 100000. A whole number
			// beyond the int range is read as a long.
			if (isDouble)
			{
				double dval;
				if (!double.TryParse(builder.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out dval))
					throw new JsonParseException("Could not parse number");
				return new JNumber(dval);
			}

			int ival;
			// Example: 3000000000 fails int.TryParse and becomes a long; a lone '-' fails both and
			// throws.
			if (int.TryParse(builder.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ival))
				return new JNumber(ival);
			long lval;
			if (!long.TryParse(builder.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out lval))
				throw new JsonParseException("Could not parse number");
			return new JNumber(lval);
		}

		private static void ReadWord(string word, TextReader reader)
		{
			// Each character is consumed and compared, so "nul" at end of input throws on the
			// missing 'l'.
			for (var i = 0; i < word.Length; i++)
			{
				var c = reader.Read();
				if (-1 == c)
					throw new JsonParseException("Expected '" + word[i] + "', instead EOF");
				var next = (char) c;
				if (word[i] != next)
					throw new JsonParseException("Expected '" + word[i] + "', instead found " + next);
			}
		}

		private static string ReadJsonString(TextReader reader)
		{
			var c = reader.Read();
			if (-1 == c)
				throw new JsonParseException("Expected '\"' for start of string, instead found EOF");
			var next = (char) c;
			if (next != '\"')
				throw new JsonParseException("Expected '\"' for start of string, instead found " + next);
			var builder = new StringBuilder();

			// Reading ends at an unescaped quote or at end of input; an unterminated string
			// returns what was read without an error.
			var looping = true;
			while (looping)
			{
				if (-1 == reader.Peek())
				{
					looping = false;
					break;
				}

				next = (char)reader.Read();
				switch (next)
				{
					case '\"':
						looping = false;
						break;

					case '\\':
						if (-1 == reader.Peek())
						{
							looping = false;
							break;
						}

						next = (char)reader.Read();
						// Escapes not listed, such as \q, add nothing: both the backslash and the
						// letter are dropped.
						switch (next)
						{
							case '\\':
							case '/':
							case '\"':
								builder.Append(next);
								break;
							case 'b':
								builder.Append('\b');
								break;
							case 'f':
								builder.Append('\f');
								break;
							case 'n':
								builder.Append('\n');
								break;
							case 'r':
								builder.Append('\r');
								break;
							case 't':
								builder.Append('\t');
								break;
							case 'u':
								var bytes = new char[4];
								for (var i = 0; i < 4; i++)
									bytes[i] = (char) reader.Read();
								builder.Append((char) Convert.ToInt32(new string(bytes), 16));
								break;
						}
						break;

					default:
						builder.Append(next);
						break;
				}
			}

			return builder.ToString();
		}

		private static void SkipWhitespace(TextReader reader)
		{
			var text = reader.Peek();
			while (-1 != text)
			{
				var c = (char)text;
				// Control characters are skipped as well as whitespace, so a stray NUL between
				// tokens is ignored.
				if (!char.IsWhiteSpace(c) && !char.IsControl(c))
					return;
				reader.Read();
				text = reader.Peek();
			}
		}
	}
}
