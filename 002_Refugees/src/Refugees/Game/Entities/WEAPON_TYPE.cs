using UnityEngine;

namespace Refugees.Game.Entities
{
    /// <summary>
    /// Weapon kinds; appending members keeps the integer values of existing ones.
    /// </summary>
    public enum WEAPON_TYPE
    {
        FIREARM,
        HANDHELD,
        // The perks' name for FIREARM.
        RANGED = FIREARM
    }
}
