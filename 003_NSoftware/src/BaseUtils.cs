using System;

/// <summary>
/// Common helper routines.
/// </summary>
public partial class BaseUtils
{

	/// <summary>
	/// Returns zero.
	/// </summary>
	/// <returns>Integer zero</returns>
	public static int Zero()
	{
		int result = 0;
		return result;
	}

	/// <summary>
	/// Returns one.
	/// </summary>
	/// <returns>Integer one</returns>
	public static int One()
	{
		int result = 1;
		return result;
	}

	/// <summary>
	/// Returns empty string.
	/// </summary>
	/// <returns>Empty string</returns>
	public static string EmptyString()
	{
		string result = "";
		return result;
	}

	/// <summary>
	/// Tests if a string is empty (or null).
	/// </summary>
	/// <param name="value">String value</param>
	/// <returns>True if a string is empty or null, False otherwise.</returns>
	public static bool IsEmptyString(string value)
	{
		bool result = string.IsNullOrEmpty(value);
		return result;
	}

	/// <summary>
	/// Returns an empty byte array.
	/// </summary>
	/// <returns>An empty byte array</returns>
	public static byte[] EmptyByteArray()
	{
		byte[] bytes = null;
		byte[] result = ResizeArray(bytes, 0);
		return result;
	}

	/// <summary>
	/// Returns NULL date/time.
	/// </summary>
	public static DateTime NullDateTime()
	{
		DateTime result = DoubleToDateTime(0.0);
		return result;
	}

	/// <summary>
	/// Tests if the date/time value is not set/invalid.
	/// </summary>
	/// <param name="value">Date and Time</param>
	/// <returns>True if date/time value is not set/invalid, False otherwise.</returns>
	public static bool IsNullDateTime(DateTime value)
	{
		bool result = a(value) == 0;
		return result;
	}

	/// <summary>
	/// Throws an exception with the specified message.
	/// </summary>
	/// <param name="message">Error message</param>
	public static void RaiseError(string message)
	{
		throw new sbx200n(message);
	}

	/// <summary>
	/// Throws an exception with the specified formatted message.
	/// </summary>
	/// <param name="format">Format string</param>
	/// <param name="args">Format arguments</param>
	public static void RaiseErrorFormat(string format, params object[] args)
	{
		throw new sbx200n(string.Format(format, args));
	}

	/// <summary>
	/// Throws an exception with the specified message and additional information.
	/// </summary>
	/// <param name="code">Error code</param>
	/// <param name="text">Error message</param>
	public static void RaiseErrorWithCode(int code, string text)
	{
		string message = text + " (" + IntToString(code) + "/0x" + IntToHex(code, 8) + ")";
		throw new sbx200n(code, message);
	}

	/// <summary>
	/// Throws an exception with the specified formatted message and additional information.
	/// </summary>
	/// <param name="code">Error code</param>
	/// <param name="format">Format string</param>
	/// <param name="args">Format arguments</param>
	public static void RaiseErrorWithCodeFormat(int code, string format, params object[] args)
	{
		string message = string.Format(format, args) + " (" + IntToString(code) + "/0x" + IntToHex(code, 8) + ")";
		throw new sbx200n(code, message);
	}

	/// <summary>
	/// Throws a standard "not supported on current platform" error.
	/// </summary>
	public static void RaiseNotSupported()
	{
		throw new sbx200n("The method is not supported on current platform");
	}

	/// <summary>
	/// Throws a standard "not yet implemented" error.
	/// </summary>
	public static void RaiseNotImplemented()
	{
		throw new sbx200n("The method is not yet implemented");
	}

	/// <summary>
	/// Throws a standard "property missing" error.
	/// </summary>
	public static void RaisePropertyMissing()
	{
		throw new sbx200n("Property missing on current platform");
	}

	/// <summary>
	/// Throws a standard "invalid object type" error.
	/// </summary>
	public static void RaiseInvalidObjectType()
	{
		throw new sbx200n("Invalid object type");
	}

	/// <summary>
	/// Throws a standard "container expected" error.
	/// </summary>
	public static void RaiseContainerExpected()
	{
		throw new sbx200n("Container object expected");
	}

	/// <summary>
	/// Throws a default "abstract" error.
	/// </summary>
	public static void RaiseAbstractError()
	{
		throw new sbx200n("Abstract error");
	}

	/// <summary>
	/// Throws an out of bounds exception.
	/// </summary>
	/// <param name="index">Offending index</param>
	/// <param name="details">Exception message (optional)</param>
	public static void RaiseIndexOutOfBounds(int index, string details)
	{
		string message = "Index out of bounds(" + IntToString(index) + ")";
		if (!IsEmptyString(details))
		{
			message = message + " (" + details + ")";
		}
		throw new sbx200n(message);
	}

	/// <summary>
	/// Converts a Date and Time to a datetime string with accuracy up to a millisecond.
	/// </summary>
	/// <param name="value">Date and Time</param>
	/// <returns>String value</returns>
	public static string DateTimeToString(DateTime value)
	{
		if (IsNullDateTime(value))
		{
			return EmptyString();
		}
		// Whole seconds drop the fraction. "FFF" also drops trailing zeros, so 120 ms prints ".12"
		// and 5 ms prints ".005".
		if (value.Millisecond == 0)
		{
			return value.ToString("yyyy-MM-dd HH:mm:ss");
		}
		return value.ToString("yyyy-MM-dd HH:mm:ss.FFF");
	}

	/// <summary>
	/// Converts a datetime string to a Date and Time.
	/// </summary>
	/// <param name="value">String value</param>
	/// <returns>Date and Time value</returns>
	public static DateTime StringToDateTime(string value)
	{
		// The parsers run from most general to most specific. A null date from a parser means "not
		// recognised" and passes the input on to the next one.
		DateTime result = new DateTime(0L);
		if (IsEmptyString(value))
		{
			result = NullDateTime();
			return result;
		}
		if (DateTime.TryParse(value, out result))
		{
			return result;
		}
		// A compact year-first string such as 20010203040506 reaches this step only when
		// DateTime.TryParse has rejected it.
		result = ParseCompactDateTime(value);
		if (!IsNullDateTime(result))
		{
			return result;
		}
		result = ParseDateTime(value);
		if (!IsNullDateTime(result))
		{
			return result;
		}
		// The last attempt reads the string as a number and converts it through DoubleToDateTime.
		// Any parse failure becomes the library's own error, which names the input.
		try
		{
			result = DoubleToDateTime(StringToDouble(value));
		}
		catch (Exception)
		{
			RaiseErrorFormat("Cannot convert \"{0}\" to date/time", value);
		}
		return result;
	}

	/// <summary>
	/// Disposes and releases an object.
	/// </summary>
	/// <param name="obj">object to nullify and release</param>
	public static void FreeAndNil(ref object obj)
	{
		// The caller's reference is cleared before Dispose runs. It never keeps pointing at a
		// disposed object, even if Dispose throws.
		object instance = obj;
		if (instance != null)
		{
			obj = null;
			if (instance is IDisposable)
			{
				(instance as IDisposable).Dispose();
			}
			instance = null;
		}
	}

	/// <summary>
	/// Trims the string.
	/// </summary>
	/// <param name="value">String value</param>
	/// <returns>Trimmed string value</returns>
	public static string TrimString(string value)
	{
		string result;
		if (value == null)
		{
			result = EmptyString();
		}
		else
		{
			result = value.Trim();
		}
		return result;
	}

	/// <summary>
	/// Splits a string into components at specific separator character with an option to skip empty parts.
	/// </summary>
	/// <param name="value">String value</param>
	/// <param name="separator">Separator character</param>
	/// <param name="skipEmpty">Flag indicating whether to skip empty components (True) or extract them (False)</param>
	/// <returns>Array of components</returns>
	public static string[] SplitString(string value, char separator, bool skipEmpty)
	{
		int length = ((value != null) ? value.Length : 0);
		int count;
		int start;
		int last;
		int index;
		string[] array = null;
		// With an empty or null input, skipEmpty gives an empty array. Otherwise it gives one
		// empty part, matching the non-empty case where "a," yields "a" and "".
		if (length == 0)
		{
			if (skipEmpty)
			{
				array = ResizeArray(array, 0);
			}
			else
			{
				array = ResizeArray(array, 1);
				array[0] = EmptyString();
			}
			return array;
		}
		count = 0;
		start = Zero();
		// The loop runs one index past the last character. That index (index > last) acts as a
		// final separator, so the trailing part is emitted without a special case.
		last = length - One();
		int end = length + Zero();
		for (index = Zero(); index <= end; index++)
		{
			if (index > last || value[index] == separator)
			{
				// When skipEmpty is set, only a part that holds at least one character counts. For
				// "a,,b", skipEmpty gives ["a","b"] and no skip gives ["a","","b"].
				if (!skipEmpty || index > start)
				{
					count++;
				}
				// The next part starts just after the separator. Equal start and index therefore
				// mean an empty part.
				start = index + 1;
			}
		}
		array = ResizeArray(array, count);
		count = 0;
		start = Zero();
		end = length + Zero();
		// This loop must apply exactly the same test as the counting loop. Otherwise count would
		// run past the array sized above.
		for (index = Zero(); index <= end; index++)
		{
			if (index > last || value[index] == separator)
			{
				if (!skipEmpty || index > start)
				{
					if (index == start)
					{
						array[count] = EmptyString();
					}
					else
					{
						array[count] = SubString(value, start, index - start);
					}
					count++;
				}
				start = index + 1;
			}
		}
		return array;
	}

	/// <summary>
	/// Joins a set of strings together using a specified delimiter character.
	/// </summary>
	/// <param name="parts">Array of components</param>
	/// <param name="separator">Component separator</param>
	/// <returns>Joined string</returns>
	public static string JoinStrings(string[] parts, char separator)
	{
		int index;
		string result = EmptyString();
		if (((parts != null) ? ((Array)parts).Length : 0) == 0)
		{
			return result;
		}
		if (parts != null)
		{
			for (index = 0; index < parts.Length; index++)
			{
				// A separator goes in only once the joined text is non-empty. Empty leading parts
				// therefore add no separator: ["", "b"] joins to "b".
				if (!IsEmptyString(result))
				{
					result = result + new string(separator, 1);
				}
				result += parts[index];
			}
		}
		return result;
	}

	/// <summary>
	/// Joins a set of strings together using a specified delimiter character.
	/// </summary>
	/// <param name="parts">String components</param>
	/// <param name="separator">Component separator</param>
	/// <param name="maxCount">Maximum number of components to join</param>
	/// <returns>Joined string</returns>
	public static string JoinStrings(string[] parts, char separator, int maxCount)
	{
		int num = 0;
		string result = EmptyString();
		// A zero maxCount or an empty or null array gives an empty string. A maxCount beyond the
		// array length is clamped to the length.
		if (maxCount == 0 || ((Array)parts != null ? ((Array)parts).Length : 0) == 0)
		{
			return result;
		}
		if (maxCount > ((Array)parts != null ? ((Array)parts).Length : 0))
		{
			maxCount = (((Array)parts != null) ? ((Array)parts).Length : 0);
		}
		int num2 = maxCount - 1;
		for (num = 0; num <= num2; num++)
		{
			if (!IsEmptyString(result))
			{
				result = result + new string(separator, 1);
			}
			result += parts[num];
		}
		return result;
	}

	/// <summary>
	/// Parses integer range string such as "1, 5 - 16" into an array of all listed integer numbers.
	/// </summary>
	/// <param name="value">String value</param>
	/// <returns>An array of integers</returns>
	public static int[] ParseIntegerRange(string value)
	{
		int index;
		int number;
		int position;
		int rangeStart;
		int rangeEnd;
		int count;
		string[] array;
		string text;
		string startText = null;
		string endText = null;
		bool isRange;
		int[] result = null;
		try
		{
			// Empty items between commas are skipped, so "1,,2" reads like "1,2".
			array = SplitString(value, ',', true);
			// One slot is reserved per comma-separated item. A range item grows the array further
			// below.
			result = ResizeArray(result, ((Array)array != null) ? ((Array)array).Length : 0);
			count = 0;
			if (array != null)
			{
				for (index = 0; index < array.Length; index++)
				{
					text = TrimString(array[index]);
					isRange = false;
					// An item with a dash counts as a range only when text stands on both sides.
					// "-5" has no start text, so it goes to StringToInt as a single value.
					position = IndexOfString(text, "-");
					if (position >= Zero())
					{
						startText = TrimString(SubString(text, Zero(), position - Zero()));
						endText = TrimString(SubString(text, position + 1, ((text != null) ? text.Length : 0) - position - One()));
						if (startText != "" && endText != "")
						{
							isRange = true;
						}
					}
					if (isRange)
					{
						rangeStart = StringToInt(startText);
						rangeEnd = StringToInt(endText);
						// A reversed range such as "9-3" is rejected. An equal start and end gives
						// one number.
						if (rangeEnd < rangeStart)
						{
							RaiseError("Invalid integer range: " + value);
						}
						// The item's own slot is already reserved, so a range of end-start+1
						// numbers adds end-start slots. For "1, 5-16": two slots plus 11 gives 13
						// = 1 + 12 numbers.
						result = ResizeArray(result, ((Array)result != null ? ((Array)result).Length : 0) + rangeEnd - rangeStart);
						for (number = rangeStart; number <= rangeEnd; number++)
						{
							result[count] = number;
							count++;
						}
					}
					else
					{
						result[count] = StringToInt(text);
						count++;
					}
				}
			}
		}
		catch (Exception)
		{
			RaiseError("Invalid integer range: " + value);
		}
		return result;
	}

	/// <summary>
	/// Splits the complex string into its value and alternate name.
	/// </summary>
	/// <param name="value">Complex string value of form "value[alternate name]"</param>
	/// <returns>Array of components containing value and alter-name</returns>
	public static string[] SplitAlternateName(string value)
	{
		int position;
		string[] array = null;
		array = ResizeArray(array, 2);
		array[0] = value;
		array[1] = "";

		// Only a string of at least four characters that ends in ']' is treated as "value[alias]".
		// Anything else is returned as the value with an empty alias.
		if ((((value != null) ? value.Length : 0) < 4) || value[(((value != null) ? value.Length : 0) - One())] != ']')
		{
			return array;
		}
		// The first '[' splits the value from the alias. Brackets inside the alias stay in the
		// alias.
		position = IndexOfString(value, "[");
		if (position >= Zero())
		{
			array[0] = TrimString(SubString(value, Zero(), position - Zero()));
			// The alias runs from after '[' up to, but not including, the final ']'. For "ab[cd]":
			// length 6, '[' at 2, so the alias starts at 3 with length 6-1-2-1 = 2, giving "cd".
			array[1] = TrimString(SubString(value, position + 1, (((value != null) ? value.Length : 0) - One() - position - 1)));
		}
		return array;
	}

	/// <summary>
	/// Extracts an actual value from the complex string.
	/// </summary>
	/// <param name="value">Complex string value of form "value[alternate name]"</param>
	/// <returns>Value extracted from a string</returns>
	public static string ExtractValue(string value)
	{
		int position;
		string result = value;

		// The same shape test as SplitAlternateName. A string not in "value[alias]" form comes
		// back unchanged.
		if ((((value != null) ? value.Length : 0) < 4) || value[(((value != null) ? value.Length : 0) - One())] != ']')
		{
			return result;
		}
		position = IndexOfString(value, "[");
		if (position >= Zero())
		{
			result = TrimString(SubString(value, Zero(), position - Zero()));
		}
		return result;
	}

	/// <summary>
	/// Extracts an alternate name from the complex string with an option to unquote the contents.
	/// </summary>
	/// <param name="value">Complex string value of form "value[alternate name]"</param>
	/// <param name="unquote">Flag which indicated whether to unquote the content or not</param>
	/// <returns>Alternate name extracted from a string</returns>
	public static string ExtractAlternateName(string value, bool unquote = true)
	{
		int position;
		char c;
		string result = "";

		// A string not in "value[alias]" form, or with no '[', has an empty alias.
		if ((((value != null) ? value.Length : 0) < 4) || value[(((value != null) ? value.Length : 0) - One())] != ']')
		{
			return result;
		}
		position = IndexOfString(value, "[");
		if (position < Zero())
		{
			return result;
		}
		result = TrimString(SubString(value, position + 1, (((value != null) ? value.Length : 0) - One() - position - 1)));
		// Quotes are stripped only when the alias opens and closes with the same quote character.
		// The inner text is then trimmed again, so "x['a b ']" yields "a b".
		if (unquote && (((result != null) ? result.Length : 0) > 1))
		{
			c = result[Zero()];
			if ((c == '\'' || c == '"') && result[(((result != null) ? result.Length : 0) - One())] == c)
			{
				result = TrimString(SubString(result, Zero() + 1, ((((result != null) ? result.Length : 0) - 2))));
			}
		}
		return result;
	}

	/// <summary>
	/// Extracts and converts an alternate name from the complex string into an integer value.
	/// </summary>
	/// <param name="value">Complex string value of form "value[alternate name]"</param>
	/// <returns>Integer value extracted from a string</returns>
	public static int ExtractAlternateNameAsInteger(string value)
	{
		// The alias is read without unquoting, so a quoted number such as ['5'] fails integer
		// conversion.
		return StringToInt(ExtractAlternateName(value, false));
	}

	/// <summary>
	/// Checks whether string contains an alternate name.
	/// </summary>
	/// <param name="value">Complex string value of form "value[alternate name]"</param>
	/// <returns>True if string contains an alternate name, False otherwise</returns>
	public static bool HasAlternateName(string value)
	{
		bool result = false;

		// True only for the same shape the extract methods accept: four or more characters, ending
		// in ']', containing '['.
		if ((((value != null) ? value.Length : 0) < 4) || value[(((value != null) ? value.Length : 0) - One())] != ']')
		{
			return result;
		}
		result = IndexOfString(value, "[") >= Zero();
		return result;
	}

	/// <summary>
	/// Creates a new integer array containing given value.
	/// </summary>
	/// <param name="value">Initial value</param>
	/// <returns>An array of length one</returns>
	public static int[] CreateIntRef(int value)
	{
		// One-element arrays stand in for by-reference parameters. Each Get method below accepts
		// only an array of length exactly one.
		int[] result = new int[1];
		result[0] = value;
		return result;
	}

	/// <summary>
	/// Returns a value of integer array.
	/// </summary>
	/// <param name="reference">An array of integers</param>
	/// <returns>The value stored in an array</returns>
	public static int GetIntRef(int[] reference)
	{

		// A null or wrong-length array is refused rather than read, so a slot that was never
		// created is not mistaken for zero.
		if (((Array)reference != null ? ((Array)reference).Length : 0) != 1)
		{
			RaiseError("Cannot unpack by-reference integer variable");
		}
		int result = reference[0];
		return result;
	}

	/// <summary>
	/// Creates a new 64-bit integer array containing given value.
	/// </summary>
	/// <param name="value">Initial value</param>
	/// <returns>An array of length one</returns>
	public static long[] CreateLongRef(long value)
	{
		long[] result = new long[1];
		result[0] = value;
		return result;
	}

	/// <summary>
	/// Returns a value of 64-bit integer array.
	/// </summary>
	/// <param name="reference">An array of 64-bit integers</param>
	/// <returns>The value stored in an array</returns>
	public static long GetLongRef(long[] reference)
	{

		// This check throws the error type directly instead of going through RaiseError. The
		// caller sees the same exception type either way.
		if (((Array)reference != null ? ((Array)reference).Length : 0) != 1)
		{		
			throw new sbx200n("Cannot unpack by-reference 64-bit integer variable");
		}
		long result = reference[0];
		return result;
	}

	/// <summary>
	/// Creates a new boolean flag array containing given value.
	/// </summary>
	/// <param name="value">Initial value</param>
	/// <returns>An array of length one</returns>
	public static bool[] CreateBoolRef(bool value)
	{
		bool[] result = new bool[1];
		result[0] = value;
		return result;
	}

	/// <summary>
	/// Returns a value of boolean flag array.
	/// </summary>
	/// <param name="reference">An array of boolean flags</param>
	/// <returns>The value stored in an array</returns>
	public static bool GetBoolRef(bool[] reference)
	{

		if (((Array)reference != null ? ((Array)reference).Length : 0) != 1)
		{
			RaiseError("Cannot unpack by-reference boolean variable");
		}
		bool result = reference[0];
		return result;
	}

	/// <summary>
	/// Creates a new string array containing given value.
	/// </summary>
	/// <param name="value">Initial value</param>
	/// <returns>An array of length one</returns>
	public static string[] CreateStringRef(string value)
	{
		string[] result = new string[1];
		result[0] = value;
		return result;
	}

	/// <summary>
	/// Returns a value of string array.
	/// </summary>
	/// <param name="reference">An array of strings</param>
	/// <returns>The value stored in an array</returns>
	public static string GetStringRef(string[] reference)
	{

		if (((Array)reference != null ? ((Array)reference).Length : 0) != 1)
		{
			RaiseError("Cannot unpack by-reference string variable");
		}
		string result = reference[0];
		return result;
	}

	/// <summary>
	/// Creates a new short integer array containing given value.
	/// </summary>
	/// <param name="value">Initial value</param>
	/// <returns>An array of length one</returns>
	public static short[] CreateShortRef(int value)
	{
		// The int is narrowed to short by a plain cast. Values outside the short range wrap
		// instead of failing.
		short[] result = new short[1];
		result[0] = (short)value;
		return result;
	}

	/// <summary>
	/// Returns a value of short integer array.
	/// </summary>
	/// <param name="reference">An array of short integers</param>
	/// <returns>The value stored in an array</returns>
	public static short GetShortRef(short[] reference)
	{

		if (((Array)reference != null ? ((Array)reference).Length : 0) != 1)
		{
			RaiseError("Cannot unpack by-reference integer variable");
		}
		short result = reference[0];
		return result;
	}

	/// <summary>
	/// Creates a new date and time array containing given value.
	/// </summary>
	/// <param name="value">Initial value</param>
	/// <returns>An array of length one</returns>
	public static DateTime[] CreateDateTimeRef(DateTime value)
	{
		DateTime[] result = new DateTime[1];
		result[0] = value;
		return result;
	}

	/// <summary>
	/// Returns a value of date and time array.
	/// </summary>
	/// <param name="reference">An array of dates and times</param>
	/// <returns>The value stored in an array</returns>
	public static DateTime GetDateTimeRef(DateTime[] reference)
	{

		if (((Array)reference != null ? ((Array)reference).Length : 0) != 1)
		{
			RaiseError("Cannot unpack by-reference date-time variable");
		}
		DateTime result = reference[0];
		return result;
	}

	/// <summary>
	/// Resizes an array of bytes.
	/// </summary>
	/// <param name="array">Array of bytes</param>
	/// <param name="size">New size of the array</param>
	/// <returns>An array resized</returns>
	public static byte[] ResizeArray(byte[] array, int size)
	{
		byte[] result;
		// A size of zero always yields a fresh empty array, even when a null array is passed in.
		if (size == 0)
		{
			result = new byte[0];
		}
		else if (((Array)array != null ? ((Array)array).Length : 0) != size)
		{
			Array.Resize(ref array, size);
			result = array;
		}
		else
		{
			result = array;
		}
		return result;
	}

	/// <summary>
	/// Resizes an array of boolean flags.
	/// </summary>
	/// <param name="array">Array of booleans</param>
	/// <param name="size">New size of the array</param>
	/// <returns>An array resized</returns>
	public static bool[] ResizeArray(bool[] array, int size)
	{
		// Array.Resize replaces the local copy of the reference, so callers must use the returned
		// array rather than the one they passed in.
		Array.Resize(ref array, size);
		bool[] result = array;
		return result;
	}

	/// <summary>
	/// Resizes an array of integers.
	/// </summary>
	/// <param name="array">Array of integers</param>
	/// <param name="size">New size of the array</param>
	/// <returns>An array resized</returns>
	public static int[] ResizeArray(int[] array, int size)
	{
		Array.Resize(ref array, size);
		int[] result = array;
		return result;
	}

	/// <summary>
	/// Resizes an array of strings.
	/// </summary>
	/// <param name="array">Array of strings</param>
	/// <param name="size">New size of the array</param>
	/// <returns>An array resized</returns>
	public static string[] ResizeArray(string[] array, int size)
	{
		Array.Resize(ref array, size);
		string[] result = array;
		return result;
	}

	/// <summary>
	/// Resizes an array of byte arrays.
	/// </summary>
	/// <param name="array">Array of byte arrays</param>
	/// <param name="size">New size of the array</param>
	/// <returns>An array resized</returns>
	public static byte[][] ResizeArray(byte[][] array, int size)
	{
		Array.Resize(ref array, size);
		byte[][] result = array;
		return result;
	}

	/// <summary>
	/// Opens an existing file.
	/// </summary>
	/// <param name="path">Full path to file</param>
	/// <returns>Stream opened for reading</returns>
	public static System.IO.Stream OpenFileForReading(string path)
	{
		System.IO.Stream result = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
		return result;
	}

	/// <summary>
	/// Creates a file for writing.
	/// </summary>
	/// <param name="path">Full path to file</param>
	/// <returns>Stream opened for writing</returns>
	public static System.IO.Stream CreateFileForWriting(string path)
	{
		System.IO.Stream result = new System.IO.FileStream(path, System.IO.FileMode.Create);
		return result;
	}

	/// <summary>
	/// Checks if file exists on the disk.
	/// </summary>
	/// <param name="path">Full path to file</param>
	/// <returns>True if file exists, False otherwise</returns>
	public static bool FileExists(string path)
	{
		bool result = false;
		result = System.IO.File.Exists(path);
		return result;
	}

	/// <summary>
	/// Deletes a file from the disk.
	/// </summary>
	/// <param name="path">Full path to file</param>
	/// <returns>True if file was successfully deleted, False otherwise</returns>
	public static bool DeleteFile(string path)
	{
		// Any failure is reported as false instead of an exception. File.Delete itself does not
		// fail when the file is absent, so a missing file also gives true.
		try
		{
			System.IO.File.Delete(path);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Extracts a file name from its full path.
	/// </summary>
	/// <param name="path">Full path to file</param>
	/// <returns>File name</returns>
	public static string ExtractFileName(string path)
	{
		string result = System.IO.Path.GetFileName(path);
		return result;
	}

	/// <summary>
	/// Returns size of the file.
	/// </summary>
	/// <param name="path">Full path to file</param>
	/// <returns>Size of file in bytes, or -1 if it cannot be determined</returns>
	public static long GetFileSize(string path)
	{
		System.IO.FileInfo info = new System.IO.FileInfo(path);
		long result;
		// Both a missing file and a failed length read give -1. Callers cannot tell the two apart.
		if (!info.Exists)
		{
			result = -1L;
		}
		else
		{
			try
			{
				result = info.Length;
			}
			catch (Exception)
			{
				result = -1L;
			}
		}
		return result;
	}

	/// <summary>
	/// Formats a string.
	/// </summary>
	/// <param name="format">Format string with IDs</param>
	/// <param name="args">Format parameters (in sequence)</param>
	/// <returns>Formatted string</returns>
	public static string FormatString(string format, params object[] args)
	{
		string result = string.Format(format, args);
		return result;
	}

	/// <summary>
	/// Locates a substring in the string.
	/// </summary>
	/// <param name="value">Source string</param>
	/// <param name="substring">Substring to search for</param>
	/// <returns>Substring position</returns>
	public static int IndexOfString(string value, string substring)
	{
		int result;
		// A null source yields -1, the same as "not found". The search is ordinal, so it ignores
		// culture and case rules.
		if (value == null)
		{
			result = Zero() - 1;
		}
		else
		{
			result = value.IndexOf(substring, StringComparison.Ordinal);
		}
		return result;
	}

	/// <summary>
	/// Extracts part of the string from specific position.
	/// </summary>
	/// <param name="value">Source string</param>
	/// <param name="start">Position to extract string from</param>
	/// <returns>Extracted substring</returns>
	public static string SubString(string value, int start)
	{
		string result;
		if (value == null)
		{
			result = EmptyString();
		}
		else if (start > value.Length - Zero())
		{
			result = EmptyString();
		}
		else
		{
			result = value.Substring(start);
		}
		return result;
	}

	/// <summary>
	/// Extracts a substring of specific length from specific position.
	/// </summary>
	/// <param name="value">Source string</param>
	/// <param name="start">Position to extract string from</param>
	/// <param name="length">Maximum size of string to extract</param>
	/// <returns>Extracted substring</returns>
	public static string SubString(string value, int start, int length)
	{
		int num;
		string result;
		if (value == null)
		{
			result = EmptyString();
		}
		else
		{
			num = value.Length - Zero();
			if (start > num)
			{
				result = EmptyString();
			}
			else if (length == 2147483647 || start + length > num)
			{
				result = value.Substring(start);
			}
			else
			{
				result = value.Substring(start, length);
			}
		}
		return result;
	}

	/// <summary>
	/// Converts an integer to a hexadecimal string of the given minimal width.
	/// </summary>
	public static string IntToHex(int value, int digits)
	{
		// Negative values print in two's complement, so -1 with 8 digits gives "FFFFFFFF".
		string result = value.ToString("X" + digits.ToString());
		return result;
	}

	/// <summary>
	/// Converts an integer to a string.
	/// </summary>
	public static string IntToString(int value)
	{
		string result = value.ToString();
		return result;
	}

	/// <summary>
	/// Converts a 64-bit integer to a string.
	/// </summary>
	public static string IntToString(long value)
	{
		string result = value.ToString();
		return result;
	}

	/// <summary>
	/// Converts a string into an integer value ('$' prefix denotes hexadecimal).
	/// </summary>
	/// <param name="value">String value</param>
	/// <returns>Integer value</returns>
	public static int StringToInt(string value)
	{

		// An empty or null string raises an error here. Without this check, indexing the first
		// character would throw an unrelated exception.
		if (IsEmptyString(value))
		{
			RaiseError("Invalid integer value: " + value);
		}

		int result;
		// A leading '$' marks hexadecimal: "$1F" gives 31. Anything else goes through
		// Convert.ToInt32, which uses the current culture.
		if (value[Zero()] != '$')
		{
			result = Convert.ToInt32(value);
		}
		else
		{
			result = Convert.ToInt32(value.Substring(One()), 16);
		}
		return result;
	}

	/// <summary>
	/// Converts a string into a 64-bit integer value with a default value.
	/// </summary>
	/// <param name="value">String value</param>
	/// <param name="defaultValue">Default value</param>
	/// <returns>Integer value</returns>
	public static long StringToInt64Def(string value, long defaultValue)
	{
		try
		{
			// Empty input, null input and any conversion failure all yield the default. No error
			// ever reaches the caller.
			if ((((value != null) ? value.Length : 0)) > 0)
			{
				if (value[Zero()] != '$')
				{
					return Convert.ToInt64(value);
				}
				return Convert.ToInt64(value.Substring(One()), 16);
			}
			return defaultValue;
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// Converts a string into a 64-bit integer value.
	/// </summary>
	/// <param name="value">String value</param>
	/// <returns>Integer value</returns>
	public static long StringToInt64(string value)
	{

		if (IsEmptyString(value))
		{
			RaiseError("Invalid integer value: " + value);
		}

		long result;
		// The same '$' hexadecimal rule as StringToInt, widened to 64 bits: "$FF" gives 255.
		if (value[Zero()] != '$')
		{
			result = Convert.ToInt64(value);
		}
		else
		{
			result = Convert.ToInt64(value.Substring(One()), 16);
		}
		return result;
	}

	/// <summary>
	/// Converts a string to double value.
	/// </summary>
	/// <param name="value">String value</param>
	/// <returns>Double value</returns>
	public static double StringToDouble(string value)
	{
		// double.Parse uses the current culture, so the decimal separator it accepts depends on
		// the machine's settings.
		double result = double.Parse(value);
		return result;
	}

	/// <summary>
	/// Converts a double value to string.
	/// </summary>
	/// <param name="value">Double value</param>
	/// <returns>String value</returns>
	public static string DoubleToString(double value)
	{
		string result = value.ToString();
		return result;
	}

	/// <summary>
	/// Converts a boolean value to "true" or "false".
	/// </summary>
	public static string BoolToString(bool value)
	{
		string result;
		if (value)
		{
			result = "true";
		}
		else
		{
			result = "false";
		}
		return result;		
	}

	/// <summary>
	/// Returns a string converted to lower case.
	/// </summary>
	/// <param name="value">Input string value</param>
	/// <returns>Lower case string</returns>
	public static string LowerCase(string value)
	{
		string result;
		if (value == null)
		{
			result = EmptyString();
		}
		else
		{
			result = value.ToLower();
		}
		return result;
	}

	/// <summary>
	/// Copies specific number of bytes from one array to another.
	/// </summary>
	/// <param name="source">Source array</param>
	/// <param name="sourceOffset">Source offset</param>
	/// <param name="destination">Destination array</param>
	/// <param name="destinationOffset">Destination offset</param>
	/// <param name="count">Number of bytes to copy</param>
	public static void CopyBytes(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int count)
	{
		Array.Copy(source, sourceOffset, destination, destinationOffset, count);
	}

	/// <summary>
	/// Copies bytes from one array to a new one.
	/// </summary>
	/// <param name="source">Source array</param>
	/// <returns>Copy of the array</returns>
	public static byte[] CloneBytes(byte[] source)
	{

		// A null source counts as length zero. It therefore takes the count-zero path and yields
		// an empty array.
		int num = ((source != null) ? ((Array)source).Length : 0);
		byte[] result = CloneBytes(source, 0, num);
		return result;
	}

	/// <summary>
	/// Copies specific number of bytes from one array to a new one.
	/// </summary>
	/// <param name="source">Source array</param>
	/// <param name="offset">Offset to copy bytes starting from</param>
	/// <param name="count">Number of bytes to copy</param>
	/// <returns>Copy of the array</returns>
	public static byte[] CloneBytes(byte[] source, int offset, int count)
	{
		byte[] array;

		// A zero count always returns a new empty array and never touches the source, so it works
		// even with a null source.
		if (count == 0)
		{
			array = EmptyByteArray();
		}
		else
		{
			array = new byte[count];
			// The copy length is the new array's length, which always equals count on this path.
			Array.Copy(source, offset, array, 0, ((array != null) ? ((Array)array).Length : 0));
		}
		return array;
	}

	/// <summary>
	/// Converts a date and time stored in a floating point value into a Date Time value.
	/// </summary>
	/// <param name="value">Date and time encoded into a floating point value</param>
	/// <returns>Date and time value</returns>
	protected static DateTime DoubleToDateTime(double value)
	{
		DateTime result = a(value);
		return result;
	}

	/// <summary>
	/// Converts a date and time value into a string.
	/// </summary>
	/// <param name="value">Date and time value</param>
	/// <returns>String value</returns>
	protected static string DateTimeToStringDefault(DateTime value)
	{
		string result = value.ToString();
		return result;
	}

	/// <summary>
	/// Converts a string into a date and time value.
	/// </summary>
	/// <param name="value">String value</param>
	/// <returns>Date and time value</returns>
	protected static DateTime ParseDateTime(string value)
	{
		DateTime result = NullDateTime();
		try
		{
			result = DateTime.Parse(value);
		}
		catch (Exception)
		{
		}
		return result;
	}

	/// <summary>
	/// Formats a date and time value to string with a specified delimiter between date and time parts.
	/// </summary>
	/// <param name="value">Date and time value</param>
	/// <param name="separator">Delimiter between date and time parts</param>
	/// <returns>Formatted date and time string</returns>
	protected static string FormatUtcDateTime(DateTime value, string separator)
	{
		// The output shape is yyyyMMdd, the separator, HHmmss, then "Z". The value is formatted as
		// given, and "Z" is appended without any conversion.
		ushort year = (ushort)value.Year;
		ushort month = (ushort)value.Month;
		ushort day = (ushort)value.Day;
		month = (ushort)((uint)month % 100u);
		day = (ushort)((uint)day % 100u);
		string[] array = new string[3] { year.ToString(), month.ToString(), day.ToString() };
		// The year is left-padded to four digits: year 5 becomes "0005". Month, day and time
		// fields are padded to two.
		while (((array[Zero()] != null) ? array[Zero()].Length : 0) < 4)
		{
			array[0] = "0" + array[Zero()];
		}
		if (array[One()].Length == 1)
		{
			array[1] = "0" + array[One()];
		}
		if (array[2].Length == 1)
		{
			array[2] = "0" + array[2];
		}
		string result = array[Zero()] + array[One()] + array[2];
		array[Zero()] = value.Hour.ToString();
		array[One()] = value.Minute.ToString();
		array[2] = value.Second.ToString();
		if (array[Zero()].Length == 1)
		{
			array[Zero()] = "0" + array[Zero()];
		}
		if (array[One()].Length == 1)
		{
			array[One()] = "0" + array[One()];
		}
		if (array[2].Length == 1)
		{
			array[2] = "0" + array[2];
		}
		return result + separator + array[Zero()] + array[One()] + array[2] + "Z";
	}

	/// <summary>
	/// Converts a compact date and time string (year first) into a Date and Time value.
	/// </summary>
	/// <param name="value">String value</param>
	/// <returns>Date and time value</returns>
	protected static DateTime ParseCompactDateTime(string value)
	{
		// The date and the time come from fixed offsets of the same string: date digits at 0, 4
		// and 6, time digits at 8, 10 and 12.
		DateTime dateTime = ParseCompactDate(value);
		DateTime dateTime2 = ParseCompactTime(value);
		return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime2.Hour, dateTime2.Minute, dateTime2.Second, dateTime2.Millisecond);
	}

	/// <summary>
	/// Extracts the date part of a compact date and time string (year first).
	/// </summary>
	/// <param name="value">String value</param>
	/// <returns>Date value</returns>
	protected static DateTime ParseCompactDate(string value)
	{
		ushort year;
		ushort month;
		ushort day;
		DateTime result = NullDateTime();

		if (((value != null) ? value.Length : 0) == 0)
		{
			return result;
		}
		// Missing trailing fields get defaults: year 0, and month and day 1. "2001" alone parses
		// as the first of January of that year.
		if (((value != null) ? value.Length : 0) < 4)
		{
			year = (ushort)0;
		}
		else
		{
			// Skipping the length check is only sound because the length test just above
			// guarantees the digits exist.
			year = (ushort)ParseFourDigitsDef(value, Zero(), 0, true);
		}
		if (((value != null) ? value.Length : 0) < 6)
		{
			month = (ushort)1;
		}
		else
		{
			month = (ushort)ParseTwoDigitsDef(value, Zero() + 4, 1, true);
		}
		if (((value != null) ? value.Length : 0) < 8)
		{
			day = (ushort)1;
		}
		else
		{
			day = (ushort)ParseTwoDigitsDef(value, Zero() + 6, 1, true);
		}		
		// A zero year or an out-of-range month or day leaves the null date, which marks "not a
		// compact date" to StringToDateTime.
		if (year > 0 && month != 0 && month < 13 && day != 0 && day < 32)
		{
			result = new DateTime(year, month, day);
		}
		return result;
	}

	/// <summary>
	/// Extracts the time part of a compact date and time string (year first).
	/// </summary>
	/// <param name="value">String value</param>
	/// <returns>Time value</returns>
	protected static DateTime ParseCompactTime(string value)
	{
		ushort hour;
		ushort minute;
		ushort second;
		ushort millisecond;
		DateTime dateTime = NullDateTime();

		if (((value != null) ? value.Length : 0) == 0)
		{
			return dateTime;
		}
		// Any malformed time field makes the parse throw, and the throw is swallowed. A string
		// with no time part therefore gives the null time, which reads as midnight.
		try
		{
			hour = (ushort)ParseTwoDigits(value, Zero() + 8, false);
			minute = (ushort)ParseTwoDigits(value, Zero() + 10, false);
			second = (ushort)ParseTwoDigits(value, Zero() + 12, false);
			// Milliseconds are read only when a '.' sits at index 14 and the string is at least 18
			// characters long. The three digits at 15 are then present, which makes skipping the
			// length check sound.
			if (((value != null) ? value.Length : 0) >= 18 && value[15 - One()] == '.')
			{
				millisecond = (ushort)ParseThreeDigits(value, Zero() + 15, true);
			}
			else
			{
				millisecond = 0;
			}
			dateTime = new DateTime(1, 1, 1, hour, minute, second, millisecond);
		}
		catch (Exception)
		{
		}
		return dateTime;
	}

	/// <summary>
	/// Converts two digits of a string into an integer value, falling back to a default value.
	/// </summary>
	/// <param name="value">String value</param>
	/// <param name="offset">Offset to start conversion from</param>
	/// <param name="defaultValue">Default value</param>
	/// <param name="skipLengthCheck">Flag which indicates whether to skip the length check</param>
	/// <returns>Integer value</returns>
	protected static int ParseTwoDigitsDef(string value, int offset, int defaultValue, bool skipLengthCheck = false)
	{
		// 48 to 57 are the character codes of '0' to '9'. With skipLengthCheck set, the caller
		// must ensure offset+1 is inside the string.
		if (offset >= Zero() && (skipLengthCheck || offset + 1 < ((((value != null) ? value.Length : 0)) + Zero())) && value[offset] >= 48 && value[offset] <= 57 && value[offset + 1] >= 48 && value[offset + 1] <= 57)
		{
			return (value[offset] - 48) * 10 + (value[offset + 1] - 48);
		}
		return defaultValue;
	}

	/// <summary>
	/// Converts three digits of a string into an integer value, falling back to a default value.
	/// </summary>
	/// <param name="value">String value</param>
	/// <param name="offset">Offset to start conversion from</param>
	/// <param name="defaultValue">Default value</param>
	/// <param name="skipLengthCheck">Flag which indicates whether to skip the length check</param>
	/// <returns>Integer value</returns>
	protected static int ParseThreeDigitsDef(string value, int offset, int defaultValue, bool skipLengthCheck = false)
	{
		// The same digit test over three characters. With skipLengthCheck set, offset+2 must be
		// inside the string.
		if (offset >= Zero() && (skipLengthCheck || offset + 2 < ((((value != null) ? value.Length : 0)) + Zero())) && value[offset] >= 48 && value[offset] <= 57 && value[offset + 1] >= 48 && value[offset + 1] <= 57 && value[offset + 2] >= 48 && value[offset + 2] <= 57)
		{
			return (value[offset] - 48) * 100 + (value[offset + 1] - 48) * 10 + (value[offset + 2] - 48);
		}
		return defaultValue;
	}

	/// <summary>
	/// Converts four digits of a string into an integer value, falling back to a default value.
	/// </summary>
	/// <param name="value">String value</param>
	/// <param name="offset">Offset to start conversion from</param>
	/// <param name="defaultValue">Default value</param>
	/// <param name="skipLengthCheck">Flag which indicates whether to skip the length check</param>
	/// <returns>Integer value</returns>
	protected static int ParseFourDigitsDef(string value, int offset, int defaultValue, bool skipLengthCheck = false)
	{
		// The same digit test over four characters, combined as thousands, hundreds, tens and
		// units. "2001" gives 2001.
		if (offset >= Zero() && (skipLengthCheck || offset + 3 < ((((value != null) ? value.Length : 0)) + Zero())) && value[offset] >= 48 && value[offset] <= 57 && value[offset + 1] >= 48 && value[offset + 1] <= 57 && value[offset + 2] >= 48 && value[offset + 2] <= 57 && value[offset + 3] >= 48 && value[offset + 3] <= 57)
		{
			return (value[offset] - 48) * 1000 + (value[offset + 1] - 48) * 100 + (value[offset + 2] - 48) * 10 + (value[offset + 3] - 48);
		}
		return defaultValue;
	}

	/// <summary>
	/// Converts two digits of a string into an integer value.
	/// </summary>
	/// <param name="value">String value</param>
	/// <param name="offset">Offset to start conversion from</param>
	/// <param name="skipLengthCheck">Flag which indicates whether to skip the length check</param>
	/// <returns>Integer value</returns>
	protected static int ParseTwoDigits(string value, int offset, bool skipLengthCheck = false)
	{
		int result = 0;
		// Unlike the Def variants, a non-digit here raises an error instead of returning a
		// fallback. The return after RaiseError only satisfies the compiler.
		if (offset >= Zero() && (skipLengthCheck || offset + 1 < ((((value != null) ? value.Length : 0)) + Zero())) && value[offset] >= 48 && value[offset] <= 57 && value[offset + 1] >= 48 && value[offset + 1] <= 57)
		{
			return (value[offset] - 48) * 10 + (value[offset + 1] - 48);
		}
		RaiseError("Invalid integer value: " + SubString(value, offset, 2));
		return result;
	}

	/// <summary>
	/// Converts three digits of a string into an integer value.
	/// </summary>
	/// <param name="value">String value</param>
	/// <param name="offset">Offset to start conversion from</param>
	/// <param name="skipLengthCheck">Flag which indicates whether to skip the length check</param>
	/// <returns>Integer value</returns>
	protected static int ParseThreeDigits(string value, int offset, bool skipLengthCheck = false)
	{
		int result = 0;
		if (offset >= Zero() && (skipLengthCheck || offset + 2 < ((((value != null) ? value.Length : 0)) + Zero())) && value[offset] >= 48 && value[offset] <= 57 && value[offset + 1] >= 48 && value[offset + 1] <= 57 && value[offset + 2] >= 48 && value[offset + 2] <= 57)
		{
			return (value[offset] - 48) * 100 + (value[offset + 1] - 48) * 10 + (value[offset + 2] - 48);
		}
		RaiseError("Invalid integer value: " + SubString(value, offset, 3));
		return result;
	}

	/// <summary>
	/// Converts four digits of a string into an integer value.
	/// </summary>
	/// <param name="value">String value</param>
	/// <param name="offset">Offset to start conversion from</param>
	/// <param name="skipLengthCheck">Flag which indicates whether to skip the length check</param>
	/// <returns>Integer value</returns>
	protected static int ParseFourDigits(string value, int offset, bool skipLengthCheck = false)
	{
		int result = 0;
		if (offset >= Zero() && (skipLengthCheck || offset + 3 < ((((value != null) ? value.Length : 0)) + Zero())) && value[offset] >= 48 && value[offset] <= 57 && value[offset + 1] >= 48 && value[offset + 1] <= 57 && value[offset + 2] >= 48 && value[offset + 2] <= 57 && value[offset + 3] >= 48 && value[offset + 3] <= 57)
		{
			return (value[offset] - 48) * 1000 + (value[offset + 1] - 48) * 100 + (value[offset + 2] - 48) * 10 + (value[offset + 3] - 48);
		}
		RaiseError("Invalid integer value: " + SubString(value, offset, 4));
		return result;
	}

	/// <summary>
	/// Converts a hexadecimal character to its numeric value (i.e. for '9' will return 9, for 'b' will return 11) with verification.
	/// </summary>
	/// <param name="value">Character value</param>
	/// <returns>Integer value</returns>
	private static byte HexCharToByte(byte value)
	{
		byte result = 0;
		// 'A' (65) minus 55 gives 10, and 'a' (97) minus 87 gives 10. Both letter cases map to 10
		// through 15.
		if (value >= 48 && value <= 57)
		{
			result = (byte)(value - 48);
		}
		else if (value >= 65 && value <= 70)
		{
			result = (byte)(value - 55);
		}
		else if (value >= 97 && value <= 102)
		{
			result = (byte)(value - 87);
		}
		else
		{
			RaiseError("String contains non-hexadecimal characters: " + new string((char)value, 1));
		}
		return result;
	}
}
