/*
 * Shows a dialogue graph in the shared dialogue window. When the player answers, it queues the
 * action list for that answer ahead of the rest of the parent trigger's queue. Invoke makes this
 * action the graph's answer receiver, reuses or builds the window and fills in sprites. The window
 * reports the chosen answer index through Return, which queues the outputs and completes.
 */
using FastSerialization;
using Refugees.Common;
using Refugees.Common.Abstract;
using Refugees.Common.Types;
using Refugees.Dialogue;
using Refugees.EditorAttributes;
using UnityEngine;


public class SetupDialogue : HighwayAction, IQuery<int> 
{
    public SetupDialogue ()
    {
    }

		[EditInEditor]
    public DialogueGraph dialogue { get; set; }

		[EditInEditor]
    public SSpriteProperty background { get; set; }
		[EditInEditor]
    public SSpriteProperty character1{ get; set; }
		[EditInEditor]
    public SSpriteProperty character2{ get; set; }

		[EditInEditor]
    public HighwayAction[][] outputs { get; set; }

    public override void Invoke ()
    {
        base.Invoke();
        // Makes this action the receiver of the graph's chosen answer, which then arrives through
        // Return.
        dialogue._answer = this;

        // ================ Получаем отображение диалога ==================== //
        var window = UIDiualogueWindow.instance;
        if(window == null)
        {
            window = UIDiualogueWindow.BuildWindow(CanvasExtension.GetCanvas(), null);
        }
        window.dialogue = dialogue;
        // Each sprite is passed to the window only when its property exists; missing ones are
        // skipped.
        if(character1 != null)
            window.SetLeftPawn(character1.Sprite);
        if(character2 != null)
            window.SetRightPawn(character2.Sprite);
        if(background != null)
            window.SetBackground(background.Sprite);
        window.UpdateFromDialogueNode();
        
    }

	public void Return(int v)
	{
            // An answer index is used only if both the graph's answers and the outputs reach it.
            // Otherwise nothing is queued, but the action still completes. With 3 answers and 2
            // output lists, v = 2 queues nothing.
            if (outputs != null && dialogue.answers.Length > v && outputs.Length > v) 
            {
                // Walking backwards while inserting at index 0 keeps the list's order at the queue
                // head. Each action is given this trigger as its parent before it is queued, and
                // nothing is queued when there is no parent trigger.
                for (int idx = outputs[v].Length - 1; idx >= 0; idx--) 
                {
                    if (_parentTrigger != null) 
                    {
                        outputs[v][idx]._parentTrigger = _parentTrigger;
                        _parentTrigger.actionsQueue.Insert(0, outputs[v][idx]);
                    }
                }
            }
            Done ();
	}



    public override void OnSerialize (SMAP map)
    {
        base.OnSerialize (map);
            map["dialogue"] = (IFSSerializable) dialogue;

            map["background"] = background;
            map["character1"] = character1;
            map["character2"] = character2;
            var seria = new FS_SerializationList<FS_SerializationList<HighwayAction>>();
            // A null outputs array is stored as an empty list, which reads back as an empty array.
            foreach (var arr in outputs ?? new HighwayAction[0][]) 
            {
                seria.Add((FS_SerializationList<HighwayAction>)arr);
            }
            map["outputs"] = seria;
    }

    public override void OnDeserialize (SMAP map)
    {
        base.OnDeserialize (map);
        dialogue = (DialogueGraph)map["dialogue"];
        background = (SSpriteProperty)map["background"];
        character1 = (SSpriteProperty)map["character1"];
        character2 = (SSpriteProperty)map["character2"];

        var seria = (FS_SerializationList<FS_SerializationList<HighwayAction>>)map["outputs"];
        outputs = new HighwayAction[seria.Count][];
        for (int idx = 0; idx < seria.Count; idx++) 
        {
            outputs[idx] = seria[idx].ToArray();
        }
    }

}
