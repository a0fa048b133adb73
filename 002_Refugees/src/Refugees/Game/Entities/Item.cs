/*
 * Defines the game item entity with its editor-set data, its optional active and passive
 * behaviours, sprite selection, copying and serialization. Active behaviour goes through
 * Item_Action: CanUseActive asks the action whether a target is valid, and UseActive applies it.
 * Passive behaviour lets an Item_Passive_Action adjust a value passed by reference for a named
 * property type. ItemsUtility adds list helpers that mostly match items by dataID. The two passive
 * actions at the end add an item property to a defence or move-cost value.
 */
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Entities;
using FastSerialization;
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Collections;
using Refugees.Common;
using System.Collections.Generic;
using Refugees.Util;
using Refugees.Game;
using Refugees.Game.Entities;

namespace Refugees.Game.Entities
{
	public class Item : Entity
	{
		public IntVector2 inventoryLocation;
		
		#region Editor Properties
		[EditInEditor]
		public LText name { get; set; }

		[EditInEditor]
		public int width { get; set; }

		[EditInEditor]
		public int height { get; set; }

		[EditInEditor]
		public int maxAmount { get; set; }

		[EditInEditor]
		public bool consumable { get; set; }

		[EditInEditor]
		[Tag( new string[] { "item" } )]
		public Tag itemType { get; set; }

		[EditInEditor]
		[Image("ResourcesLib")]
		public string avatarPath { get; set; }

		[EditInEditor]
		public Properties properties { get; set; }

		[EditInEditor]
		public ItemInfoLine[] info { get; set; }

		[EditInEditor]
		public Item_Action activeAction { get; set; }

		[EditInEditor]
		public Item_Passive_Action passiveAction { get; set; }

		[EditInEditor]
		public LText itemInfo { get; set; }
		#endregion

		#region Implementation
		/// <summary>
		/// Returns false when there is no active action; otherwise the action's own rule decides.
		/// </summary>
		public bool CanUseActive(object target)
		{
			if (activeAction == null)
				return false;

			return activeAction.CanUse(this, target);
		}

		/// <summary>
		/// Calls the action without a null check, so activeAction must be set, for example after
		/// CanUseActive has returned true.
		/// </summary>
		public void UseActive(object target)
		{
			activeAction.Use(this, target);
		}

		/// <summary>
		/// Leaves value unchanged when there is no passive action; otherwise the action may rewrite
		/// it for the given type.
		/// </summary>
		public void UsePassive<T>(PawnsGroup group, string type, ref T value)
		{
			if (passiveAction == null)
				return;
			
			passiveAction.Apply<T>(this, group, type, ref value);
		}

		/// <summary>
		/// Uses the broken sprite only when the item has a health property at or below 0 and a
		/// non-empty broken sprite path; otherwise it loads avatarPath.
		/// </summary>
		public Sprite GetSprite() {
			if (properties.HasProperty(PROPERTIES.ITEM_HEALTH_ID)) {
				int health = properties.GetPropertyValue<int>(PROPERTIES.ITEM_HEALTH_ID);

				if (health <= 0) {
					string brokenPath = properties.GetPropertyValue<string>(PROPERTIES.BROKEN_ITEM_SPRITE_ID);
					if (!string.IsNullOrEmpty(brokenPath)) {
						return ResourcesLibrary.LoadSprite("ResourcesLib", brokenPath);
					}
				}
			}
			
			return ResourcesLibrary.LoadSprite("ResourcesLib", avatarPath);
		}

		public override Entity Copy()
		{
			// MemberwiseClone copies fields shallowly, so name, info and the actions stay shared
			// with the original. properties is replaced so that each copy holds its own Properties
			// object.
			Item newObject = MemberwiseClone() as Item;
			newObject.properties = properties.Copy();

			return newObject;
		}

		/// <summary>
		/// Stores this item's InstanceID under CURRENT_ITEM when a main storage exists, then
		/// returns a new LText built from itemInfo.
		/// </summary>
		public LText GetInfo() {
			if (ValuesStorage.Main != null) {
				ValuesStorage.Main.SetString( "CURRENT_ITEM", InstanceID );
			}
			return new LText( itemInfo );
		}

		/// <summary>
		/// Returns the name followed by one line per property named in format. The pieces split on
		/// '%' are trimmed and used as property keys, and unknown keys and null values are skipped.
		/// Example: "a % b" looks up "a" and "b".
		/// </summary>
		public string ToString(string format)
		{
			string[] datas = format.Split('%');

			StringBuilder builder = new StringBuilder();
			builder.AppendLine((string)name);

			for (int i = 0; i < datas.Length; ++i)
			{
				string key = datas[i].Trim(' ');
				if (!properties.HasProperty(key))
					continue;
				
				object val = properties.GetPropertyValue<object>(key);
				if (val != null)
					builder.AppendLine(val.ToString());
			}
			
			return builder.ToString();
		}

		#endregion

		#region Serialization
		/// <summary>
		/// The keys written here must match those read in OnDeserialize. properties is stored as a
		/// map and info as a serialization list.
		/// </summary>
		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map["name"] = name;
			map.Ints["width"] = width;
			map.Ints["height"] = height;
			map.Ints["maxAmount"] = maxAmount;
			map.Bools["consumable"] = consumable;
			map["itemType"] = itemType;
			map.Strings["avatarPath"] = avatarPath;
			map.Objects["properties"] = properties.ToMap();
			map["info"] = FS_Utility.ToFS_SerializationList( info );
			map["itemInfo"] = itemInfo;
			map["activeAction"] = activeAction;
			map["passiveAction"] = passiveAction;
		}
		
		/// <summary>
		/// Reads back every key that OnSerialize wrote, after the base entity data.
		/// </summary>
		public override void OnDeserialize( SMAP map )
		{
			base.OnDeserialize( map );
			
			name = (LText)map["name"];
			width = map.Ints["width"];
			height = map.Ints["height"];
			maxAmount = map.Ints["maxAmount"];
			consumable = map.Bools["consumable"];
			itemType = (Tag)map["itemType"];
			avatarPath = map.Strings["avatarPath"];
			properties = map.GetObjAs<Properties>("properties");
			info = (ItemInfoLine[])map.GetObjAs<FS_SerializationList<ItemInfoLine>>( "info" );
			itemInfo = (LText)map["itemInfo"];
			activeAction = (Item_Action)map["activeAction"];
			passiveAction = (Item_Passive_Action)map["passiveAction"];
		}
		#endregion
	}


	// Class "Item_Action" describes player's ability to use item for something.
	public abstract class Item_Action : IFSSerializable
	{
		/// <summary>
		/// Applies the item's effect to target, which is a pawn or another item depending on the
		/// subclass.
		/// </summary>
		public abstract void Use(Item item, object target);

		protected Item_Action() { }

		/// <summary>
		/// The base rule allows every use; subclasses add their own checks and then defer to this.
		/// </summary>
		public virtual bool CanUse(Item item, object target)
		{
			return true;
		}

		/// <summary>
		/// Writes the concrete subclass's serialization type name into map.name.
		/// </summary>
		public virtual void OnSerialize(SMAP map)
		{
			map.name = FS_Utility.GetFastSerializationTypeName(GetType());
		}

		public virtual void OnDeserialize( SMAP map )
		{
			
		}
	}

	public abstract class Item_Passive_Action : IFSSerializable
	{
		/// <summary>
		/// Moves values between the generic T and a concrete type by casting through object; the
		/// cast throws if the boxed value is not exactly that type.
		/// </summary>
		protected static T cast_obj<T>( object obj ) {
			return (T)obj;
		}

		#region IFSSerializable
		/// <summary>
		/// Both subclasses shown return early for any other type string, leaving value untouched.
		/// </summary>
		public abstract void Apply<T>(Item item, PawnsGroup group, string type, ref T value);

		protected Item_Passive_Action() { }

		public virtual void OnSerialize(SMAP map)
		{
			map.name = FS_Utility.GetFastSerializationTypeName(GetType());
		}

		public virtual void OnDeserialize( SMAP map )
		{

		}
		#endregion
	}

	#region Items extension methods
	public static class ItemsUtility
	{ 
		public static void Sort(this List<Item> items)
		{
		    // Orders items by dataID using string.Compare, which is culture-sensitive.
		    items.Sort((x, y) => string.Compare(x.dataID, y.dataID));
		}

		public static void Sort(this Item[] items)
		{
			Array.Sort(items, (x, y) => string.Compare(x.dataID, y.dataID));
		}

		public static List<Item> GetAllSameItems(this IEnumerable<Item> items, Item item)
		{
			var matching = new List<Item>();
			foreach (var x in items)
			{
				if( x.dataID == item.dataID )
					matching.Add(x);
			}

			return matching;
		}

		/// <summary>
		/// Keeps the first item seen for each dataID, in input order.
		/// </summary>
		public static List<Item> GetItemOfEachID( IEnumerable<Item> items ) {
			List<Item> uniqueItems = new List<Item>();
			HashSet<string> storage = new HashSet<string>();

			var enumerable = items.GetEnumerator();

			while (enumerable.MoveNext()) {
				if (!storage.Contains( enumerable.Current.dataID )) {
					uniqueItems.Add( enumerable.Current );
					storage.Add( enumerable.Current.dataID );
				}
			}

			return uniqueItems;
		}

		/// <summary>
		/// Casts every element to T without filtering, so any element that is not a T makes the
		/// cast throw.
		/// </summary>
		public static List<T> GetAllItemsOfType<T>(this List<Item> items) where T : Item
		{
			var matching = new List<T>();
			foreach (var item in items)
			{
				var newItem = (T)item;
				matching.Add(newItem);
			}

			return matching;
		}

		/// <summary>
		/// Matches the exact runtime type only; subclasses of type are not included.
		/// </summary>
		public static List<Item> GetAllItemsOfType(this List<Item> items, Type type)
		{
			var matching = new List<Item>();
			foreach (var item in items)
			{
				if (item.GetType().Equals(type))
					matching.Add(item);
			}

			return matching;
		}

		#region Sort Extensions
		/// <summary>
		/// Returns the name text, then the pieces of properties.ToString() split on commas; when
		/// properties is null, it returns the name alone.
		/// </summary>
		public static string[] GetItemInfo( Item item ) {
			List<string> infoList = new List<string>();

			infoList.Add( item.name.GetText() );

			if (item.properties != null) {
				string[] info = item.properties.ToString().Split( ',' );
				infoList.AddRange( info );
			}

			return infoList.ToArray();
		}

		#endregion

		public static bool ContainsItem(this List<Item> items, string item)
		{
			for(int i = 0; i < items.Count; ++i)
			{
			    if (items[i].dataID == item)
			        return true;
			}

			return false;
		}

		public static List<Item> GetAllItemsWithAttribute(this IEnumerable<Item> items, string attribteID)
		{
			List<Item> itemList = new List<Item>();

			foreach (var item in items)
			{
				if (item.properties.HasProperty(attribteID))
					itemList.Add(item);
			}

			return itemList;
		}

		/// <summary>
		/// Adds an item once if its itemType equals any given tag; the break avoids duplicate adds
		/// when tags repeat.
		/// </summary>
		public static List<Item> GetAllItemsOfType(this List<Item> list, params Tag[] tags)
		{
			List<Item> results = new List<Item>();
			foreach (Item item in list)
			{
				foreach (var itemTag in tags)
				{
					if (item.itemType == itemTag)
					{
						results.Add(item);
						break;
					}
				}
			}

			return results;
		}

		/// <summary>
		/// InventoryGenerator checks the count of this result against its per-ID caps.
		/// </summary>
		public static List<Item> GetItems(this IEnumerable<Item> items, string dataID)
		{
			var results = new List<Item>();

			var enumerator = items.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Current.dataID == dataID)
				{
					results.Add(enumerator.Current);
				}
			}

			return results;
		}

		/// <summary>
		/// List.Remove drops the first equal element for each target; targets not in the list are
		/// ignored.
		/// </summary>
		public static void ExtractItems(this List<Item> items, IEnumerable<Item> targetItems)
		{
			var enumerator = targetItems.GetEnumerator();
			while(enumerator.MoveNext())
			{
				items.Remove(enumerator.Current);
			}
		}

		/// <summary>
		/// Keeps the first item per dataID. ContainsItem rescans results for each input item, so
		/// the cost grows with the input size times the number of distinct IDs.
		/// </summary>
		public static List<Item> GetSingles(this IEnumerable<Item> items)
		{
			var results = new List<Item>();
			

			var enumerator = items.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (!results.ContainsItem(enumerator.Current.dataID))
				{
					results.Add(enumerator.Current);
				}
			}

			return results;
		}

		public static int IndexOf( this List<Item> items, string dataID)
		{
			for(int i = 0; i < items.Count; ++i)
			{
				if (items[i].dataID == dataID)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// True when every requested ID can be matched by a different item. The visited set stops
		/// one item from matching twice, so ["a","a"] needs two items with dataID "a".
		/// </summary>
		public static bool HasItemsOfData(this List<Item> items, params string[] dataIDs)
		{
			int result = 0;
			
			HashSet<int> visited = new HashSet<int>();
			for(int i = 0; i < dataIDs.Length; ++i)
			{
				for(int j = 0; j < items.Count; ++j)
				{
					if (visited.Contains(j))
						continue;

					if (items[j].dataID == dataIDs[i])
					{
						visited.Add(j);
						++result;
						break;
					}
				}
			}

			return result == dataIDs.Length;
		}

		/// <summary>
		/// True for strings of the form "id=value" that contain exactly one '=' and where
		/// TryExtractDigits succeeds on the value part.
		/// </summary>
		private static bool IsAmountable(string val)
		{
			string[] parsed = val.Split('=');
			if (parsed.Length != 2)
				return false;

			string value;
			if (!parsed[1].TryExtractDigits(out value))
				return false;

			return true;
		}

		/// <summary>
		/// Expects a string containing '='; returns 0 when no digits are extracted.
		/// </summary>
		private static int GetAmount(string val)
		{
			string[] parsed = val.Split('=');

			string value;
			if (!parsed[1].TryExtractDigits(out value))
				return 0;

			return int.Parse(value);
		}

		/// <summary>
		/// Returns the text before the first '=', or the whole string when there is no '='.
		/// </summary>
		private static string GetItemIDFromAmountable(string str)
		{
			string[] parsed = str.Split('=');
			return parsed[0];
		}
	}
	#endregion
}

[HelpWindowItem( "Passive Item's skills", "Increases defense skill" )]
public class Battle_Defense_Increaser : Item_Passive_Action
{
	/// <summary>
	/// Adds the item's defence property to value for the defence type only; T must hold an int.
	/// </summary>
	public override void Apply<T>( Item item, PawnsGroup group, string type, ref T value ) {
		if (type != PROPERTIES.DEFENSE_ID)
			return;

		int increase = item.properties.GetPropertyValue<int>( PROPERTIES.DEFENSE_ID );
		int defence = cast_obj<int>(value);

		defence += increase;
		
		value = cast_obj<T>(defence);
	}
}

[HelpWindowItem( "Passive Item's skills", "Deacreases move cost" )]
public class Group_Speed_Increaser : Item_Passive_Action
{
	/// <summary>
	/// Adds the item's move-cost property to value for the move-cost type only; T must hold an int.
	/// </summary>
	public override void Apply<T>( Item item, PawnsGroup group, string type, ref T value ) {
		if (type != PROPERTIES.MOVE_COST_ID)
			return;

		int increase = item.properties.GetPropertyValue<int>( PROPERTIES.MOVE_COST_ID );
		int speed = cast_obj<int>(value);

		speed += increase;

		value = cast_obj<T>(speed);
	}
}
