/*
 * Shows a choice window built from a prefab with the given option nodes, and runs the action tied
 * to the picked option. ActionWindowNode pairs an option with an action. SetupActionWindow creates
 * the window, receives the picked index through Return, and in Done destroys the window and queues
 * closeAction only when there are no options. Both types are marked obsolete.
 */
using FastSerialization;
using Refugees.Common;
using Refugees.Common.Abstract;
using Refugees.EditorAttributes;
using Refugees.Game.UI;
using System;
using UnityEngine;

[Obsolete]
public class ActionWindowNode : OptionNode {

	    public ActionWindowNode(){
	    }

	    [EditInEditor]
	    public HighwayAction action { get; set; }

	public override void OnSerialize (SMAP map)
	{
		base.OnSerialize (map);
			// Stores this runtime type's serialization name as the map name. It is set after the
			// base call, so it is the last value written.
			map.name = this.GetType ().GetFastSerializationTypeName ();
			map ["action"] = (IFSSerializable)action;
	}

	public override void OnDeserialize (SMAP map)
	{
		base.OnDeserialize (map);
		this.action = (HighwayAction)map ["action"];
	}

}

[Obsolete("Removed from the game, use dualogue windows instead")]
public class SetupActionWindow : HighwayAction, IQuery<int> 
{
    [EditInEditor]
    public LText title { get; set; }

    [EditInEditor]
    public LText text { get; set; }

    [Image("ResourcesLib")]
    [EditInEditor]
    public string background { get; set; }

    [EditInEditor]
    public ActionWindowNode[] nodes { get; set; }

    private UIActionWindow window;

    [EditInEditor]
    public HighwayAction closeAction {get; set;}
        
    public SetupActionWindow () {
    }

    public override void Invoke () 
    {
        base.Invoke ();
        window = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/UIActionWindow")).GetComponent<UIActionWindow>();
        Canvas canvas = CanvasExtension.GetCanvas();
        window.transform.SetParent(canvas.transform, false);
        window.SelectOption(text, this, ResourcesLibrary.LoadSprite("ResourcesLib", background), nodes);
        // Closing the window also ends the action through Done.
        window.onClose += Done;
}

	public void Return(int v)
	{
        // An index past the node list still ends the action, but nothing is queued. With three
        // nodes, v = 3 queues nothing.
        if (nodes != null && nodes.Length > 0 && v < nodes.Length)  
        {
            var node = nodes[v];
            if (node != null && node.action != null)
            {
    			_system.insertNext (node.action, null);
            }

        }
        Done ();
	}

    public void Done() 
    {
        GameObject.Destroy(window.gameObject);
        // closeAction is queued only for a window without options. When options exist, the picked
        // node's action is what runs.
        if (nodes == null || nodes.Length == 0) 
        {
            if (closeAction != null) {
                _system.insertNext(closeAction, null);
            }
        }
        base.Done();
    }

	    public override void OnSerialize (SMAP map)
	    {
            base.OnSerialize(map);
            map["title"] = (IFSSerializable)title;
            map["text"] = (IFSSerializable)text;
            map.Strings["background"] = background;
            map["closeAction"] = (IFSSerializable)closeAction;
            // closeAction and nodes are written here, and both are read back in
            // OnDeserialize.
            map["nodes"] = nodes.ToFS_SerializationList();
	    }

	    public override void OnDeserialize (SMAP map)
	    {
            base.OnDeserialize (map);
            title = (LText)map["title"];
            text = (LText)map["text"];
            background = map.Strings["background"];
            closeAction = (HighwayAction)map["closeAction"];
            // The serialized list is read back with GetObjAs and then cast to an array.
            nodes = (ActionWindowNode[])map.GetObjAs<FS_SerializationList<ActionWindowNode>>("nodes");
	    }
    }
