using System;
using System.Text;
using UnityEngine;
using Refugees.Game.Entities;

namespace Refugees.Common.Abstract
{
    /// <summary>
    /// Lists the pawns of a battle group with their health, one line per pawn.
    /// </summary>
    public class UIGroupCondition : MonoBehaviour
    {
        [NonSerialized]
        public PawnsGroup target;

        public UIText text;

        public void UpdateInfo()
        {
            StringBuilder builder = new StringBuilder();
            if (target != null)
            {
                foreach (Pawn pawn in target.GetPawns())
                {
                    builder.AppendLine(string.Format("{0} {1}/{2}", pawn.name, pawn.health.value, pawn.health.maxValue));
                }
            }
            text.text = builder.ToString();
        }
    }
}
