using System;
using System.Collections.Generic;
using FastSerialization;
using Refugees.Common;
using Refugees.Common.Abstract;
using Refugees.Common.Types;
using Refugees.Entities;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;
using Refugees.Util;
using Refugees.Game;

namespace Refugees.Game.Entities
{
    /// <summary>
    /// A group of pawns on the world map. It holds shared inventory, energy, currency and XP, and
    /// it forwards game events to its pawns and its passive items.
    /// </summary>
    public class PawnsGroup : Entity
    {
        #region Core

        /// <summary>
        /// Location of a PawnGroup on WorldMap
        /// </summary>
        [EditInEditor]
        public SIntVector2 woldLocation { get; set; }

        [EditInEditor]
        public int pawnsPoints { get; set; }

        [EditInEditor]
        public int groupPoints { get; set; }

        /// <summary>
        /// Group's energy (max and min limmits and value)
        /// </summary>
        [EditInEditor]
        public IntAttribute energy { get; set; }

        /// <summary>
        /// Group's currency (max and min limmits and value)
        /// </summary>
        [EditInEditor]
        public IntAttribute currency { get; set; }

        /// <summary>
        /// Properties attached to the group
        /// </summary>
        [EditInEditor]
        public Properties properties { get; set; }

        /// <summary>
        /// hiddenItems, pawnsPoints, groupPoints and listeners are not written by OnSerialize.
        /// </summary>
        public List<Item> hiddenItems;

        [EditInEditor]
        public int level { get; set; }

        [EditInEditor]
        public int expirience { get; set; }

        [EditInEditor]
        public SSPrite sprite { get; set; }

        /// <summary>
        /// Characters, displayed on the map as a group
        /// </summary>
        public List<EntityPtr<Pawn>> pawns = new List<EntityPtr<Pawn>>();

        public Subject<PawnsGroup, Properties> listeners;

        [EditInEditor]
        public Tags tags { get; set; }

        /// <summary>
        /// The inventory is a 10×3 grid. Energy starts full at 100, and currency is bounded only by
        /// int.MaxValue.
        /// </summary>
        public PawnsGroup ()
        {
            properties = new Properties();
            woldLocation = new SIntVector2();
            energy = new IntAttribute(0, 100, 100);
            listeners = new Subject<PawnsGroup, Properties>();
            currency = new IntAttribute(0, int.MaxValue, 0);
            inventory = new GridInventory(10, 3);
            pawns = new List<EntityPtr<Pawn>>();
            tags = new Tags();
        }

        /// <summary>
        /// Inventory of a pawn group
        /// </summary>
        [EditInEditor]
        public GridInventory inventory { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Pawns handle the event first, then passive items run, so items see the args as the pawns
        /// left them.
        /// </summary>
        public void OnNewDay(object args)
        {
            foreach (EntityPtr<Pawn> pawn in pawns)
            {
                pawn.GetValue().OnNewDay(ref args);
            }
            ApplyPassiveItems<object>(EVENTS.NEW_DAY, ref args);
        }

        public void OnGroupMoved(object args)
        {
            ApplyPassiveItems<object>(EVENTS.PAWNS_GROUP_MOVED, ref args);
        }

        public void OnGameMove(object args)
        {
            foreach (EntityPtr<Pawn> pawn in pawns)
            {
                pawn.GetValue().OnNewDay(ref args);
            }
            ApplyPassiveItems<object>(EVENTS.GAME_MOVE, ref args);
        }

        public void OnCampRest(ref RestInfo info)
        {
            foreach (EntityPtr<Pawn> pawnPtr in pawns)
            {
                pawnPtr.GetValue().OnCampRest(ref info);
            }
            ApplyPassiveItems<RestInfo>(EVENTS.CAMP_REST, ref info);
        }

        /// <summary>
        /// Only pawns adjust the cook counts here; passive items are not applied.
        /// </summary>
        public void OnCampCanCook(ref int camount, ref int tcamount)
        {
            foreach (EntityPtr<Pawn> pawnPtr in pawns)
            {
                Pawn pawn = pawnPtr;
                pawn.OnCampCanCook(ref camount, ref tcamount);
            }
        }

        public void OnCampCook(ref CookInfo info)
        {
            foreach (EntityPtr<Pawn> pawn in pawns)
            {
                pawn.GetValue().OnCampCook(ref info);
            }
            ApplyPassiveItems<CookInfo>(EVENTS.CAMP_COOK, ref info);
        }

        public void OnCampHunt(ref HuntInfo info)
        {
            foreach (EntityPtr<Pawn> pawn in pawns)
            {
                pawn.GetValue().OnCampHunt(ref info);
            }
            ApplyPassiveItems<HuntInfo>(EVENTS.CAMP_HUNT, ref info);
        }

        public void OnCampExplore(ref ExploreInfo info)
        {
            foreach (EntityPtr<Pawn> pawn in pawns)
            {
                pawn.GetValue().OnCampExplore(ref info);
            }
            ApplyPassiveItems<ExploreInfo>(EVENTS.CAMP_EXPLORE, ref info);
        }

        /// <summary>
        /// The base view radius is 3, and each pawn may change it in turn.
        /// </summary>
        public int GetViewRadius()
        {
            int radius = 3;
            foreach (EntityPtr<Pawn> pawn in pawns)
            {
                Pawn pp = pawn;
                pp.OnGetViewRadius(ref radius);
            }
            return radius;
        }

        #endregion

		#region Group stuff
			
		/// <summary>
		/// Adds xp to the pawn group and raises its level for each level's XP reached
		/// </summary>
		/// <param name="xp">Amount of XP to add</param>
		public void AddXP(int xp) 
		{
			expirience += xp;
			listeners.Notify(this, null, EVENTS.GAINED_XP);
			while (expirience >= PawnGroupLevels.LevelToXP(level + 1))
			{
				level++;
				listeners.Notify(this, null, EVENTS.LEVELUP);
			}
		}

		/// <summary>
		/// Add a pawn to the pawn group (assigns the group to the pawn)
		/// </summary>
		/// <param name="pawn">Pawn to add</param>
		public void AddPawn(Pawn pawn)
		{
			RDEBUG.ASSERT(pawn == null, "The pawn you're trying to add to this group is NULL!");
			pawns.Add (pawn);
			// Setting the back-reference keeps pawn.group consistent with membership in this
			// group.
			pawn.group = this;
		}

		/// <summary> 
		/// Remove a pawn from the group (sets group to null)
		/// </summary>
		/// <param name="pawn">Pawn to remove</param>
		public void RemovePawn(Pawn pawn)
		{
			RDEBUG.ASSERT(pawn == null, "The pawn you're trying to remove from this group is NULL!");
			// A pawn not in the group gives index -1, and the indexer then throws.
			RemovePawn(pawns.IndexOf(pawn));
        }

		/// <summary>
		/// Tries to remove a pawn on the specified index. Sets the pawn's group to null
		/// </summary>
		/// <param name="index">Index to remove pawn on</param>
		public void RemovePawn(int index)
		{
			Pawn pawn = pawns[index];
			pawn.group = null;
			pawns.RemoveAt(index);
		}

		/// <summary>
		/// Applies all the passive items in the inventory (that aren't equipped)
		/// </summary>
		/// <param name="type">Event type</param>
		/// <param name="value">Event value</param>
		/// <typeparam name="T">Type of the event's value</typeparam>
		public void ApplyPassiveItems<T>(string type, ref T value) 
		{
			// Only items with a passiveAction take part. Each one gets the value as the previous
			// item left it, so inventory order matters.
			Item[] items = inventory.GetAllItems();
			foreach(Item item in items)
			{
				if(item.passiveAction != null)
				{
					item.UsePassive<T>(this, type, ref value);
				}
			}
		}

		/// <summary> 
		/// Returns all the pawns in the pawns group
		/// </summary>
		/// <returns>All the pawns in the group</returns>
		public Pawn[] GetPawns()
		{
			Pawn[] pawnArr = new Pawn[pawns.Count];
			for(int i=0; i<pawnArr.Length; i++)
			{
				pawnArr[i] = pawns[i];
			}
			return pawnArr;
		}

		/// <summary>
		/// Returns the Pawn, instantiated at the specified position
		/// </summary>
		/// <returns>Pawn at this position</returns>
		/// <param name="pos">Position to check</param>
		public Pawn GetPawn (int pos)
		{
			return pawns [pos];
		}
		 
		/// <summary>
		/// Calculates the price of an item for the player buying/selling it (which means, that the player likes/dislikes the item) 
		/// </summary>
		/// <param name="item">Item which cost is required to calculate</param>
		/// <param name="cost">Output int</param>
		public void CalculateItemCost(Item item, bool sell, ref int cost)
		{
			for(int i=0; i<pawns.Count; i++)
			{
				pawns[i].GetValue().OnGetItemCost(item, sell, ref cost);
			}
			ApplyPassiveItems(PROPERTIES.COST_ID, ref cost);
		}

		/// <summary> 
		/// Returns the group energy value (pawns skills, passive items, etc.)
		/// </summary>
		/// <returns>Group energy</returns>
		public int GetEnergy()
		{
			// Energy is built in this order: the stored value, then pawn modifiers, then flat item
			// bonuses, then passive items. The passive items therefore see the summed total.
			int energy = this.energy.value;
			foreach(EntityPtr<Pawn> pawn in pawns)
			{
				pawn.GetValue().OnGetEnergy(ref energy);

			}
			List<Item> items = ItemsUtility.GetAllItemsWithAttribute(inventory.GetAllItems(), PROPERTIES.ENERGY_ID);
			foreach(Item item in items)
			{
				energy += item.properties.GetPropertyValue<int>(PROPERTIES.ENERGY_ID);
			}

			ApplyPassiveItems(PROPERTIES.ENERGY_ID, ref energy);
			return energy;
		}

		/// <summary>
		/// Returns the group move cost value (passive items, pawns skills, etc.)
		/// </summary>
		/// <param name="cost">Move cost value</param>
		public void GetMoveCost(ref int cost)
		{
			foreach(EntityPtr<Pawn> pawnp in pawns)
			{
				pawnp.GetValue().OnGetMoveCost(ref cost);
			}
			ApplyPassiveItems<int>(PROPERTIES.MOVE_COST_ID, ref cost);
		}

        /// <summary>
        /// Returns the group luck (pawns skills, passive items, etc.)
        /// </summary>
        /// <param name="value">Luck value</param>
        public void GetLuck(ref int value)
        {
            // Unlike the other getters, luck runs passive items before the pawns.
            ApplyPassiveItems<int>(PROPERTIES.LUCK_ID, ref value);
            foreach (EntityPtr<Pawn> pawnp in pawns)
            {
                Pawn pawn = pawnp;
                pawn.OnGetGroupLuck(ref value);
            }
        }
		                           

        /// <summary>
        /// Returns a list of all items in group's inventory and the weapons of its pawns
        /// </summary>
        public List<Item> GetAllItems(bool includeWeapon = false)
        {  
            // The list is copied, so adding weapons does not change the inventory itself. Pawn
            // weapons are added whatever includeWeapon is.
            List<Item> output = new List<Item>(inventory.GetAllItems());

            foreach (Pawn p in pawns)
            {
                if (p.weapon != null)
                    output.Add(p.weapon);
            }

            return output;
        } 

		#endregion

        #region Copyable
        public override Entity Copy()
        {
            // The memberwise clone shares every field that is not replaced below. That includes
            // sprite and hiddenItems, which stay the same objects as in the source.
            PawnsGroup pgroup = (PawnsGroup)MemberwiseClone();

            if (properties != null)
                pgroup.properties = properties.Copy();
            if (energy != null)
                pgroup.energy = energy.Copy();
            if (currency != null)
                pgroup.currency = currency.Copy();
            pgroup.listeners = new Subject<PawnsGroup, Properties>();

            pgroup.pawns = new List<EntityPtr<Pawn>>();
            for (int i = 0; i < pawns.Count; i++)
            {
                // Every pawn is instantiated again, so the copy never shares pawns with the source
                // group.
                pgroup.pawns.Add(EntityManager.Instantiate<Pawn>((Pawn)pawns[i]));
            }
            pgroup.woldLocation = (SIntVector2)woldLocation.Copy();
            pgroup.inventory = new GridInventory(inventory);
			pgroup.tags = tags.Copy();
            return pgroup;
        }
        #endregion

        #region Serialization

        public override void OnSerialize(SMAP map)
        {
            base.OnSerialize(map);
            map.Ints["level"] = level;
            map.Objects["sprite"] = FS_Utility.ToMap(sprite);
            map.Ints["expirience"] = expirience;
            map.Objects["energy"] = FS_Utility.ToMap(energy);
            map.Objects["currency"] = FS_Utility.ToMap(currency);
            // The save key is "worldLocation" while the property is woldLocation. OnDeserialize
            // must use the same key, or older saves stop loading.
            map.Objects["worldLocation"] = FS_Utility.ToMap(woldLocation);
			map.Objects["tags"] = FS_Utility.ToMap(tags);
			map["properties"] = properties;
            map.Objects["inventory"] = FS_Utility.ToMap(inventory);
            map["pawns"] = FS_Utility.ToFS_SerializationList(pawns);
        }

        public override void OnDeserialize(SMAP map)
        {
            base.OnDeserialize(map);
            level = map.Ints["level"];
            sprite = FS_Utility.GetObjAs<SSPrite>(map, "sprite");
            expirience = map.Ints["expirience"];
            energy = FS_Utility.GetObjAs<IntAttribute>(map, "energy");
            currency = FS_Utility.GetObjAs<IntAttribute>(map, "currency");
            woldLocation = FS_Utility.GetObjAs<SIntVector2>(map, "worldLocation");
			tags = FS_Utility.GetObjAs<Tags> (map, "tags");
			properties = (Properties)map["properties"];
            inventory = FS_Utility.GetObjAs<GridInventory>(map, "inventory");
            // The pawn list is restored as a list of EntityPtr entries, one for each saved pawn.
            pawns = FS_Utility.GetObjAs<FS_SerializationList<EntityPtr<Pawn>>>(map, "pawns");
        }
        #endregion
    }
}
