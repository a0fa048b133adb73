/*
 * Lets the player choose pawns for a new group. Invoke creates a PawnsGroup from groupPrefab,
 * shows a pawn-selection panel on the canvas and then waits. When the panel reports done,
 * OnSelectionDone adds each chosen pawn and its default items to the group, stores the group's
 * pawn IDs under PLAYER_START_PAWNS, and removes the panel. If controllerPrefab is set and the
 * group has no controller yet, it then creates one and starts its turn. The Done override also
 * destroys the panel if it is still present.
 */
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Game.Controllers;
using Refugees.Game.Entities;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MakeGroupAction : HighwayAction
{
	private UICharacterSelection selection;

	private PawnsGroup targetGroup;

	/// <summary>
	/// Resource path of the selection panel, loaded through Resources.Load; it is not serialized.
	/// </summary>
	private string prefabPath = "Prefabs/UI/UIPawnsSelection";

	public MakeGroupAction()
	{
	}

	[EditInEditor]
	public string groupPrefab
	{
		get;
		set;
	}

	[AssetPath(typeof(GameObject), false)]
	public string controllerPrefab
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		this.targetGroup = EntityManager.Instantiate<PawnsGroup>(this.groupPrefab);
		this.selection = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(this.prefabPath)).GetComponent<UICharacterSelection>();
		// Passing false to SetParent keeps the panel's local layout instead of preserving its
		// world position under the canvas.
		this.selection.transform.SetParent(CanvasExtension.GetCanvas().transform, false);
		this.selection.onDone += new Action(this.OnSelectionDone);
	}

	private void OnSelectionDone()
	{
		// selectedPawns holds indexes into AllPawns; the first num entries are mapped to the
		// chosen Pawn objects.
		int num = this.selection.selection.PawnsSelected();
		Pawn[] array = new Pawn[num];
		for (int i = 0; i < num; i++)
		{
			array[i] = this.selection.selection.AllPawns[this.selection.selection.selectedPawns[i]];
		}
		Pawn[] array2 = array;
		for (int j = 0; j < array2.Length; j++)
		{
			Pawn pawn = array2[j];
			this.targetGroup.AddPawn(pawn);
			string[] initializedDefaultItems = pawn.GetInitializedDefaultItems();
			if (initializedDefaultItems != null)
			{
				for (int k = 0; k < initializedDefaultItems.Length; k++)
				{
					Item instance = EntityManager.GetInstance<Item>(initializedDefaultItems[k]);
					this.targetGroup.inventory.AddItem(instance);
				}
			}
		}
		// The ID string is built from the group's full pawn list, so it includes any pawns the
		// group held before; for example, pawns A and B give "A,B," and the trim leaves "A,B".
		string text = string.Empty;
		using (List<EntityPtr<Pawn>>.Enumerator enumerator = this.targetGroup.pawns.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Pawn pawn2 = (Pawn)enumerator.Current;
				text = text + pawn2.InstanceID + ",";
			}
		}
		text = text.TrimEnd(new char[]
		{
			','
		});
		ValuesStorage.Main.SetString("PLAYER_START_PAWNS", text);
		UnityEngine.Object.Destroy(this.selection.gameObject);
		if (!string.IsNullOrEmpty(this.controllerPrefab))
		{
			WorldPGManager instance = WorldPGManager.instance;
			// The existence check keeps a second controller from being created for the same group.
			if (instance != null && !instance.ControllerExist(this.targetGroup.InstanceID))
			{
				WPGController wPGController = instance.CreateController(this.targetGroup, Resources.Load<GameObject>(this.controllerPrefab));
				wPGController.StartTurn();
			}
		}
		base.Done();
	}

	internal override void Done()
	{
		// selection is null if Done runs before Invoke has built the panel.
		if (this.selection != null)
		{
			UnityEngine.Object.Destroy(this.selection.gameObject);
		}
		base.Done();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map.Strings["groupPrefab"] = this.groupPrefab;
		map.Strings["controllerPrefab"] = this.controllerPrefab;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.groupPrefab = map.Strings["groupPrefab"];
		this.controllerPrefab = map.Strings["controllerPrefab"];
	}
}
