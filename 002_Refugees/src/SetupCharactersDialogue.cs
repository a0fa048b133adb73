/*
 * Opens a characters dialogue panel from a prefab, feeds it the dialogue nodes and lets it run,
 * finishing when the panel signals it is done. Done destroys the panel before completing, so the
 * panel lives only as long as the action.
 */
using FastSerialization;
using Refugees.Common;
using Refugees.Common.Abstract;
using Refugees.EditorAttributes;
using Refugees.Game.UI;
using Refugees.Util;
using UnityEngine;

public class SetupCharactersDialogue : HighwayAction 
{
	[EditInEditor]
	public CharacterDialogue[] nodes { get; set; }

	private UICharactersDialogue dialogueController;
	public SetupCharactersDialogue ()
	{
	}

	    public override void Invoke ()
	    {
		    base.Invoke();
		    dialogueController = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/UICharactersDialogue")).GetComponent<UICharactersDialogue>();
			    Canvas canvas = CanvasExtension.GetCanvas();
		    // Without a canvas, the action logs and completes, and Done then destroys the panel
		    // that was already created.
		    if(canvas == null)
		    {
				    RDEBUG.LOG("Coudn't find canvas for UICharactersDialogue!");
				    Done ();
				    return;
		    }

		    dialogueController.transform.SetParent(canvas.transform, false);
		    // The onDone hook is attached before Setup and Proceed, so a completion raised during
		    // either call still reaches Done.
		    dialogueController.onDone += Done;
		    dialogueController.Setup(nodes);
		    dialogueController.Proceed ();

	    }	
	    internal override void Done ()
	    {
		    if(dialogueController != null)
		    {
			    GameObject.Destroy(dialogueController.gameObject);
		    }
		    base.Done ();
	    }
	    public override void OnSerialize (SMAP map)
	    {
		    base.OnSerialize (map);
		    map["nodes"] = nodes.ToFS_SerializationList();
	    }

	    public override void OnDeserialize (SMAP map)
	    {
		    base.OnDeserialize (map);
		    nodes = (CharacterDialogue[])(FS_SerializationList<CharacterDialogue>)map["nodes"];
	    }
    }
