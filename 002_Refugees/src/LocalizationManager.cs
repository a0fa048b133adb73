/*
 * Holds the active LocalizationData, looks up translated strings in it, and raises
 * onLocalizationChangedEvent whenever it is replaced.
 */
using UnityEngine;

public static class LocalizationManager
{
    static LocalizationData currentLocalization = null;

    public static event OnLocalizationChanged onLocalizationChangedEvent;

    public static void SetLocalization(LocalizationData loc)
    {
        currentLocalization = loc;
        if (onLocalizationChangedEvent != null)
            onLocalizationChangedEvent();
    }

    /// <summary>
    /// The id is a file name registered by LocalizationDataUtil.FindLocalizations. If lookup or
    /// loading fails, the current localization is kept and no event fires.
    /// </summary>
    public static bool SetLocalization(string id)
    {
        string path;
        if (!LocalizationDataUtil.GetLocalizationPath(id, out path))
            return false;

        LocalizationData localizationData;
        if (!LocalizationDataUtil.LoadFile(path, out localizationData))
            return false;

        SetLocalization(localizationData);
        return true;
    }

    /// <summary>
    /// Falls back to the id when nothing is loaded or the key is missing. LText.GetTextWithArgs
    /// uses the false result to return the id without formatting.
    /// </summary>
    public static bool GetTextRaw(string id, out string result)
    {
        if (id == null)
        {
            result = string.Empty; 
            return false;
        }

        if (currentLocalization == null)
        {
            result = id;
            return false;
        }

        if (!currentLocalization.elements.ContainsKey(id))
        {
            result = id;
            return false;
        }

        result = currentLocalization.elements[id];
        return true;
    }

    public static LText GetLText(string id)
    {
        return new LText(id);
    }

    public static LocalizationData GetCurrent()
    {
        return currentLocalization;
    }
}
