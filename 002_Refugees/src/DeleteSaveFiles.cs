/*
 * Story action that clears the current game session along with the entity and trigger managers. It
 * then deletes saves/save.sav under the persistent data path, logging either the deletion or that
 * no file existed, and finishes.
 */
using FastSerialization;
using Refugees.Util;
using System.IO;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Common;
using Refugees.Common.Abstract;
using UnityEngine;
using Refugees.Game.UI;
using Refugees.EditorAttributes;

public class DeleteSaveFiles : HighwayAction
{
	public DeleteSaveFiles()
	{
		
	}

	public override void Invoke()
	{
		base.Invoke();
    	if (RefugeesGame.currentSession != null) 
		{

			RefugeesGame.currentSession.Clear();
			RefugeesGame.currentSession = null;
			EntityManager.Clear();
			TriggersManager.Clear();
		}
		string saveFilePath = PathExtensions.CombinePathes(Application.persistentDataPath, "saves", "save.sav");
		
		if (File.Exists(saveFilePath))
		{
			File.Delete(saveFilePath);
			RDEBUG.LOG("Deleting save file at '{0}'", saveFilePath);
		}
		else
		{
			RDEBUG.LOG("Tried to delete save file at '{0}' but it doesn't exist! Skipping operation.", saveFilePath);
		}
		
		Done();
	}
}
