/*
 * Keeps named values of eight kinds in separate dictionaries that are created on first write, with
 * a shared instance in Main. A key written as "{...}" is read as a command. Reads call a get
 * command registered under its name and may cache the result under a plain key, while writes to
 * such keys are ignored. Clear and the serialization methods cover floats, ints, bools, strings,
 * IntVector2 and texts only, so the string-array and text-array stores are neither cleared nor
 * saved.
 */
using System;
using System.Collections.Generic;
using FastSerialization;
using Refugees.Common.Types;

// путевые значения для диалоговых кодов и сюжетных скриптов  и чего угодно
public class ValuesStorage : IFSSerializable
{
    /// <summary>
    /// These stores stay null until the first SetValue or cached command result for their type, and
    /// GetValue treats null as empty.
    /// </summary>
    public Dictionary<string, float> _floats;
    public Dictionary<string, int> _ints;
    public Dictionary<string, bool> _bools;
    public Dictionary<string, string> _strings;
    public Dictionary<string, string[]> _strings_array;
    public Dictionary<string, IntVector2> _ivec2;
    public Dictionary<string, LText> _texts;
    public Dictionary<string, LText[]> _texts_array;

    // ---------[ get commands ]-----------
    public Dictionary<string, VALUES_STORAGE_GET<float>> _floats_get_commands = new Dictionary<string, VALUES_STORAGE_GET<float>>();
    /// <summary>
    /// Get commands are found by the command name taken from a brace key, e.g. "get" in "{hp
    /// get:a}", with one map per value type.
    /// </summary>
    public Dictionary<string, VALUES_STORAGE_GET<int>> _ints_get_commands = new Dictionary<string, VALUES_STORAGE_GET<int>>();
    public Dictionary<string, VALUES_STORAGE_GET<bool>> _bools_get_commands = new Dictionary<string, VALUES_STORAGE_GET<bool>>();
    public Dictionary<string, VALUES_STORAGE_GET<string>> _strings_get_commands = new Dictionary<string, VALUES_STORAGE_GET<string>>();
    public Dictionary<string, VALUES_STORAGE_GET<string[]>> _strings_array_get_commands = new Dictionary<string, VALUES_STORAGE_GET<string[]>>();
    public Dictionary<string, VALUES_STORAGE_GET<IntVector2>> _ivec2_get_commands = new Dictionary<string, VALUES_STORAGE_GET<IntVector2>>();
    public Dictionary<string, VALUES_STORAGE_GET<LText>> _texts_get_commands = new Dictionary<string, VALUES_STORAGE_GET<LText>>();
    public Dictionary<string, VALUES_STORAGE_GET<LText[]>> _texts_array_get_commands = new Dictionary<string, VALUES_STORAGE_GET<LText[]>>();

    // ---------[ set commands ]-----------
    public Dictionary<string, VALUES_STORAGE_SET<float>> _floats_set_commands = new Dictionary<string, VALUES_STORAGE_SET<float>>();
    public Dictionary<string, VALUES_STORAGE_SET<int>> _ints_set_commands = new Dictionary<string, VALUES_STORAGE_SET<int>>();
    public Dictionary<string, VALUES_STORAGE_SET<bool>> _bools_set_commands = new Dictionary<string, VALUES_STORAGE_SET<bool>>();
    public Dictionary<string, VALUES_STORAGE_SET<string>> _strings_set_commands = new Dictionary<string, VALUES_STORAGE_SET<string>>();
    public Dictionary<string, VALUES_STORAGE_SET<string[]>> _strings_array_set_commands = new Dictionary<string, VALUES_STORAGE_SET<string[]>>();
    public Dictionary<string, VALUES_STORAGE_SET<IntVector2>> _ivec2_set_commands = new Dictionary<string, VALUES_STORAGE_SET<IntVector2>>();
    public Dictionary<string, VALUES_STORAGE_SET<LText>> _texts_set_commands = new Dictionary<string, VALUES_STORAGE_SET<LText>>();
    public Dictionary<string, VALUES_STORAGE_SET<LText[]>> _texts_array_set_commands = new Dictionary<string, VALUES_STORAGE_SET<LText[]>>();

    public ValuesStorage()
    { }

    /// <summary>
    /// Main is created once here and can be replaced, which changes the instance every user of Main
    /// sees.
    /// </summary>
    static ValuesStorage()
    {
        ValuesStorage.Main = new ValuesStorage();
    }

    public static ValuesStorage Main
    {
        get;
        set;
    }

    #region Set
    /// <summary>
    /// Every setter goes through SetValue, which creates the store if needed and ignores
    /// brace-wrapped keys.
    /// </summary>
    public void SetFloat(string key, float value)
    {
        this.SetValue(ref this._floats, key, value);
    }
    public void SetInt(string key, int value)
    {
        this.SetValue(ref this._ints, key, value);
    }
    public void SetBool(string key, bool value)
    {
        this.SetValue(ref this._bools, key, value);
    }
    public void SetString(string key, string value)
    {
        this.SetValue(ref this._strings, key, value);
    }
    public void SetStringsArray(string key, string[] value)
    {
        this.SetValue(ref this._strings_array, key, value);
    }
    public void SetIntVector2(string key, IntVector2 value)
    {
        this.SetValue(ref this._ivec2, key, value);
    }
    public void SetText(string key, LText value)
    {
        this.SetValue(ref this._texts, key, value);
    }
    public void SetTextsArray(string key, LText[] value)
    {
        this.SetValue(ref this._texts_array, key, value);
    }
    #endregion // Set

    #region Get
    /// <summary>
    /// Every getter goes through GetValue with the matching get-command map and returns the type's
    /// default when nothing is found.
    /// </summary>
    public float GetFloat(string key)
    {
        return GetValue(ref this._floats, this._floats_get_commands, key);
    }
    public int GetInt(string key)
    {
        return GetValue(ref this._ints, this._ints_get_commands, key);
    }
    public bool GetBool(string key)
    {
        return GetValue(ref this._bools, this._bools_get_commands, key);
    }
    public string GetString(string key)
    {
        return GetValue(ref this._strings, this._strings_get_commands, key);
    }
    public string[] GetStringArray(string key)
    {
        return GetValue(ref this._strings_array, this._strings_array_get_commands, key);
    }
    public IntVector2 GetIntVector2(string key)
    {
        return GetValue(ref this._ivec2, this._ivec2_get_commands, key);
    }
    public LText GetText(string key)
    {
        return GetValue(ref this._texts, this._texts_get_commands, key);
    }
    public LText[] GetTextsArray(string key)
    {
        return GetValue(ref this._texts_array, this._texts_array_get_commands, key);
    }
    #endregion // Get

    /// <summary>
    /// Splits on commas that are not inside braces by tracking brace depth in j, keeping the braces
    /// in the pieces, e.g. "1,{2,3}" gives "1" and "{2,3}". An empty or null input gives an empty
    /// array.
    /// </summary>
    private static string[] SplitArgs(string str)
    {
        if (string.IsNullOrEmpty(str))
            return new string[0];

        int i = 0;
        int j = 0;
        List<string> ret = new List<string>();
        string curr = null;
        while (i < str.Length)
        {
            char ch = str[i];
            if (ch == '{') j++;
            else if (ch == '}') j--;
            else if (ch == ',' && j == 0)
            {
                ret.Add(curr);
                curr = null;
                i++;
                continue;
            }
            curr += ch;
            ++i;
            // The last piece is added when the end is reached, since no comma follows it.
            if (i >= str.Length)
            {
                ret.Add(curr);
            }
        }
        return ret.ToArray();
    }

    /// <summary>
    /// Recognises input wrapped in '{' and '}' and splits the inside on spaces. With one token
    /// there is no key; with two or more, the first is the key and the second holds the command,
    /// and later tokens are ignored. The command is the text before the first ':', and the rest
    /// goes to SplitArgs. E.g. "{hp get:a,b}" gives key "hp", command "get" and args ["a", "b"],
    /// and "{roll:1,{2,3}}" gives no key, command "roll" and args ["1", "{2,3}"].
    /// </summary>
    private bool IsKeyACommand(string input, out string key, out string command, out string[] args)
    {
        command = null;
        key = null;
        args = null;

        if (string.IsNullOrEmpty(input))
            return false;

        if (input[0] != '{')
            return false;
        if (input[input.Length - 1] != '}')
            return false;

        // pinch off { & }
        input = input.Remove(0, 1).Remove(input.Length - 2, 1);

        // The second Remove above indexes with the original length, which after the first removal
        // is the closing brace, so only the inside is split here.
        string[] tokens = input.Split(' ');
        if (tokens.Length == 0)
            return false;

        if (tokens.Length == 1)
        {
            // read till ':'
            int i = 0;
            while (i < tokens[0].Length)
            {
                char ch = tokens[0][i++];
                if (ch == ':')
                    break;
                command += ch;
            }
            string restOfString = tokens[0].Remove(0, i).TrimStart(' ').TrimEnd(' ');
            args = SplitArgs(restOfString);
        }
        else
        {
            key = tokens[0];
            int i = 0;
            while (i < tokens[1].Length)
            {
                char ch = tokens[1][i++];
                if (ch == ':')
                    break;
                command += ch;
            }
            // With a key and no text after ':', args stays null rather than empty, e.g. "{hp get}"
            // passes null args to the command.
            string restOfString = tokens[1].Remove(0, i);
            if (!string.IsNullOrEmpty(restOfString))
                args = SplitArgs(restOfString);
        }
        return true;
    }

    /// <summary>
    /// Takes the store by ref so that a null store is created here and written back to the field.
    /// </summary>
    private void SetValue<T>(ref Dictionary<string, T> dic, string key, T value)
    {
        if (dic == null)
            dic = new Dictionary<string, T>();

        string oKey;
        string oCommand;
        string[] oArgs;
        // A brace-wrapped key is a command, not a name, so nothing is stored for it, though the
        // store is still created above.
        if (IsKeyACommand(key, out oKey, out oCommand, out oArgs))
            return;

        if (dic.ContainsKey(key))
            dic[key] = value;
        else
            dic.Add(key, value);
    }

    private T GetValue<T>(ref Dictionary<string, T> dic, Dictionary<string, VALUES_STORAGE_GET<T>> coms, string key)
    {
        // Null or empty keys return the type default without touching any store.
        if (string.IsNullOrEmpty(key))
            return default(T);

        string oKey;
        string oCommand;
        string[] oArgs;
        // A command key whose name has no registered get command falls through to a plain lookup
        // of the whole brace key, which SetValue never stores.
        if (IsKeyACommand(key, out oKey, out oCommand, out oArgs))
        {
            if (!string.IsNullOrEmpty(oCommand) &&
                coms.ContainsKey(oCommand))
            {
                // With a key, e.g. "{hp get}", the result is also stored under "hp", so a later
                // GetInt("hp") returns it without running the command.
                T val = coms[oCommand].Invoke(oKey, oArgs);
                // dic is passed by reference, so a map that is still null is created here.
                if (!string.IsNullOrEmpty(oKey))
                    this.SetValue(ref dic, oKey, val);

                return val;
            }
        }

        // A store that was never written is null, which counts as a miss.
        if (dic == null || !dic.ContainsKey(key))
            return default(T);

        return dic[key];
    }

    /// <summary>
    /// Empties the stores in place, so the dictionary objects stay allocated, and leaves every
    /// registered command in place.
    /// </summary>
    public void Clear()
    {
        if (this._floats != null)
            this._floats.Clear();

        if (this._ints != null)
            this._ints.Clear();

        if (this._bools != null)
            this._bools.Clear();

        if (this._strings != null)
            this._strings.Clear();

        if (this._ivec2 != null)
            this._ivec2.Clear();

        if (this._texts != null)
            this._texts.Clear();
    }

    #region Commands
    private void NewSetCommand<T>(string key, ref Dictionary<string, VALUES_STORAGE_SET<T>> dic, VALUES_STORAGE_SET_ACTION<T> action)
    {
        dic.Add(key, VALUES_STORAGE_SET<T>.New(key, action));
    }

    private void NewGetCommand<T>(string key, ref Dictionary<string, VALUES_STORAGE_GET<T>> dic, VALUES_STORAGE_GET_ACTION<T> action)
    {
        // Dictionary.Add throws if the key already exists, so each command name can be registered
        // only once per map.
        dic.Add(key, VALUES_STORAGE_GET<T>.New(key, action));
    }

    /// <summary>
    /// Each public registration method picks the get-command map of its type; the name given is
    /// matched against the text before ':' in brace keys.
    /// </summary>
    public void NewFloatGetCommand(string key, VALUES_STORAGE_GET_ACTION<float> action)
    {
        this.NewGetCommand(key, ref this._floats_get_commands, action);
    }
    public void NewIntGetCommand(string key, VALUES_STORAGE_GET_ACTION<int> action)
    {
        this.NewGetCommand(key, ref this._ints_get_commands, action);
    }
    public void NewBoolGetCommand(string key, VALUES_STORAGE_GET_ACTION<bool> action)
    {
        this.NewGetCommand(key, ref this._bools_get_commands, action);
    }
    public void NewStringGetCommand(string key, VALUES_STORAGE_GET_ACTION<string> action)
    {
        this.NewGetCommand(key, ref this._strings_get_commands, action);
    }
    public void NewStringsGetCommand(string key, VALUES_STORAGE_GET_ACTION<string[]> action)
    {
        this.NewGetCommand(key, ref this._strings_array_get_commands, action);
    }
    public void NewIntVector2GetCommand(string key, VALUES_STORAGE_GET_ACTION<IntVector2> action)
    {
        this.NewGetCommand(key, ref this._ivec2_get_commands, action);
    }
    public void NewLTextGetCommand(string key, VALUES_STORAGE_GET_ACTION<LText> action)
    {
        this.NewGetCommand(key, ref this._texts_get_commands, action);
    }
    #endregion // Commands



    #region Serialization
    /// <summary>
    /// Each store is converted to a serialization dictionary under a key equal to its field name.
    /// </summary>
    public void OnSerialize(SMAP map)
    {
        map["_floats"] = FastSerialization.SerializationDicUtil.ToSDic(_floats);
        map["_ints"] = FastSerialization.SerializationDicUtil.ToSDic(_ints);
        map["_bools"] = FastSerialization.SerializationDicUtil.ToSDic(_bools);
        map["_strings"] = FastSerialization.SerializationDicUtil.ToSDic(_strings);
        map["_ivec2"] = FastSerialization.SerializationDicUtil.ToSDic(_ivec2);
        map["_texts"] = FastSerialization.SerializationDicUtil.ToSDic(_texts);
    }

    public void OnDeserialize(SMAP map)
    {
        // Each store is replaced by what GetObjAs returns for its key, so entries added before
        // loading are discarded.
        _floats = FS_Utility.GetObjAs<FS_SerializationDictionary<string, float>>(map, "_floats");
        _ints = FS_Utility.GetObjAs<FS_SerializationDictionary<string, int>>(map, "_ints");
        _bools = FS_Utility.GetObjAs<FS_SerializationDictionary<string, bool>>(map, "_bools");
        _strings = FS_Utility.GetObjAs<FS_SerializationDictionary<string, string>>(map, "_strings");
        _ivec2 = FS_Utility.GetObjAs<FS_SerializationDictionary<string, IntVector2>>(map, "_ivec2");
        _texts = FS_Utility.GetObjAs<FS_SerializationDictionary<string, LText>>(map, "_texts");
    }

    #endregion // Serialization



    #region Data

    /// <summary>
    /// Receives the key from the brace expression as target (null when none was given) and the
    /// parsed args, which may be null.
    /// </summary>
    public delegate T VALUES_STORAGE_GET_ACTION<T>(string target, params string[] args);
    public sealed class VALUES_STORAGE_GET<T>
    {
        private string m_key;
        private VALUES_STORAGE_GET_ACTION<T> m_action;

        private VALUES_STORAGE_GET(string key, VALUES_STORAGE_GET_ACTION<T> action)
        {
            this.m_key = key;
            this.m_action = action;
        }
        /// <summary>
        /// Forwards target and args unchanged to the delegate given to New.
        /// </summary>
        public T Invoke(string target, string[] args)
        {
            return m_action.Invoke(target, args);
        }
        public static VALUES_STORAGE_GET<T> New(string key, VALUES_STORAGE_GET_ACTION<T> action)
        {
            return new VALUES_STORAGE_GET<T>(key, action);
        }
    }

    /// <summary>
    /// Same shape as the get delegate; set commands are stored per type in their own maps.
    /// </summary>
    public delegate T VALUES_STORAGE_SET_ACTION<T>(string target, params string[] args);
    public sealed class VALUES_STORAGE_SET<T>
    {
        private string m_key;
        private VALUES_STORAGE_SET_ACTION<T> m_action;

        private VALUES_STORAGE_SET(string key, VALUES_STORAGE_SET_ACTION<T> action)
        {
            this.m_key = key;
            this.m_action = action;
        }
        public T Invoke(string target, string[] args)
        {
            return m_action.Invoke(target, args);
        }
        public static VALUES_STORAGE_SET<T> New(string key, VALUES_STORAGE_SET_ACTION<T> action)
        {
            return new VALUES_STORAGE_SET<T>(key, action);
        }
    }

    #endregion // Data

}
