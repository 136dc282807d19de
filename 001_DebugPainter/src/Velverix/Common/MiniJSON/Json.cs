/*
 * Parses JSON text into nested dictionaries, lists, strings, numbers, bools and null, and writes
 * such structures back as JSON text. Deserialize gives the text to a Parser, which keeps a cursor
 * into it. ParseValue looks at the first character that is not whitespace and hands off to the
 * object, array, string, literal or number reader. The object and array readers call ParseValue
 * again one level deeper, and every parse error is a FormatException. Serialize walks the value
 * with WriteValue, which writes by type code first, then as a dictionary, then as any other
 * enumerable, and otherwise as text. Reading and writing share the escape tables and the MaxDepth
 * limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Velverix.Utilities.MiniJSON
{
	// JSON reader/writer for DataFiller, AskServer and the settings loaders. Deserialize gives Dictionary<string, object>,
	// List<object>, string, long, double, bool or null, and returns null (no exception) for invalid input.
	public static class Json
	{
		/// <summary>
		/// The nesting limit for both directions. Reading deeper than this throws FormatException,
		/// so Deserialize returns null. Writing deeper throws ArgumentException, which a list that
		/// contains itself reaches instead of recursing without end.
		/// </summary>
		private const int MaxDepth = 512;
		/// <summary>
		/// \G pins the match to the start index given to Match, so a number must begin exactly at
		/// pos. Group 1 is the fraction and group 2 the exponent. Leading zeros, a '+' sign and a
		/// bare ".5" are not matched, so "012" reads only "0" and leaves text behind, which gives
		/// null.
		/// </summary>
		private static readonly Regex NumberPattern = new Regex(@"\G-?(?:0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?", RegexOptions.CultureInvariant);

		// Escape letters and the characters they stand for, in matching order.
		private const string EscapeLetters = "\"\\/bfnrt";
		/// <summary>
		/// Both strings must keep the same length and order, because an index into one is looked up
		/// in the other. For example, 'n' at index 5 reads as '\n', and writing maps '\n' back to
		/// 'n'. WriteString also counts on '/' being at index 2.
		/// </summary>
		private const string EscapedChars = "\"\\/\b\f\n\r\t";

		// =============================================================
		// PUBLIC
		// =============================================================

		public static object Deserialize(string json)
		{
			// A null input gives the same null as invalid text, with no exception.
			if (json == null) return null;
			try
			{
				Parser parser = new Parser { text = json };
				object result = parser.ParseValue(0);
				// After the top-level value only whitespace may follow, so "[1] x" or "1 2" give
				// null.
				parser.SkipWhitespace();
				return parser.AtEnd ? result : null;
			}
			catch (FormatException)
			{
				// Every parse error is thrown as this type, so this one catch turns all of them
				// into null.
				return null;
			}
		}

		/// <summary>
		/// A null obj writes "null", since its type code is Empty.
		/// </summary>
		public static string Serialize(object obj)
		{
			StringBuilder builder = new StringBuilder();
			WriteValue(builder, obj, 0);
			return builder.ToString();
		}

		// =============================================================
		// READING
		// =============================================================

		private class Parser
		{
			public string text;
			private int pos;

			public bool AtEnd { get { return pos >= text.Length; } }

			/// <summary>
			/// Only the four JSON whitespace characters are skipped.
			/// </summary>
			public void SkipWhitespace()
			{
				while (!AtEnd && (text[pos] == ' ' || text[pos] == '\t' || text[pos] == '\n' || text[pos] == '\r'))
				{
					pos++;
				}
			}

			private char Next()
			{
				// Running out of text inside a string or escape becomes a FormatException, not an
				// index error.
				if (AtEnd) throw new FormatException("Unexpected end of JSON");
				return text[pos++];
			}

			// Skips whitespace, then consumes the next character if it is c.
			private bool Take(char c)
			{
				SkipWhitespace();
				if (AtEnd || text[pos] != c) return false;
				pos++;
				return true;
			}

			/// <summary>
			/// Only the word itself is compared. Text after it, as in "truex", is left for the
			/// following separator check or the end check, and those reject it.
			/// </summary>
			private object Literal(string word, object value)
			{
				if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0) throw new FormatException("Unknown literal at " + pos);
				pos += word.Length;
				return value;
			}

			public object ParseValue(int depth)
			{
				if (depth > MaxDepth) throw new FormatException("JSON nested too deeply");
				SkipWhitespace();
				// At the end of the text '\0' falls through to ParseNumber, whose match fails, so
				// "" and "[1," are rejected there.
				switch (AtEnd ? '\0' : text[pos])
				{
					case '{': return ParseObject(depth);
					case '[': return ParseArray(depth);
					case '"': return ParseString();
					case 't': return Literal("true", true);
					case 'f': return Literal("false", false);
					case 'n': return Literal("null", null);
					default: return ParseNumber();
				}
			}

			private Dictionary<string, object> ParseObject(int depth)
			{
				Dictionary<string, object> result = new Dictionary<string, object>();
				// Steps over the '{' that ParseValue saw.
				pos++;
				if (Take('}')) return result;
				do
				{
					SkipWhitespace();
					if (AtEnd || text[pos] != '"') throw new FormatException("Expected object key at " + pos);
					string key = ParseString();
					if (!Take(':')) throw new FormatException("Expected ':' at " + pos);
					// With a duplicate key, the last value wins. A trailing comma, as in {"a":1,},
					// fails the key check above.
					result[key] = ParseValue(depth + 1);
				}
				while (Take(','));
				if (!Take('}')) throw new FormatException("Expected ',' or '}' at " + pos);
				return result;
			}

			private List<object> ParseArray(int depth)
			{
				List<object> result = new List<object>();
				// Steps over the '['. A trailing comma, as in [1,], makes ParseValue see ']', and
				// ParseNumber rejects it.
				pos++;
				if (Take(']')) return result;
				do
				{
					result.Add(ParseValue(depth + 1));
				}
				while (Take(','));
				if (!Take(']')) throw new FormatException("Expected ',' or ']' at " + pos);
				return result;
			}

			private string ParseString()
			{
				// Steps over the opening quote. The loop stops at the first quote that is not
				// escaped.
				pos++;
				StringBuilder builder = new StringBuilder();
				for (char c = Next(); c != '"'; c = Next())
				{
					// JSON forbids raw control characters below a space inside strings; they must
					// be escaped.
					if (c < ' ') throw new FormatException("Control character in string at " + (pos - 1));
					if (c != '\\')
					{
						builder.Append(c);
						continue;
					}
					c = Next();
					int simple = EscapeLetters.IndexOf(c);
					int code;
					if (simple >= 0)
					{
						builder.Append(EscapedChars[simple]);
					}
					else if (c == 'u' && pos + 4 <= text.Length
						&& int.TryParse(text.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
					{
						builder.Append((char)code);
						pos += 4;
					}
					else
					{
						// pos - 2 is the index of the backslash.
						throw new FormatException("Bad escape at " + (pos - 2));
					}
				}
				return builder.ToString();
			}

			private object ParseNumber()
			{
				Match match = NumberPattern.Match(text, pos);
				if (!match.Success) throw new FormatException("Unexpected character at " + pos);
				pos += match.Length;
				long integer;
				// Becomes a long only with no fraction or exponent and when the value fits. So
				// "-0" gives 0L, "1.0" gives 1.0, and "9223372036854775808" overflows a long and
				// gives a double.
				if (!match.Groups[1].Success && !match.Groups[2].Success
					&& long.TryParse(match.Value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer))
				{
					return integer;
				}
				// Fractions, exponents and integers too large for a long.
				return double.Parse(match.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
		}

		// =============================================================
		// WRITING
		// =============================================================

		private static void WriteValue(StringBuilder builder, object value, int depth)
		{
			if (depth > MaxDepth) throw new ArgumentException("(Velverix) Json.Serialize: data nested too deeply (circular reference?)");
			// An enum would otherwise report its underlying integer type. Here it is written by
			// name, so a RedCard value becomes "RedCard".
			switch (value is Enum ? TypeCode.String : Convert.GetTypeCode(value))
			{
				case TypeCode.Empty:
					builder.Append("null");
					return;
				case TypeCode.String:
				case TypeCode.Char:
					WriteString(builder, value.ToString());
					return;
				case TypeCode.Boolean:
					builder.Append((bool)value ? "true" : "false");
					return;
				case TypeCode.Single:
				case TypeCode.Double:
					// JSON has no NaN or Infinity; "R" keeps floats short (0.1f stays 0.1).
					double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
					builder.Append(double.IsNaN(number) || double.IsInfinity(number) ? "null" : ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture));
					return;
				case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Decimal:
					// Invariant culture keeps '.' as the decimal point and adds no group
					// separators.
					builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
					return;
			}

			// Strings are also IEnumerable, but they were handled above. The dictionary test has
			// to come before the list test, because dictionaries are enumerable too.
			IDictionary dictionary = value as IDictionary;
			IEnumerable list = value as IEnumerable;
			bool first = true;
			if (dictionary != null)
			{
				builder.Append('{');
				foreach (DictionaryEntry entry in dictionary)
				{
					builder.Append(first ? "" : ",");
					first = false;
					// Keys are turned into text, so 5 and "5" give the same name. Read back, only
					// the last of them survives.
					WriteString(builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					builder.Append(':');
					WriteValue(builder, entry.Value, depth + 1);
				}
				builder.Append('}');
			}
			else if (list != null)
			{
				builder.Append('[');
				foreach (object item in list)
				{
					builder.Append(first ? "" : ",");
					first = false;
					WriteValue(builder, item, depth + 1);
				}
				builder.Append(']');
			}
			else
			{
				// Anything else (DateTime, custom classes, ...) is written as its text.
				WriteString(builder, Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		private static void WriteString(StringBuilder builder, string text)
		{
			builder.Append('"');
			foreach (char c in text)
			{
				// '/' (index 2) needs no escaping when writing.
				int simple = EscapedChars.IndexOf(c);
				if (simple >= 0 && simple != 2)
				{
					builder.Append('\\').Append(EscapeLetters[simple]);
				}
				else if (c < ' ' || c == '\u2028' || c == '\u2029')
				{
					builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
				}
				else
				{
					builder.Append(c);
				}
			}
			builder.Append('"');
		}
	}
}
