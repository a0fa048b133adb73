using UnityEngine;

public class UnityEngineExtensions  {

	public static Vector2 Parse(string input)
	{
		input = input.Trim(new char[] { '(', ')' }); // подрезаем круглые скобки
		
		// Drops leading characters up to the first digit. Because i also advances, only every
		// other character is checked.
		for(int i = 0; i < input.Length; input = input.Remove(i, 1), i++) // подрезаем по x
		{
			if(char.IsDigit(input[i]))
				break;
		}
		
		string[] strs = input.Split(new char[] { ',' }); // строки координат
		// Needs exactly two parts. Culture-dependent float parsing also matters here.
		if(strs.Length != 2)
			throw new System.Exception();
		float x = float.Parse(strs[0]); // координаты
		float y = float.Parse(strs[1]);
		
		return new Vector2(x, y); // возвращаем
	}

	public static string ToString(Vector2 vec)
	{
		return string.Format("({0},{1})", vec.x, vec.y);
	}
}
