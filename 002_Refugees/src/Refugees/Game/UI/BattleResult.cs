/*
 * Carries a battle's outcome: both pawn groups, a message, a log for each side and a general log,
 * plus items and an inventory. Copies of this struct share the same lists, array and objects.
 */
using System.Collections.Generic;
using UnityEngine;
using Refugees.Entities;
using Refugees.Game.Entities;
using Refugees.Game.UI;

namespace Refugees.Game.UI
{
    public struct BattleResult
    {
        public PawnsGroup groupA;
        public PawnsGroup groupB;
        public LText message;
        public List<LText> aLog;
        public List<LText> bLog;
        public List<LText> log;
        public Item[] items;
        public GridInventory inventory;
    }
}
