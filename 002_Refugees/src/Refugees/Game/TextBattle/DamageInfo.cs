/*
 * Bundles one damage event: the source and target pawn controllers, the weapon hit and the battle
 * event info.
 */
using UnityEngine;
using UnityEngine.UI;
using Refugees.Game;
using Refugees.Game.Entities;

namespace Refugees.Game.TextBattle
{
    public struct DamageInfo
    {
        public BattlepawnController from;
        public BattlepawnController to;
        public WeaponHit hit;
        public BattleEventInfo einfo;
    }
}
