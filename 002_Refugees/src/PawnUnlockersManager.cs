/*
 * Tracks which playable pawns are available. Init must run first: it creates the collections,
 * merges saved unlocked names from the persistent "characters" file, deserializes every text asset
 * under Data/Unlockers keyed by asset name, and activates each unlocker whose pawn isn't already
 * saved. IsPawnUnlocked checks defaults, then saved names, then the matching unlocker. UnlockPawn
 * appends a name and rewrites the file, so list and file stay in step.
 */
using System.Collections.Generic;
using System.IO;
using FastSerialization;
using FastSerialization.SM;
using Refugees.Data;
using Refugees.Util;

using UnityEngine;

public static class PawnUnlockersManager
{
    /// <summary>
    /// These pawns count as unlocked without any save entry or unlocker.
    /// </summary>
    public static readonly string[] defaultUnlockedPawns = { "Adam", "Joel", "MaxSmith", "Jude", "AdelParker" };
    public static List<string> unlockedCharacters;
    public static Dictionary<string, PawnUnlocker> pawnsUnlockers;

    public static void Init()
    {
        RDEBUG.LOG("Initiazliaing Pawn Unlockers");
        pawnsUnlockers = new Dictionary<string, PawnUnlocker>();
        unlockedCharacters = new List<string>();
        
        RDEBUG.LOG("Loading pawn base file...");
        Load();
        RDEBUG.LOG("Succcess!");

        TextAsset[] unlockers = Resources.LoadAll<TextAsset>(PathExtensions.CombinePathes("Data", "Unlockers"));
        for (int i = 0; i < unlockers.Length; i++)
            LoadPawnUnlockerFromTextAsset(unlockers[i].name, unlockers[i]);

        foreach (var unlocker in pawnsUnlockers)
        {
            // Unlockers for pawns already in the saved list stay inactive.
            if (!unlockedCharacters.Contains(unlocker.Value.m_unlockPawn) == true)
                unlocker.Value.Activate();
        }
    }

    public static bool IsPawnUnlocked(string pawnID)
    {

        foreach (var defChar in defaultUnlockedPawns)
            if (defChar == pawnID)
                return true;

        foreach (var item in unlockedCharacters)
            if (item == pawnID)
                return true;

        foreach (var item in pawnsUnlockers)
        {
            if (item.Value.m_unlockPawn == pawnID)
            {
                // The first matching unlocker in enumeration order decides the answer.
                return item.Value.IsUnlocked();
            }
        }
        // A pawn that is not a default, not saved and not targeted by any unlocker is treated as
        // unlocked.
        return true;
    }

    public static void UnlockPawn(string pawnID)
    {
        RDEBUG.LOG("character '{0}' is unlocked!", pawnID);
        // Names are not filtered for duplicates, so a repeated call stores the name again.
        unlockedCharacters.Add(pawnID);

        Save();
    }

    /// <summary>
    /// The asset text is written into a memory stream and rewound to position 0 so the SM
    /// serializer reads it from the start into an SMAP.
    /// </summary>
    private static void LoadPawnUnlockerFromTextAsset(string id, TextAsset asset)
    {
        var stream = new MemoryStream();
        var writer = new StreamWriter(stream);

        writer.Write(asset.text);
        writer.Flush();
        stream.Position = 0;

        var data = new SMAP();
        FS_Serializer serializer = new SM_Serializer(data, stream);
        serializer.Read();
        serializer.Close();
        writer.Close();
        stream.Close();

        var unlocker = new PawnUnlocker();
        unlocker.OnDeserialize(data);

        // Add throws if the id is already present, so each unlocker id can be registered once.
        pawnsUnlockers.Add(id, unlocker);
    }

    private static void LoadPawnUnlocker(string unlockerID)
    {
        string path = PathExtensions.CombinePathes("Data", "Unlockers", unlockerID);
        var asset = Resources.Load<TextAsset>(path);
        
        LoadPawnUnlockerFromTextAsset(unlockerID, asset);
    }

    public static PawnUnlocker GetPawnUnlocker(string unlockerID)
    {
        // Loads from Data/Unlockers/<id> on demand when Init did not register it.
        if (pawnsUnlockers.ContainsKey(unlockerID) == false)
            LoadPawnUnlocker(unlockerID);

        return pawnsUnlockers[unlockerID];
    }

    /// <summary>
    /// Returns the first unlocker whose target pawn matches, or null when none does.
    /// </summary>
    public static PawnUnlocker FindPawnUnlocker(string pawnDataID)
    {
        PawnUnlocker foundUnlocker = null;
        foreach (var item in pawnsUnlockers)
            if (item.Value.m_unlockPawn == pawnDataID)
            {
                foundUnlocker = item.Value;
                break;
            }

        return foundUnlocker;
    }

    /// <summary>
    /// Only checks that the resource exists; nothing is deserialized or registered.
    /// </summary>
    public static bool PawnUnlockerExist(string unlockerID)
    {
        string path = PathExtensions.CombinePathes("Data", "Unlockers", unlockerID);
        var asset = Resources.Load<TextAsset>(path);
        if (asset != null)
            return true;

        return false;
    }

    public static void Load()
    {
        string path = PathExtensions.CombinePathes(Application.persistentDataPath, "characters");
        RDEBUG.LOG("Pawns file path is '{0}'", path);
        // A missing save file is not an error; the list simply gains nothing.
        if (File.Exists(path) == false)
        {
            RDEBUG.LOG("Coudn't find pawns unlock file");
            return;
        }

        var data = new SMAP();

        var stream = File.Open(path, FileMode.Open);
        FS_Serializer serializer = new SM_Serializer(data, stream);
        serializer.Read();
        serializer.Close();
        stream.Close();

        // A missing or empty "characters" list adds nothing.
        var items = data.GetObjAs<FS_SerializationList<string>>("characters");
        if (items != null && items.Count != 0)
            unlockedCharacters.AddRange(items);
    }
    public static void Save()
    {
        string path = PathExtensions.CombinePathes(Application.persistentDataPath, "characters");
        RDEBUG.LOG("Saving pawns unlock file at '{0}'", path);

        var data = new SMAP();
        // The whole list is written each time, and File.Create replaces any previous file.
        data["characters"] = unlockedCharacters.ToFS_SerializationList();

        var stream = File.Create(path);
        FS_Serializer serializer = new SM_Serializer(data, stream);
        serializer.Write();
        serializer.Close();
        stream.Close();
        
    }
}
