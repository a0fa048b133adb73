/*
 * A character entity with bounded stats, an effect stack, perks, tags, an equipped weapon and a
 * group, built from data files through EntityManager. Most event methods pass a ref argument
 * through every perk in array order, so each perk sees the value left by the one before. Stat
 * changes first pass their info through the effect stack; stress and hunger changes then also pass
 * through perks before the amount is applied. Effective attack, agility and defense start from the
 * base attribute, go through the group's passive items and then through perks. OnCreated activates
 * perks and spawns default items, OnDestroyed deactivates perks, and Copy separates the meters and
 * the weapon from the original.
 */
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Entities;
using Refugees.Game.Perks;
using Refugees.Game.TextBattle;
using System.Collections.Generic;
using Refugees.Game.Entities;
using Refugees.Util;
using FastSerialization;

namespace Refugees.Game.Entities
{
    public class Pawn : Entity, IFSSerializable
    {
        /// <summary>
        /// Health, stress and hunger pass their given amount as both the second and the third
        /// argument, while the three abilities share CONSTANTS.PAWN_MAX_ABILITY as the third. The
        /// perks array is stored as given, not copied. Name, description, sprite, weapon and
        /// defaultItems are left unset.
        /// </summary>
        public Pawn(int health, int stress, int hunger, int attack, int agility, int defense, params Perks.Perk[] perks)
        {
            this.health = new IntAttribute(0, health, health);
            this.stress = new IntAttribute(0, stress, stress);
            this.hunger = new IntAttribute(0, hunger, hunger);
            this.attack = new IntAttribute(0, attack, CONSTANTS.PAWN_MAX_ABILITY);
            this.agility = new IntAttribute(0, agility, CONSTANTS.PAWN_MAX_ABILITY);
            this.defense = new IntAttribute(0, defense, CONSTANTS.PAWN_MAX_ABILITY);
            this.effects = new EffectStack();
            this.perks = perks;
            this.tags = new Tags();
        }

        /// <summary>
        /// Uses 100 for the three meters, 3 for each ability and an empty perk list, so the perk
        /// loops never see a null array.
        /// </summary>
        public Pawn() : this(100, 100, 100, 3, 3, 3, new Perk[] { })
        {
        }

        [EditInEditor]
        public LText name { get; set; }

        [EditInEditor]
        public IntAttribute health { get; set; }

        [EditInEditor]
        public IntAttribute stress { get; set; }

        [EditInEditor]
        public IntAttribute hunger { get; set; }

        [EditInEditor]
        public IntAttribute attack { get; set; }

        [EditInEditor]
        public IntAttribute agility { get; set; }

        [EditInEditor]
        public IntAttribute defense { get; set; }

        [EditInEditor]
        public LText description { get; set; }

        [EditInEditor]
        public EffectStack effects { get; set; }

        [EditInEditor]
        public Perk[] perks { get; set; }

        [EditInEditor]
        public Tags tags { get; set; }

        /// <summary>
        /// Sprite of pawn
        /// </summary>
        [EditInEditor]
        public SSPrite sprite { get; set; }

        /// <summary>
        /// Kept as a handle so the weapon is saved as IDs and resolved through EntityManager when
        /// read.
        /// </summary>
        private EntityPtr<Item> _weapon;

        [TemplateItem(typeof(Item), "Resources/Data/Items", "*.xml")]
        public Item weapon
        {
            // Each read resolves a copy of the handle, so an instance ID adopted during resolution
            // is not kept in _weapon.
            get { return _weapon; }
            set
            {
                // Equipping resets the item's inventoryLocation to (-1, -1); assigning null stores
                // an empty handle.
                if (value != null)
                    value.inventoryLocation = new IntVector2(-1, -1);
                this._weapon = value;
            }
        }

        /// <summary>
        /// Instance IDs of the items spawned from defaultItems in OnCreated, in the same order; it
        /// stays null when defaultItems is null.
        /// </summary>
        private string[] _initializedDefaultItems;

        [EditInEditor]
        public string[] defaultItems { get; set; }

        /// <summary>
        /// In witch group this pawn is
        /// </summary>
        public EntityPtr<PawnsGroup> group;

        /// <summary>
        /// Perks are activated with InstanceID, which EntityManager assigns before it calls
        /// OnCreated. Each default item becomes a registered Item instance, but only its ID is kept
        /// here.
        /// </summary>
        internal override void OnCreated()
        {
            base.OnCreated();
            foreach (Perk item in perks)
                item.Activate(InstanceID);

            if (defaultItems != null)
            {
                _initializedDefaultItems = new string[defaultItems.Length];
                for (int i = 0; i < defaultItems.Length; i++)
                    _initializedDefaultItems[i] = EntityManager.Instantiate<Item>(defaultItems[i]).InstanceID;
            }
        }

        /// <summary>
        /// Only the perks are deactivated; the weapon and the default-item instances stay
        /// registered.
        /// </summary>
        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            foreach (Perk item in perks)
                item.Deactivate();
        }

        #region Common Events

        public void OnNewDay(ref object args)
        {
            foreach (Perk item in perks)
            {
            }
        }

        #endregion Common Events

        #region Battle Events

        public virtual void OnBattleTurn()
        {
            foreach (Perk item in perks)
                item.OnBattleTurn();
        }

        /// <summary>
        /// Perks run in array order on the same DamageInfo, so later perks see the changes made by
        /// earlier ones.
        /// </summary>
        public void OnAttack(ref DamageInfo damage)
        {
            for (int i = 0; i < perks.Length; i++)
                perks[i].OnAttack(ref damage);
        }

        public void OnTakeDamage(ref DamageInfo damage)
        {
            for (int i = 0; i < perks.Length; i++)
                perks[i].OnTakeDamage(ref damage);
        }

        #endregion Battle Events

        #region Camp Events

        public void OnCampRest(ref RestInfo info)
        {
            foreach (Perk item in perks)
                item.OnCampRest(ref info);
        }

        /// <summary>
        /// Both counts pass through every perk in turn.
        /// </summary>
        public void OnCampCanCook(ref int camount, ref int tcamount)
        {
            foreach (Perk item in perks)
                item.OnCampCanCook(ref camount, ref tcamount);
        }

        public void OnCampCook(ref CookInfo info)
        {
            foreach (Perk item in perks)
                item.OnCampCook(ref info);
        }

        public void OnCampHunt(ref HuntInfo info)
        {
            foreach (Perk item in perks)
                item.OnCampHunt(ref info);
        }

        public void OnCampExplore(ref ExploreInfo info)
        {
            foreach (Perk item in perks)
                item.OnCampExplore(ref info);
        }

        #endregion Camp Events

        /// <summary>
        /// The sell flag tells each perk which side of the trade the cost belongs to.
        /// </summary>
        public void OnGetItemCost(Item item, bool sell, ref int cost)
        {
            for (int i = 0; i < perks.Length; i++)
                perks[i].OnGetItemCost(item, sell, ref cost);
        }

        public void OnGetViewRadius(ref int radius)
        {
            for (int i = 0; i < perks.Length; i++)
                perks[i].OnGetViewRadius(ref radius);
        }

        /// <summary>
        /// Effects run before the subtraction. Health changes have no perk hook, unlike stress and
        /// hunger.
        /// </summary>
        public void TakeHealth(HealthChangeInfo info)
        {
            this.ApplyEffects(EVENTS.PAWN_TAKE_HEALTH, info);
            health -= info.amount;
        }

        public void TakeStress(StressChangeInfo info)
        {
            // Stress changes use the PAWN_TAKE_ENERGY event ID.
            this.ApplyEffects(EVENTS.PAWN_TAKE_ENERGY, info);

            foreach (Perk item in perks)
                item.OnTakeStress(ref info);

            stress -= info.amount;
        }

        public void TakeHunger(HungerChangeInfo info)
        {
            this.ApplyEffects(EVENTS.PAWN_TAKE_HUNGER, info);

            foreach (Perk item in perks)
                item.OnTakeHunger(ref info);

            hunger -= info.amount;
        }

        public void AddHealth(HealthChangeInfo info)
        {
            this.ApplyEffects(EVENTS.PAWN_ADD_HEALTH, info);
            health += info.amount;
        }

        public void AddStress(StressChangeInfo info)
        {
            this.ApplyEffects(EVENTS.PAWN_ADD_ENERGY, info);

            foreach (Perk item in perks)
                item.OnAddStress(ref info);

            stress += info.amount;
        }

        public void AddHunger(HungerChangeInfo info)
        {
            this.ApplyEffects(EVENTS.PAWN_ADD_HUNGER, info);

            foreach (Perk item in perks)
                item.OnAddHunger(ref info);

            hunger += info.amount;
        }

        /// <summary>
        /// Hands the event ID, this pawn and the info to the effect stack.
        /// </summary>
        public void ApplyEffects<T>(EventID ev, T info)
        {
            effects.ApplyEffect<T>(ev, this, info);
        }

        public void OnGetGroupLuck(ref int luck)
        {
            foreach (Perk item in perks)
                item.OnGetGroupLuck(ref luck);
        }

        /// <summary>
        /// Example: a base of 3 raised to 5 by group items and then doubled by a perk returns 10.
        /// The stored attribute itself is never changed.
        /// </summary>
        public int GetAttack()
        {
            int attack = this.attack;

            // The bool conversion resolves the group handle, and GetValue then resolves it again.
            if (this.group)
                this.group.GetValue().ApplyPassiveItems<int>(PROPERTIES.ATTACK_ID, ref attack);

            foreach (Perk item in perks)
                item.OnGetAttackParameter(ref attack);

            return attack;
        }

        public int GetAgility()
        {
            int agility = this.agility;

            if (this.group)
                this.group.GetValue().ApplyPassiveItems<int>(PROPERTIES.AGILITY_ID, ref agility);

            foreach (Perk item in perks)
                item.OnGetAgilityParameter(ref agility);

            return agility;
        }

        public int GetDefense()
        {
            int defense = this.defense;

            if (this.group)
                this.group.GetValue().ApplyPassiveItems<int>(PROPERTIES.DEFENSE_ID, ref defense);

            foreach (Perk item in perks)
                item.OnGetDefenseParameter(ref defense);

            return defense;
        }

        public void OnGetEnergy(ref int value)
        {
            foreach (Perk item in perks)
                item.OnGetEnergy(ref value);
        }

        public void OnGetMoveCost(ref int value)
        {
            foreach (Perk item in perks)
                item.OnGetMoveCost(ref value);
        }

        /// <summary>
        /// Cached helper, rebuilt by GetWeaponHelper whenever the equipped item changes.
        /// </summary>
        private WeaponHelper weaponHelper;

        /// <summary>
        /// Rebuilds when there is no cache or the cached helper holds a different item than the
        /// current weapon; with no weapon the helper wraps DefaultWeapons.Hands.
        /// </summary>
        public WeaponHelper GetWeaponHelper()
        {
            if (weaponHelper == null || weaponHelper.item != weapon)
            {
                if (weapon == null)
                    weaponHelper = new WeaponHelper(DefaultWeapons.Hands);
                else
                    weaponHelper = new WeaponHelper(weapon);
            }
            return weaponHelper;
        }

        /// <summary>
        /// MemberwiseClone is shallow. The three meters are copied so changes to one pawn's meters
        /// leave the source untouched, but attack, agility, defense, effects, tags and defaultItems
        /// stay shared. Perk.Copy deals with the perks.
        /// </summary>
        public override Entity Copy()
        {
            Pawn pawn = MemberwiseClone() as Pawn;

            pawn.health = health.Copy();
            pawn.stress = stress.Copy();
            pawn.hunger = hunger.Copy();

            if (weapon != null)
            {
                // The copy gets its own registered Item instance rather than sharing the
                // original's weapon.
                pawn.weapon = EntityManager.Instantiate<Item>(weapon);
                pawn.weaponHelper = new WeaponHelper(pawn.weapon);
            }

            Perk.Copy(this, pawn);

            return pawn;
        }

        /// <summary>
        /// Returns the internal array itself, which is null until OnCreated has run with default
        /// items.
        /// </summary>
        public string[] GetInitializedDefaultItems()
        {
            return _initializedDefaultItems;
        }

        #region Serialization

        /// <summary>
        /// The base fields are written first. Structured values go under Objects, while handles and
        /// string lists use the map indexer; the keys must match those read in OnDeserialize.
        /// </summary>
        public override void OnSerialize(SMAP map)
        {
            base.OnSerialize(map);
            map.Objects["name"] = name.ToMap();
            map.Objects["health"] = health.ToMap();
            map.Objects["stress"] = stress.ToMap();
            map.Objects["hunger"] = hunger.ToMap();
            map.Objects["attack"] = attack.ToMap();
            map.Objects["agility"] = agility.ToMap();
            map.Objects["defense"] = defense.ToMap();
            map.Objects["description"] = description.ToMap();
            map.Objects["perks"] = perks.ToFS_SerializationList().ToMap();
            map.Objects["tags"] = tags.ToMap();
            map.Objects["sprite"] = sprite.ToMap();
            map["group"] = group;
            map["weapon"] = _weapon;
            map["defaultItems"] = defaultItems.ToFS_SerializationList();
            map["initializedDefaultItems"] = _initializedDefaultItems.ToFS_SerializationList();
        }

        public override void OnDeserialize(SMAP map)
        {
            base.OnDeserialize(map);

            this.name = map.GetObjAs<LText>("name");
            this.health = map.GetObjAs<IntAttribute>("health");
            this.stress = map.GetObjAs<IntAttribute>("stress");
            this.hunger = map.GetObjAs<IntAttribute>("hunger");
            this.attack = map.GetObjAs<IntAttribute>("attack");
            this.agility = map.GetObjAs<IntAttribute>("agility");
            this.defense = map.GetObjAs<IntAttribute>("defense");
            this.description = map.GetObjAs<LText>("description");
            // The stored perk list is cast back to List<Perk> and copied into the array the event
            // loops walk.
            this.perks = ((List<Perks.Perk>)map.GetObjAs<FS_SerializationList<Perks.Perk>>("perks")).ToArray();
            this.tags = map.GetObjAs<Tags>("tags");
            this.sprite = map.GetObjAs<SSPrite>("sprite");

            this._weapon = map.GetObjAs<EntityPtr<Item>>("weapon");
            this.group = map.GetObjAs<EntityPtr<PawnsGroup>>("group");
            this.defaultItems = (string[])map.GetObjAs<FS_SerializationList<string>>("defaultItems");
            this._initializedDefaultItems = (string[])map.GetObjAs<FS_SerializationList<string>>("initializedDefaultItems");
        }

        #endregion Serialization
    }
}
