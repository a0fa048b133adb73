/*
 * Indexes localization files in a directory by file name and loads or saves LocalizationData.
 * FindLocalizations must run first to fill the name-to-path map that both GetLocalizationPath
 * overloads use. LoadFile reads the line-based format through LocalizationData.Read, while LoadXML
 * and LoadFromLibrary deserialize XML with XmlSerializer. A failing call returns false and leaves
 * a message for GetError.
 */
using System;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

public static class LocalizationDataUtil
{
    /// <summary>
    /// Set only by failing calls and never cleared, so GetError can report an earlier failure after
    /// a later success.
    /// </summary>
    static string m_error_message = string.Empty;
    static Dictionary<string, string> localizations = new Dictionary<string, string>();
    public static bool FindLocalizations(string directory)
    {
        if (!Directory.Exists(directory))
        {
            m_error_message = string.Format("Localization directory \"{0}\" doesn't exits!", directory);
            return false;
        }

        string[] files = Directory.GetFiles(directory, "*.xml", SearchOption.TopDirectoryOnly);

        if (files.Length <= 0)
        {
            m_error_message = string.Format("No localization files were found at \"{0}\"", directory);
            return false;
        }

        // The map is cleared only after both checks pass, so a failed search keeps the previous
        // results.
        localizations.Clear();

        foreach (var file in files)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (localizations.ContainsKey(name))
                continue;

            localizations.Add(name, file);
        }
        return true;
    }

    public static void GetLocalizationsIDs(List<string> ids)
    {
        ids.AddRange(localizations.Keys);
    }

    public static bool GetLocalizationPath(int index, out string path)
    {
        if (localizations == null)
        {
            path = null;
            m_error_message = string.Format("Find localizations first!");
            return false;
        }

        // The index follows the dictionary's key enumeration order, which is the same order
        // GetLocalizationsIDs adds the names in.
        List<string> keys = new List<string>(localizations.Keys);
        if (index < 0 || index >= keys.Count)
        {
            path = null;
            m_error_message = string.Format("Index '{0}' is out of bounds. Localizations count is {1}", index, keys.Count);
            return false;

        }

        path = localizations[keys[index]];

        return true;
    }

    public static bool GetLocalizationPath(string name, out string file)
    {
        file = null;

        if (!localizations.ContainsKey(name))
        {
            m_error_message = string.Format("Localization file with name \"{0}\" is no loaded!", name);
            return false;
        }

        file = localizations[name];
        return true;
    }

    public static bool LoadXML(string xml, out LocalizationData data)
    {
        StringReader strReader = new StringReader(xml);
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(LocalizationData));
        XmlReaderSettings settings = new XmlReaderSettings();
        // DTDs are rejected and no resolver is set, so the parser does not load external entities
        // or documents.
        settings.ProhibitDtd = true;
        settings.XmlResolver = null;
        XmlReader xmlReader = XmlReader.Create(strReader, settings);
        // The as cast yields null when the deserialized object isn't a LocalizationData, and the
        // method then returns false.
        data = xmlSerializer.Deserialize(xmlReader) as LocalizationData;
        strReader.Close();
        return data != null;
    }

    public static bool LoadFromLibrary(string lib, string path, out LocalizationData data)
    {
        data = null;
        TextAsset asset = Refugees.Common.ResourcesLibrary.LoadText(lib, path);
        if (asset == null)
        {
            m_error_message = string.Format("Coudn't find \"{0}\" at \"{1}\"",lib,path);
            return false;
        }
        return LoadXML(asset.text, out data);
    }

    public static bool LoadFile(string path, out LocalizationData data)
    {
        if (!File.Exists(path))
        {
            data = null;
            m_error_message = string.Format("\"{0}\" file doesn't exist!", path);
            return false;
        }

        FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
        bool success = LoadFromStream(fs, out data);
        fs.Close();

        return success;
    }

    public static bool LoadFromStream(FileStream fs, out LocalizationData data)
    {
        // The new object is returned even when Read fails and holds whatever was parsed before the
        // failure.
        data = new LocalizationData();
        return data.Read(fs);
    }

    public static void WriteToStream(LocalizationData data, Stream fs)
    {
        data.Write(fs);
    }

    public static string GetError()
    {
        return m_error_message;
    }
}
