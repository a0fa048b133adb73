using System;

/// <summary>
/// Level curve for groups. The XP gaps grow exponentially, from XP_FOR_FIRST_LEVEL up to
/// XP_FOR_LAST_LEVEL across LEVELS levels.
/// </summary>
public static class PawnGroupLevels
{
	public static readonly int LEVELS = 40;
	public static readonly int XP_FOR_FIRST_LEVEL = 100;
	public static readonly int XP_FOR_LAST_LEVEL = 45000;

	public static readonly int PAWN_POINTS_AMOUNT = 5;
	public static readonly int ADD_PAWN_POINTS_STEP = 3;
	/// <summary>
	/// Returns the amount of XP required to reach the specified level 
	/// </summary>
	/// <returns>The amount of XP required to reach the specified level.</returns>
	/// <param name="level">Desired level.</param>
	public static int LevelToXP(int level)
	{
		if (level == 0)
			return 0;
		/*
		 * For explanations, see:
		 * http://stackoverflow.com/questions/4066414/n-equal-exponentially-spaced-values-between-a-min-and-a-max
		*/
		double k = Math.Log((double)XP_FOR_LAST_LEVEL / (double)XP_FOR_FIRST_LEVEL) / (LEVELS - 1);
		// k is the growth per level and a scales the curve. Here k ≈ ln(450)/39 ≈ 0.157 and a ≈
		// 590, so level 1 returns round(690) − round(590) = 100.
		double a = (double)XP_FOR_FIRST_LEVEL / (Math.Exp(k) - 1);

		return (level > 1 ? LevelToXP(level - 1) : 0) + ((int)Math.Round(a * Math.Exp(k * level)) - (int)Math.Round(a * Math.Exp(k * (level - 1))));
	}

	/// <summary>
	/// Returns a Levelup struct, containing level ups for the specified level
	/// </summary>
	/// <returns>Levelup for the specified level</returns>
	/// <param name="level">Desired level.</param>
	public static Levelup GetLevelup(int level)
	{
		return new Levelup()
		{
			groupPoints = 1,
			pawnsPoints = GetPawnPoints(level)
		};
	}

	/// <summary>
	/// Returns the amount of pawns for the specified level (for convenience)
	/// </summary>
	/// <returns>The pawn points.</returns>
	/// <param name="level">Level.</param>
	public static int GetPawnPoints(int level)
	{
		// This is true only when level is a multiple of ADD_PAWN_POINTS_STEP. Levels 3, 6, 9 and
		// so on give 5 pawn points, the others give 0.
		return ADD_PAWN_POINTS_STEP - (level % ADD_PAWN_POINTS_STEP) == ADD_PAWN_POINTS_STEP ? PAWN_POINTS_AMOUNT : 0;
	}
}
