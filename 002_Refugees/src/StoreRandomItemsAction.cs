/*
 * Fills a string array of random length with picks from itemsPreset and stores it in
 * ValuesStorage.Main under storageKey. The length comes from Refugees.Common.Random.Range between
 * amount's min and max, and each slot gets its own GetRandom pick. The action then finishes at
 * once.
 */
using UnityEngine;
using System.Collections.Generic;
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Common.Types;

public class StoreRandomItemsAction : HighwayAction
{
    [EditInEditor]
    public string storageKey { get; set; }

    [EditInEditor]
    public RangeU amount { get; set; }

    [EditInEditor]
    public string[] itemsPreset { get; set; }

    public override void Invoke()
    {
        base.Invoke();

        int am = Refugees.Common.Random.Range(amount.min, amount.max);
        var items = new string[am];

        int i = 0;
        while(i < am)
        {
            items[i++] = itemsPreset.GetRandom();
        }

        ValuesStorage.Main.SetStringsArray(storageKey, items);

        Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);

        map.Strings["storageKey"] = storageKey;
        // The range is stored as text, so RangeU.Parse in OnDeserialize must accept the format
        // ToString writes.
        map.Strings["amount"] = amount.ToString();
        map["itemsPreset"] = FS_Utility.ToFS_SerializationList(itemsPreset);
    }
    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);

        storageKey = map.Strings["storageKey"];
        amount = RangeU.Parse(map.Strings["amount"]);

        itemsPreset = (FS_SerializationList<string>)map["itemsPreset"];
    }
}
