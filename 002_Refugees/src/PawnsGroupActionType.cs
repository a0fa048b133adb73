using UnityEngine;
using Refugees.Common.Helpers;

/// <summary>
/// Paired add and take actions for each stat of a group of pawns. The names are stored as
/// strings, so renaming one breaks saved actions.
/// </summary>
public enum PawnsGroupActionType : int
{
    addHealth = 0x00,
    takeHealth,
    addHunger,
    takeHunger,
    addStress,
    takeStress,
    addCurrency,
    takeCurrency,
    addEnergy,
    takeEnergy
}
