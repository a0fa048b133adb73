/*
 * Converts Unity Color values to and from two forms: the text "(r, g, b, a)" built and read with
 * the invariant culture, and an SMAP whose float map holds the keys r, g, b and a. ToString and
 * TryParse undo each other, as do ColorToSMAP and ColorFromSMAP.
 */
using UnityEngine;
using FastSerialization;
using System;
using System.Globalization;

public static class ColorExtension
{
	/// <summary>
	/// Not an extension method, so it is called as ColorExtension.ToString(c); c.ToString() still
	/// runs Color's own ToString.
	/// </summary>
	public static string ToString(Color color)
	{
		return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})", color.r, color.g, color.b, color.a);
	}
	
	public static bool TryParse(string value, out Color color)
	{
		// Expects the "(r, g, b, a)" shape that ToString produces. Parsing uses the invariant
		// culture, matching ToString, so the decimal separator is always a period.
		value = value.Trim(new char[] {'(', ')'});
		
		// Only the outer parentheses are trimmed, and the spaces after the commas are accepted by
		// NumberStyles.Float. Example: "(1, 0.5, 0, 1)" splits into four parts, and " 0.5" parses
		// to 0.5.
		string[] channels = value.Split(new char[] {','});
		
		// Parts beyond the fourth are ignored. On any failure, color is reset to all zeros before
		// false is returned.
		if(value.Length == 0 || channels.Length < 4)
		{
			color = new Color();
			return false;
		}
		
		if(!float.TryParse(channels[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out color.r))
		{
			color = new Color();
			return false;
		}
		
		if(!float.TryParse(channels[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out color.g))
		{
			color = new Color();
			return false;
		}
		
		if(!float.TryParse(channels[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out color.b))
		{
			color = new Color();
			return false;
		}
		
		if(!float.TryParse(channels[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out color.a))
		{
			color = new Color();
			return false;
		}
		
		return true;
	}

	public static SMAP ColorToSMAP(this Color color)
	{
		SMAP map = new SMAP();

		map.name = FS_Utility.GetFastSerializationTypeName(typeof(Color));

		map.Floats["r"] = color.r;
		map.Floats["g"] = color.g;
		map.Floats["b"] = color.b;
		map.Floats["a"] = color.a;

		return map;
	}

	public static Color ColorFromSMAP(this SMAP map)
	{
		return new Color(map.Floats["r"], map.Floats["g"], map.Floats["b"], map.Floats["a"]);
	}
}
