/*
 * Deletes the save file under the persistent data folder if it exists, and calls Done on each
 * path, including when the folder or the file is missing.
 */
using System.IO;
using UnityEngine;

public class KillSave : HighwayAction
{
	public KillSave()
	{
	}

	public override void Invoke()
	{
		base.Invoke();
		string path = Path.Combine(Application.persistentDataPath, "saves");
		if (!Directory.Exists(path))
		{
			Done();
			return;
		}
		string path2 = Path.Combine(path, "saves/save.sav");
		if (!File.Exists(path2))
		{
			Done();
			return;
		}
		File.Delete(path2);
		Done();
	}
}
