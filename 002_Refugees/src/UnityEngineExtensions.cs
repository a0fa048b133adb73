using UnityEngine;
using System.Globalization;

public class UnityEngineExtensions  {

	public static Vector2 Parse(string input)
	{
		input = input.Trim(new char[] { '(', ')' }); // подрезаем круглые скобки
		
		// Drops leading characters up to the first digit or minus sign.
		for(int i = 0; i < input.Length; input = input.Remove(i, 1)) // подрезаем по x
		{
			if(char.IsDigit(input[i]) || input[i] == '-')
				break;
		}
		
		string[] strs = input.Split(new char[] { ',' }); // строки координат
		// Needs exactly two parts. Floats are parsed with the invariant culture.
		if(strs.Length != 2)
			throw new System.Exception();
		float x = float.Parse(strs[0], CultureInfo.InvariantCulture); // координаты
		float y = float.Parse(strs[1], CultureInfo.InvariantCulture);
		
		return new Vector2(x, y); // возвращаем
	}

	public static string ToString(Vector2 vec)
	{
		return string.Format(CultureInfo.InvariantCulture, "({0},{1})", vec.x, vec.y);
	}
}
