/*
 * Turns a group's XP requirement for its next level into a difficulty from 0 to 100, and gives 0
 * when there is no group.
 */
using Refugees.Game.Entities;
using UnityEngine;

public static class DifficultyManager
{
    public const int MAX_DIFFICULTY = 100;

    public static int CalculateDifficulty(PawnsGroup player)
    {
        if (player == null)
            return 0;

        // The two expirience terms cancel, so the input is LevelToXP(level + 1). InverseLerp
        // clamps it against 0..XP_FOR_LAST_LEVEL / 5, and the cast to int truncates the scaled
        // result.
        return (int)(Mathf.InverseLerp(0, PawnGroupLevels.XP_FOR_LAST_LEVEL / 5, player.expirience + (PawnGroupLevels.LevelToXP(player.level + 1) - player.expirience)) * DifficultyManager.MAX_DIFFICULTY);
    }
}
