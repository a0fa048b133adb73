/*
 * Scripted actions that act on pawn groups: moving a pawn out of or into a group, changing health,
 * hunger, stress, currency or energy, and adding or taking group items. Each Invoke looks up its
 * targets through EntityManager, applies its change and ends with Done; most of them log a failed
 * lookup before completing. The two attribute actions share one dispatch on PawnsGroupActionType:
 * the first draws a random amount between minValue and maxValue, and the second applies one fixed
 * value. Each class saves its editor fields in OnSerialize and restores them under the same keys
 * in OnDeserialize.
 */
using System;
using System.Collections.Generic;
using FastSerialization;
using Refugees;
using Common = Refugees.Common;
using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Util;
using UnityEngine;
using static Refugees.Game.EVENTS;

/// <summary>
/// Detaches one pawn, found by instance id, from whatever group it currently belongs to.
/// </summary>
public class RemovePawnFromGroup : HighwayAction
{
    [EditInEditor]
    public SStringProperty targetPawnID { get; set; }

    public override void Invoke()
    {
        base.Invoke();
        // targetPawnID is read without a null check, so the property must be set in the editor.
        Pawn pawn = EntityManager.GetInstance<Pawn>(targetPawnID.Value);
        if (pawn == null)
        {
            RDEBUG.LOG("Coudn't find pawn \"{0}\"", targetPawnID.Value);
            Done();
            return;
        }
        PawnsGroup group = (PawnsGroup) pawn.group;
        // A pawn with no group is left as is, but the UI refresh below is still sent.
        if (group != null)
            group.RemovePawn(pawn);
        
        // UI_REFRESH goes out whether or not a pawn was removed; only a missing pawn skips it.
        MessageSystem.Notify(EventGroup.NULL, UI_REFRESH);

        Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["targetPawnID"] = targetPawnID;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        targetPawnID = (SStringProperty) map["targetPawnID"];
    }
}

/// <summary>
/// Adds an existing pawn to an existing group, both found by instance id. The group is checked
/// first, so a missing group is reported even when the pawn is also missing.
/// </summary>
public class AddPawnToGroup : HighwayAction
{
    [EditInEditor]
    public SStringProperty pawnInstanceID { get; set; }
    
    [EditInEditor]
    public SStringProperty groupInstanceID { get; set; }

    public override void Invoke()
    {
        base.Invoke();
        PawnsGroup group = EntityManager.GetInstance<PawnsGroup>(groupInstanceID.Value);
        if (group == null)
        {
            RDEBUG.LOG("Coudn't find pawns group \"{0}\"", groupInstanceID.Value);
            Done();
            return;
        }
        
        Pawn pawn = EntityManager.GetInstance<Pawn>(pawnInstanceID.Value);
        if (pawn == null)
        {
            RDEBUG.LOG("Coudn't find pawn \"{0}\"", pawnInstanceID.Value);
            Done();
            return;
        }
        
        // Unlike RemovePawnFromGroup, no UI_REFRESH is sent after adding.
        group.AddPawn(pawn);
        Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["pawnInstanceID"] = pawnInstanceID;
        map["groupInstanceID"] = groupInstanceID;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        pawnInstanceID = (SStringProperty) map["pawnInstanceID"];
        groupInstanceID = (SStringProperty) map["groupInstanceID"];
    }
}

/// <summary>
/// Changes one attribute of a group, or of each of its pawns, by an amount drawn from minValue and
/// maxValue on each run.
/// </summary>
public class PawnsGroupAttributeAction : HighwayAction
{
    /// <summary>
    /// Set by every Invoke before dispatch; the private helpers below read it and are only reached
    /// after that lookup succeeded.
    /// </summary>
    private PawnsGroup pawnsGroup;
    
    [EditInEditor]
    public SStringProperty targetGroup { get; set; }
    
    [EditInEditor]
    public PawnsGroupActionType actionType { get; set; }
    
    /// <summary>
    /// minValue and maxValue bound the drawn amount. With int arguments UnityEngine.Random.Range
    /// excludes the maximum, so min 2 and max 5 yield 2, 3 or 4.
    /// </summary>
    [EditInEditor]
    public int minValue { get; set; }
    
    [EditInEditor]
    public int maxValue { get; set; }

    /// <summary>
    /// The target group is looked up on every call; a missing group is logged and the action
    /// completes.
    /// </summary>
    public override void Invoke()
    {
        base.Invoke();
        pawnsGroup = EntityManager.GetInstance<PawnsGroup>(targetGroup);
        if (pawnsGroup == null)
        {
            RDEBUG.LOG("Coudn't find pawns group \"{0}\"", targetGroup != null ? targetGroup.Value : null);
            Done();
            return;
        }

        // An actionType not listed here falls through to Done with no change.
        switch (actionType)
        {
            case PawnsGroupActionType.addHealth:
                addHealth();
                break;

            case PawnsGroupActionType.takeHealth:
                takeHealth();
                break;

            case PawnsGroupActionType.addHunger:
                addHunger();
                break;

            case PawnsGroupActionType.takeHunger:
                takeHunger();
                break;

            case PawnsGroupActionType.addStress:
                addStress();
                break;

            case PawnsGroupActionType.takeStress:
                takeStress();
                break;
            
            case PawnsGroupActionType.addCurrency:
                addToAttribute(pawnsGroup.currency);
                break;
            
            case PawnsGroupActionType.takeCurrency:
                takeFromAttribute(pawnsGroup.currency);
                break;
            
            case PawnsGroupActionType.addEnergy:
                addToAttribute(pawnsGroup.energy);
                break;
            
            case PawnsGroupActionType.takeEnergy:
                takeFromAttribute(pawnsGroup.energy);
                break;
        }

        Done();
    }

    /// <summary>
    /// One amount is drawn per call and added to every pawn, so all pawns change by the same
    /// number. Equal bounds skip the draw and use minValue.
    /// </summary>
    void addHealth()
    {
        int addVal = minValue != maxValue ? UnityEngine.Random.Range(minValue, maxValue) : minValue;
        Pawn[] pawns = pawnsGroup.GetPawns();
        for (int i = 0; i < pawns.Length; i++)
            pawns[i].health += addVal;
    }

    void takeHealth()
    {
        // There is no equal-bounds check here. UnityEngine.Random.Range returns the minimum when
        // both bounds match, so min 3 and max 3 still subtract 3.
        int takeVal = UnityEngine.Random.Range(minValue, maxValue);
        Pawn[] pawns = pawnsGroup.GetPawns();
        for (int i = 0; i < pawns.Length; i++)
            pawns[i].health -= takeVal;
    }

    void addHunger()
    {
        int addVal = minValue != maxValue ? UnityEngine.Random.Range(minValue, maxValue) : minValue;
        Pawn[] pawns = pawnsGroup.GetPawns();
        for (int i = 0; i < pawns.Length; i++)
            pawns[i].hunger += addVal;
    }

    void takeHunger()
    {
        int takeVal = UnityEngine.Random.Range(minValue, maxValue);
        Pawn[] pawns = pawnsGroup.GetPawns();
        for (int i = 0; i < pawns.Length; i++)
            pawns[i].hunger -= takeVal;
    }

    /// <summary>
    /// Stress goes through AddStress with a StressChangeInfo rather than a direct field change, and
    /// one drawn amount is still shared by all pawns.
    /// </summary>
    void addStress()
    {
        int addVal = UnityEngine.Random.Range(minValue, maxValue);
        Pawn[] pawns = pawnsGroup.GetPawns();
        for (int i = 0; i < pawns.Length; i++)
            pawns[i].AddStress(new StressChangeInfo(addVal));
    }

    void takeStress()
    {
        int takeVal = UnityEngine.Random.Range(minValue, maxValue);
        Pawn[] pawns = pawnsGroup.GetPawns();
        for (int i = 0; i < pawns.Length; i++)
            pawns[i].TakeStress(new StressChangeInfo(takeVal));
    }

    /// <summary>
    /// Used for the group-level currency and energy rather than per-pawn values; with min 10 and
    /// max 10 the amount is exactly 10.
    /// </summary>
    void addToAttribute(IntAttribute attr)
    {
        int addVal = minValue != maxValue ? UnityEngine.Random.Range(minValue, maxValue) : minValue;
        attr += addVal;
    }

    void takeFromAttribute(IntAttribute attr)
    {
        int takeVal = minValue != maxValue ? UnityEngine.Random.Range(minValue, maxValue) : minValue;
        attr -= takeVal;
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        // The enum is saved by member name through ToString, not by number.
        map.Strings["actionType"] = actionType.ToString();
        map.Ints["minValue"] = minValue;
        map.Ints["maxValue"] = maxValue;
        map["targetGroup"] = targetGroup;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        actionType = FS_Utility.GetEnum<PawnsGroupActionType>(map, "actionType");
        minValue = map.Ints["minValue"];
        maxValue = map.Ints["maxValue"];
        targetGroup = (SStringProperty) map["targetGroup"];
    }
}


/// <summary>
/// Same dispatch as PawnsGroupAttributeAction, but every branch applies the single value property
/// instead of a random draw.
/// </summary>
public class PawnsGroupAttributeAction_Alt : HighwayAction
{
    private PawnsGroup pawnsGroup;

    [EditInEditor]
    public SStringProperty targetGroup { get; set; }
    
    [EditInEditor]
    public PawnsGroupActionType actionType { get; set; }
    
    [EditInEditor]
    public SIntProperty value { get; set; }

    public override void Invoke()
    {
        base.Invoke();
        pawnsGroup = EntityManager.GetInstance<PawnsGroup>(targetGroup);
        if (pawnsGroup == null)
        {
            RDEBUG.LOG("Coudn't find pawns group \"{0}\"", targetGroup != null ? targetGroup.Value : null);
            Done();
            return;
        }

        switch (actionType)
        {
            case PawnsGroupActionType.addHealth:
                addHealth();
                break;

            case PawnsGroupActionType.takeHealth:
                takeHealth();
                break;

            case PawnsGroupActionType.addHunger:
                addHunger();
                break;

            case PawnsGroupActionType.takeHunger:
                takeHunger();
                break;

            case PawnsGroupActionType.addStress:
                addStress();
                break;

            case PawnsGroupActionType.takeStress:
                takeStress();
                break;
            
            case PawnsGroupActionType.addCurrency:
                addToAttribute(pawnsGroup.currency);
                break;
            
            case PawnsGroupActionType.takeCurrency:
                takeFromAttribute(pawnsGroup.currency);
                break;
            
            case PawnsGroupActionType.addEnergy:
                addToAttribute(pawnsGroup.energy);
                break;
            
            case PawnsGroupActionType.takeEnergy:
                takeFromAttribute(pawnsGroup.energy);
                break;
        }

        Done();
    }

    void addHealth()
    {
        // Each helper reads value once and applies that same number to every pawn; a value of 4
        // adds 4 health to each.
        int addVal = value;
        Pawn[] pawns = pawnsGroup.GetPawns();
        for (int i = 0; i < pawns.Length; i++)
            pawns[i].health += addVal;
    }

    void takeHealth()
    {
        int takeVal = value;
        Pawn[] pawns = pawnsGroup.GetPawns();
        for (int i = 0; i < pawns.Length; i++)
            pawns[i].health -= takeVal;
    }

    void addHunger()
    {
        int addVal = value;
        Pawn[] pawns = pawnsGroup.GetPawns();
        for (int i = 0; i < pawns.Length; i++)
            pawns[i].hunger += addVal;
    }

    void takeHunger()
    {
        int takeVal = value;
        Pawn[] pawns = pawnsGroup.GetPawns();
        for (int i = 0; i < pawns.Length; i++)
            pawns[i].hunger -= takeVal;
    }

    void addStress()
    {
        int addVal = value;
        Pawn[] pawns = pawnsGroup.GetPawns();
        for (int i = 0; i < pawns.Length; i++)
            pawns[i].AddStress(new StressChangeInfo(addVal));
    }

    void takeStress()
    {
        int takeVal = value;
        Pawn[] pawns = pawnsGroup.GetPawns();
        for (int i = 0; i < pawns.Length; i++)
            pawns[i].TakeStress(new StressChangeInfo(takeVal));
    }

    /// <summary>
    /// The currency and energy branches go through these two helpers, with take applying -= using
    /// the same value.
    /// </summary>
    void addToAttribute(IntAttribute attr)
    {
        int addVal = value;
        attr += addVal;
    }

    void takeFromAttribute(IntAttribute attr)
    {
        int takeVal = value;
        attr -= takeVal;
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map.Strings["actionType"] = actionType.ToString();
        map["value"] = value;
        map["targetGroup"] = targetGroup;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        actionType = FS_Utility.GetEnum<PawnsGroupActionType>(map, "actionType");
        value = (SIntProperty) map["value"];
        targetGroup = (SStringProperty) map["targetGroup"];
    }
}

/// <summary>
/// Adds items to or takes items from a group's inventory, with the items given as a list of entries
/// in one string.
/// </summary>
public class PawnsGroupInventoryAction : HighwayAction
{
    [EditInEditor]
    public string targetGroupID{ get; set;}
    /// <summary>
    /// Cached after the first successful lookup and not saved. Later runs reuse it even if
    /// targetGroupID changes, and it is looked up again after loading.
    /// </summary>
    private PawnsGroup targetGroup;
    [EditInEditor]
    public SStringProperty items{ get; set;}
    [EditInEditor]
    public SBoolProperty random{ get; set;}
    [EditInEditor]
    public SIntProperty randomMin{ get; set;}
    [EditInEditor]
    public SIntProperty randomMax{ get; set;}

    /// <summary>
    /// When set, list entries are ids of existing item instances; otherwise each entry is passed to
    /// EntityManager.Instantiate to make a new item.
    /// </summary>
    [EditInEditor]
    public bool byInstance{ get; set;}

    public enum PawnsGroupInvActionType { Add, Take }
    [EditInEditor]
    public PawnsGroupInvActionType actionType{ get; set;}
    public override void Invoke()
    {
        base.Invoke();

        if (targetGroup == null)
        {
            targetGroup = EntityManager.GetInstance<PawnsGroup>(targetGroupID);
        }
        if (targetGroup == null)
        {
            RDEBUG.LOG("Coudn't find pawns group \"{0}\"", targetGroupID);
            Done();
            return;
        }

        // Entries are separated by ',' with ' ' passed as the characters to trim.
        string[] subStrs = items.Value.SplitAndTrimBegingAndEnd(new char[]{','}, new char[]{' '});
        switch (actionType)
        {
            case PawnsGroupInvActionType.Add:
            {
                Item[] _items;
                // In random mode the count comes from Common.Random.Range over randomMin and
                // randomMax, and each slot picks a random entry, so the same entry can appear more
                // than once. byInstance is not consulted on this path.
                if (random)
                {
                    _items = new Item[Common.Random.Range(randomMin.Value, randomMax.Value)];
                    int i = 0;
                    while (i < _items.Length)
                        _items[i++] = EntityManager.Instantiate<Item>(subStrs.GetRandom());
                }
                else
                {
                    _items = new Item[subStrs.Length];
                    // Both paths fill one slot per entry in list order before all items are added
                    // in a single call.
                    if (byInstance)
                    {
                        for (int i = 0; i < _items.Length; i++)
                            _items[i] = EntityManager.GetInstance<Item>(subStrs[i]);
                    }
                    else
                    {
                        for (int i = 0; i < _items.Length; i++)
                            _items[i] = EntityManager.Instantiate<Item>(subStrs[i]);
                    }
                }
                PawnsGroupUtility.AddItemsToGroup(targetGroup, _items);
            }
                break;

            case PawnsGroupInvActionType.Take:
            {
                // A random take builds a list of entries, which may repeat, and takes by that list
                // rather than by instance.
                if (random)
                {
                    string[] _items = new string[Common.Random.Range(randomMin.Value, randomMax.Value)];
                    int i = 0;
                    while (i < _items.Length)
                        _items[i++] = subStrs.GetRandom();
                    PawnsGroupUtility.TakeItemsFromGroup(targetGroup, _items);
                }
                else
                {
                    // By instance, each item is found and taken one call at a time; otherwise the
                    // whole entry list goes to TakeItemsFromGroup at once.
                    if (byInstance)
                    {
                        for (int i = 0; i < subStrs.Length; i++)
                            PawnsGroupUtility.TakeItemFromGroup(targetGroup, EntityManager.GetInstance<Item>(subStrs[i]));
                    }
                    else
                    {
                        PawnsGroupUtility.TakeItemsFromGroup(targetGroup, subStrs);
                    }
                }
            }
                break;
        }

        Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        // targetGroupID and byInstance are plain values saved in the typed maps; the other fields
        // are property objects saved whole.
        map.Strings["targetGroupID"] = targetGroupID;
        map.Strings["actionType"] = actionType.ToString();
        map["items"] = items;
        map["random"] = random;
        map["randomMin"] = randomMin;
        map["randomMax"] = randomMax;
        map.Bools["byInstance"] = byInstance;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        targetGroupID = map.Strings["targetGroupID"];
        actionType = FS_Utility.GetEnum<PawnsGroupInvActionType>(map, "actionType");
        items = (SStringProperty) map["items"];
        random = (SBoolProperty) map["random"];
        randomMin = (SIntProperty) map["randomMin"];
        randomMax = (SIntProperty) map["randomMax"];
        byInstance = map.Bools["byInstance"];
    }
}

/// <summary>
/// Removes from a group's inventory the items whose type matches each listed tag; with no target id
/// it acts on the player's group.
/// </summary>
public class PawnsGroupInventoryActionByType : HighwayAction
{
    [EditInEditor]
    public SStringProperty targetGroup{ get; set;}
    [EditInEditor]
    public ComparasionItem[] items{ get; set;}
    public override void Invoke()
    {
        base.Invoke();

        PawnsGroup pawnsGroup;
        if (targetGroup == null || string.IsNullOrEmpty(targetGroup.Value))
        {
            pawnsGroup = RefugeesGame.GetPlayerGroup();
        }
        else
        {
            pawnsGroup = EntityManager.GetInstance<PawnsGroup>(targetGroup.Value);
        }

        // A missing group completes silently, without the log the other group actions write.
        if (pawnsGroup == null)
        {
            Done();
            return;
        }

        // Each entry's tag selects all matching items, which are then taken in one call.
        foreach (var item in items)
        {
            List<Item> _items = pawnsGroup.inventory.GetAllItemsOfType(item.tag);
            pawnsGroup.inventory.TakeItems(_items);
        }

        Done();
    }

    /// <summary>
    /// One tag entry of the list, serializable on its own so the array can be saved as an
    /// FS_SerializationList.
    /// </summary>
    public class ComparasionItem: IFSSerializable
    {
        [EditInEditor]
        public Tag tag{ get; set;}
        [EditInEditor]
        public int amount{ get; set;}

        public void OnSerialize(SMAP map)
        {
            // Names the map with the type's fast-serialization name alongside the fields, so each
            // list element records its own type.
            map.name = GetType().GetFastSerializationTypeName();
            map["tag"] = tag;
            map.Ints["amount"] = amount;
        }
        public void OnDeserialize(SMAP map)
        {
            tag = (Tag) map["tag"];
            amount = map.Ints["amount"];
        }
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["targetGroup"] = targetGroup;
        // The array is wrapped as an FS_SerializationList for saving and cast back to an array
        // from that list type in OnDeserialize.
        map["items"] = items.ToFS_SerializationList();
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        targetGroup = (SStringProperty) map["targetGroup"];
        items = (ComparasionItem[]) map.GetObjAs<FS_SerializationList<ComparasionItem>>("items");
    }
}
