using System;
using UnityEngine;
using FastSerialization;
using Refugees.Common.Types;
using Refugees.Game.Entities;
using Refugees.Game.TextBattle;

namespace Refugees.Game.Perks
{
    /// <summary>
    /// A trait of one pawn. The pawn calls the hooks, which do nothing unless a perk overrides
    /// them. Perks are rebuilt from their type name, so each subclass has a parameterless
    /// constructor; only the owner's instance ID is saved.
    /// </summary>
    public abstract class Perk : IFSSerializable
    {
        private string m_id;
        private SSPrite m_sprite;
        private string m_pawnID;

        protected Perk(string id, string spritePath, LText name, LText info)
        {
            m_id = id;
            m_sprite = new SSPrite(spritePath);
            this.name = name;
            this.info = info;
        }

        public LText name { get; private set; }

        public LText info { get; private set; }

        public Sprite sprite { get { return m_sprite.sprite; } }

        /// <summary>
        /// The registered pawn with the owner's instance ID, or null once that pawn is gone or no
        /// longer holds this perk (a cleared or reloaded game).
        /// </summary>
        public Pawn pawn
        {
            get
            {
                if (string.IsNullOrEmpty(m_pawnID))
                    return null;

                Pawn p = EntityManager.GetInstance<Pawn>(m_pawnID);
                if (p == null || p.perks == null || Array.IndexOf(p.perks, this) < 0)
                    return null;

                return p;
            }
        }

        public void Activate(string pawnId)
        {
            m_pawnID = pawnId;
            OnActivate();
        }

        public void Deactivate()
        {
            OnDeactivate();
        }

        protected virtual void OnActivate() { }
        protected virtual void OnDeactivate() { }

        /// <summary>
        /// Gives the target pawn its own copies, so the two pawns never share perk objects. The
        /// copies are activated when the new pawn is created.
        /// </summary>
        public static void Copy(Pawn from, Pawn to)
        {
            to.perks = new Perk[from.perks.Length];
            for (int i = 0; i < from.perks.Length; i++)
                to.perks[i] = (Perk)from.perks[i].MemberwiseClone();
        }

        #region Hooks

        public virtual void OnCampHunt(ref HuntInfo info) { }
        public virtual void OnCampCook(ref CookInfo info) { }
        public virtual void OnCampCanCook(ref int current_amount, ref int target_amount) { }
        public virtual void OnCampExplore(ref ExploreInfo info) { }
        public virtual void OnCampRest(ref RestInfo info) { }

        public virtual void OnAttack(ref DamageInfo damage) { }
        public virtual void OnTakeDamage(ref DamageInfo damage) { }
        public virtual void OnBattleTurn() { }

        public virtual void OnGetItemCost(Item item, bool sell, ref int cost) { }
        public virtual void OnGetViewRadius(ref int radius) { }
        public virtual void OnGetMoveCost(ref int value) { }
        public virtual void OnGetEnergy(ref int value) { }
        public virtual void OnGetGroupLuck(ref int luck) { }
        public virtual void OnGetAttackParameter(ref int value) { }
        public virtual void OnGetAgilityParameter(ref int value) { }
        public virtual void OnGetDefenseParameter(ref int value) { }

        public virtual void OnAddHunger(ref HungerChangeInfo info) { }
        public virtual void OnTakeHunger(ref HungerChangeInfo info) { }
        public virtual void OnAddStress(ref StressChangeInfo info) { }
        public virtual void OnTakeStress(ref StressChangeInfo info) { }

        #endregion Hooks

        #region Serialization

        public virtual void OnSerialize(SMAP map)
        {
            map.Strings["id"] = m_id;
            map.Strings["pawn"] = m_pawnID;
        }

        /// <summary>
        /// Restores only the owner: reading a save (even just to check it) activates nothing.
        /// RefugeesGame.SetGame activates the perks of the pawns it hands to the game.
        /// </summary>
        public virtual void OnDeserialize(SMAP map)
        {
            m_pawnID = map.Strings["pawn"];
        }

        #endregion Serialization
    }
}
