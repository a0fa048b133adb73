/*
 * Declares game state, debug mode and sound ids as int enums with explicit values.
 */
using UnityEngine;
using FastSerialization;

using UnityEngine.SceneManagement;
using Refugees.Common.Abstract;
using Refugees.EditorAttributes;
using Refugees.Common.Types;

namespace Refugees.Game
{
    /// <summary>
    /// Represented game states
    /// </summary>
    public enum GAME_STATE : int
    {
        /// <summary>
        /// Ingame
        /// </summary>
        NONE = 0x00,
        /// <summary>
        /// The values are explicit, so reordering the members keeps their numbers.
        /// </summary>
        WORLD = 0x01,
        PAUSE = 0x02,
        MAIN_MENU = 0x03
    }

    public enum DEBUG_MODE : int
    {
        NONE = 0x00,
        FULL = 0x01
    }

    public enum GAME_SOUND : int
    {
        /// <summary>
        /// NONE is -1, outside the real sounds, which are numbered 0 to 8.
        /// </summary>
        NONE = -1,
        ATTACK = 0x00,
        ATTACK_2 = 0x01,
        USE = 0x02,
        CLICK = 0x03,
        SLOT = 0x04,
        TEXT_1 = 0x05,
        TEXT_2 = 0x06,
        TEXT_3 = 0x07,
        TEXT_4 = 0x08
    }

}
