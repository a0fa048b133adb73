/*
 * Shows the battle result window outside a real battle, filled with the player's group and a
 * single log line taken from info, and ends the action when that window is hidden.
 */
using UnityEngine;
using System.Collections.Generic;

using Refugees.Common;
using Refugees.Common.Types;
using Refugees.Common.Events;
using Refugees.Game;
using Refugees.Game.UI;
using Refugees.Game.Entities;
using Refugees.EditorAttributes;

using FastSerialization;

public class ShowBattleResult : HighwayAction
{
    [EditInEditor] public SLTextProperty title { get; set; }
    [EditInEditor] public SLTextProperty info { get; set; }
    [EditInEditor] public SStringProperty[] items { get; set; }

    private UIBattleResult win;

    public override void Invoke()
    {
        base.Invoke();

        GameObject _go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/UIBattleResult")) as GameObject;
        win = _go.GetComponent<UIBattleResult>();
        Canvas canvas = CanvasExtension.GetCanvas();
        win.transform.SetParent(canvas.transform, false);

        PawnsGroup groupA = RefugeesGame.GetPlayerGroup();
        BattleResult res = new BattleResult();
        res.groupA = groupA;
        // The log is a one-entry list holding the localized info text.
        res.aLog = new List<LText>() { info.Value };
        win.battleResult = res;

        win.BindOnHide(Done);
        win.Show();
    }

    /// <summary>
    /// Destroys the window if one was created; this also runs when the window's hide callback calls
    /// Done.
    /// </summary>
    internal override void Done()
    {
        if (win != null)
        {
            GameObject.Destroy(win.gameObject);
        }
        base.Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["title"] = title;
        map["info"] = info;
        // The array is wrapped in a serialization list for storage and turned back into an array
        // by the casts in OnDeserialize.
        map["items"] = FS_Utility.ToFS_SerializationList(items);
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        title = (SLTextProperty)map["title"];
        info = (SLTextProperty)map["info"];
        items = (SStringProperty[])(FS_SerializationList<SStringProperty>)map["items"];
    }
}
