/*
 * String helpers for pulling out decimal digits, checking a prefix, and splitting a string into
 * trimmed parts.
 */
using UnityEngine;

public static class StringExtension
{
	/// <summary>
	/// Keeps only the ASCII digits 0 to 9 in their original order, so "ab12c3" gives "123" and
	/// true. With no digits, the result is empty and the method returns false.
	/// </summary>
	public static bool TryExtractDigits(this string input, out string digits)
	{
		digits = string.Empty;
		for(int i = 0; i < input.Length; i ++)
		{
			char c = input[i];
			if(c == '0' ||
			   c == '1' ||
			   c == '2' ||
			   c == '3' ||
			   c == '4' ||
			   c == '5' ||
			   c == '6' ||
			   c == '7' ||
			   c == '8' ||
			   c == '9')
			{
				digits += c;
			}
		}
		
		if(digits.Length > 0)
		{
			return true;
		}
		
		return false;
	}
	
	public static bool BeginsWith(this string str, string begs)
	{
		// An empty prefix also returns false, so "abc".BeginsWith("") is false. Otherwise the
		// comparison is exact, character by character.
		if(string.IsNullOrEmpty(str)
		   || string.IsNullOrEmpty(begs)
		   || str.Length < begs.Length)
		{
			return false;
		}
		
		bool result = true;
		
		for(int i = 0; i < begs.Length; i ++)
		{
			if(str[i] != begs [i])
			{
				result = false;
				break;
			}
		}
		
		return result;
	}

	public static string[] SplitAndTrim(this string str, char[] seprators, char[] trimChars)
	{
		string[] items = str.Split (seprators);
		
		for(int i = 0; i < items.Length; i ++)
		{
			items[i] = items[i].Trim(trimChars);
		}

		return items;
	}

	/// <summary>
	/// Returns null for null or empty input. Otherwise each part has trimChars removed from both
	/// ends; for example, " a, b " split on ',' and trimmed of ' ' gives {"a", "b"}.
	/// </summary>
	public static string[] SplitAndTrimBegingAndEnd(this string str, char[] separators, char[] trimChars)
	{
		if(string.IsNullOrEmpty(str))
		{
			return null;
		}

		string[] items = str.Split (separators);

		for(int i = 0; i < items.Length; i ++)
		{
			items[i] = items[i].TrimStart(trimChars).TrimEnd(trimChars);
		}

		return items;
	}
}
