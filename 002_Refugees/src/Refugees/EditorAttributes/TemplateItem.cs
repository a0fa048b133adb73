/*
 * Builds a selection list from files on disk and converts between a list index and a deserialized
 * object. The constructor scans Application.dataPath plus directoryPath for files matching
 * searchPattern. names gets "null" at index 0 and then each file name without its extension, so
 * names[i] belongs to paths[i - 1]. ObjectToInt finds an object's index by its dataID, and GetItem
 * loads the file at an index into a new targetType instance.
 */
using System;
using UnityEngine;
using System.IO;
using Refugees.Game.Entities;
using Refugees.Common;
using Refugees.Common.Abstract;

namespace Refugees.EditorAttributes
{
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class TemplateItem : Attribute
	{
		public string[] names { get; private set; }
		public string[] paths { get; private set; }
		public Type targetType = null;

		public TemplateItem (Type targetType, string directoryPath, string searchPattern)
		{
			this.targetType = targetType;
			directoryPath = Path.Combine(Application.dataPath, directoryPath);

			// If there is no such directory, names and paths stay null and ObjectToInt returns 0.
			if(!Directory.Exists(directoryPath))
			{
				return;
			}

			string[] filePathes = Directory.GetFiles(directoryPath, searchPattern);

			names = new string[filePathes.Length + 1];
			names[0] = "null";

			for(int i = 0; i < filePathes.Length; i++)
			{
				names[i + 1] = Path.GetFileNameWithoutExtension(filePathes[i]);
			}

			paths = filePathes;
		}

		public int ObjectToInt(object data)
		{
			if(data == null || names == null)
			{
				return 0;
			}

			// Index 0 stands for both null data and no match. Example: if GetFiles returns a.dat
			// and then b.dat, names is {"null", "a", "b"}, and an object whose dataID is "b"
			// yields 2.
			for(int i = 0; i < names.Length; i++)
			{
				if(data is EntityPtr<Pawn>)
				{
					data = ((EntityPtr<Pawn>)data).GetValue();
				}
				else if(data is EntityPtr<PawnsGroup>)
				{
					data = ((EntityPtr<PawnsGroup>)data).GetValue();
				}
				else if(data is EntityPtr<Item>)
				{
					data = ((EntityPtr<Item>)data).GetValue();
				}
			    DataPrototype prot = (DataPrototype)data;

				if(prot == null)
				{
					continue;
				}

				if(names[i] == prot.dataID)
				{
					return i;
				}
			}
			
			return 0;
		}
		
		public object GetItem(int pos)
		{
			if(pos == 0)
			{
				return null;
			}

			pos--;
			
			string path = paths[pos];

			FileStream file = new FileStream(path, FileMode.Open);

			FastSerialization.SMAP map = new FastSerialization.SMAP();

			FastSerialization.FS_Serializer serializer = new FastSerialization.SM.SM_Serializer(map, file);

			serializer.Read();
			serializer.Close();

			file.Close();

			// targetType needs a public parameterless constructor and must implement
			// IFSSerializable for the cast below.
			object obj = Activator.CreateInstance (targetType);
			((FastSerialization.IFSSerializable)obj).OnDeserialize (map);

			return obj;
		}
	}
}
