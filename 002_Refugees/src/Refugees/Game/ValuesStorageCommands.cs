/*
 * Registers named value commands on a ValuesStorage so that script expressions can compute
 * strings, integers, booleans and IntVector2 values from game state: groups, pawns, items, the
 * world map, random numbers and localization. Each command is a lambda that receives a target and
 * an array of string arguments. Most arguments are first looked up as keys in ValuesStorage.Main
 * and fall back to their literal text when that lookup gives null or empty, a pattern shared
 * through GetArg_String and FormatArgs_String. Numeric arguments are usually tried as integer
 * literals first and then read as stored ints. Init must run on a storage before scripts call
 * these commands. Missing or too few arguments mostly yield an empty string, zero, false or a
 * default vector.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Refugees.Common.Types;
using Refugees.Game.Entities;
using Refugees.Util;

namespace Refugees.Game
{
    /// <summary>
    /// Static holder of the command registrations; the helpers below are shared by several of the
    /// lambdas that Init adds.
    /// </summary>
    public static class ValuesStorageCommands
    {
        private const string ARGUMENTS_EXCEPTION = "No arguments were passed for \"{0}\" vs command";
        private static Dictionary<string, int> idsPool = new Dictionary<string, int>();
        private static Dictionary<string, int> idsPoolOld = new Dictionary<string, int>();
        private static Dictionary<string, int> idsPoolOld2 = new Dictionary<string, int>();
        private static Dictionary<string, int> idsPool4 = new Dictionary<string, int>();

        /// <summary>
        /// Resolves one argument by reading it as a key from ValuesStorage.Main. When that gives
        /// null or empty, the argument text itself is used, so "grp_a" with no stored string stays
        /// "grp_a".
        /// </summary>
        private static string GetArg_String(string arg)
        {
            string value = ValuesStorage.Main.GetString(arg);
            if (string.IsNullOrEmpty(value))
            {
                value = arg;
            }
            return value;
        }

        /// <summary>
        /// Overwrites each element of the caller's array in place and returns that same array.
        /// Callers that ignore the return value still see the resolved values.
        /// </summary>
        private static string[] FormatArgs_String(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                args[i] = GetArg_String(args[i]);
            }
            return args;
        }

        /// <summary>
        /// The lambdas read through ValuesStorage.Main rather than through the storage passed here,
        /// so key lookups inside commands always go to Main.
        /// </summary>
        public static void Init(ValuesStorage storage)
        {
            //генерим cтроку: {key,...,key}
            storage.NewStringGetCommand("COPY_STRING_N_TIMES", (target, args) =>
            {
                // COPY_STRING_N_TIMES needs a string and a count; with fewer than two arguments it
                // returns an empty string.
                if (args == null || args.Length < 2)
                {
                    return string.Empty;
                }

                args = FormatArgs_String(args);
                string str = args[0];
                int n;
                // The count is tried as a literal integer first and only then read as a stored int
                // under that key.
                if (!int.TryParse(args[1], out n))
                {
                    n = ValuesStorage.Main.GetInt(args[1]);
                }

                // Builds "s,s,...,s" by appending the string and a comma n times, then trimming
                // trailing commas. For example, "a" with n = 3 gives "a,a,a", and n of zero or
                // less gives an empty string. TrimEnd also removes any trailing commas that belong
                // to the string itself.
                string result = string.Empty;
                for (int i = 0; i < n; i++)
                {
                    result += str + ',';
                }
                result = result.TrimEnd(',');
                return result;
            });

            //"GROUP_ATTR"
            storage.NewIntGetCommand("GROUP_ATTR", (target, args) =>
            {
                int val = 0;
                if (args == null || args.Length < 2)
                {
                    return val;
                }

                // An empty group key returns 0 before any lookup is made.
                if (string.IsNullOrEmpty(args[0]))
                {
                    return val;
                }

                // Same resolve-or-literal rule as GetArg_String, written inline.
                string group_id = ValuesStorage.Main.GetString(args[0]);
                if (string.IsNullOrEmpty(group_id))
                {
                    group_id = args[0];
                }

                PawnsGroup inst = EntityManager.GetInstance<PawnsGroup>(group_id);
                if (inst == null)
                {
                    return val;
                }

                // Attribute names are matched exactly. Any other name leaves 0. Currency and
                // energy are truncated by the int cast.
                switch (args[1])
                {
                    case "currency":
                        val = (int)inst.currency;
                        break;
                    
                    case "pawns":
                        val = inst.pawns.Count;
                        break;

                    case "energy":
                        val = (int)inst.energy;
                        break;
                }
                return val;
            });

            //"OPER"
            storage.NewIntGetCommand("OPER", (target, args) =>
            {
                int val = 0;
                // OPER expects first operand, operator name and second operand; with fewer it
                // returns 0.
                if (args == null || args.Length < 3)
                {
                    return val;
                }

                string first = args[0];
                string operName = args[1];
                string second = args[2];

                // Each operand is parsed as a literal int, or otherwise read as a stored int under
                // that key.
                int first_int;
                if (!int.TryParse(first, out first_int))
                {
                    first_int = ValuesStorage.Main.GetInt(first);
                }

                int second_int;
                if (!int.TryParse(second, out second_int))
                {
                    second_int = ValuesStorage.Main.GetInt(second);
                }

                // Unknown operator names return 0. Integer division and remainder truncate toward
                // zero, so "7","div","2" gives 3 and "7","mod","3" gives 1.
                switch (operName)
                {
                    case "add":
                        val = first_int + second_int;
                        break;

                    case "sub":
                        val = first_int - second_int;
                        break;

                    case "mult":
                        val = first_int * second_int;
                        break;

                    case "div":
                        val = first_int / second_int;
                        break;

                    case "mod":
                        val = first_int % second_int;
                        break;
                }
                return val;
            });

            //"DAY"
            storage.NewIntGetCommand("DAY", (target, args) =>
            {
                return RefugeesGame.GetCurrentDay();
            });

            //"RANDOM"
            storage.NewIntGetCommand("RANDOM", (target, args) =>
            {
                // With no arguments the range is 0 to int.MaxValue. One argument replaces only the
                // upper bound, and two replace both. Three or more arguments are ignored and the
                // defaults are used.
                int min = 0;
                int max = int.MaxValue;

                //проверка на наличие входных переменных
                if (args != null && args.Length > 0)
                {
                    //только максимальное
                    if (args.Length == 1)
                    {
                        if (!int.TryParse(args[0], out max))
                        {
                            max = ValuesStorage.Main.GetInt(args[0]);
                        }
                    }
                    //минимальное + максимальное
                    else if (args.Length == 2)
                    {
                        if (!int.TryParse(args[0], out min))
                        {
                            min = ValuesStorage.Main.GetInt(args[0]);
                        }
                        if (!int.TryParse(args[1], out max))
                        {
                            max = ValuesStorage.Main.GetInt(args[1]);
                        }
                    }
                }
                // How the bounds are treated, inclusive or exclusive, is left to Random.Range.
                return Refugees.Common.Random.Range(min, max);
            });

            //"LTEXT"
            storage.NewStringGetCommand("LTEXT", (target, args) =>
            {
                if (args == null || args.Length == 0)
                {
                    return string.Empty;
                }

                // The text key is resolved first, then wrapped in an LText and turned into a
                // string through its explicit conversion. Arguments after the first are resolved
                // but not used.
                args = FormatArgs_String(args);

                string txtStr = args[0];
                return (string)new LText(txtStr);
            });

            //"RANDOM_PAWN"
            storage.NewStringGetCommand("RANDOM_PAWN", (target, args) =>
            {
                if (args == null || args.Length == 0)
                {
                    return string.Empty;
                }

                // The group id is used literally here; it is not resolved through storage.
                string groupInstanceID = args[0];
                PawnsGroup grp = EntityManager.GetInstance<PawnsGroup>(groupInstanceID);
                // A missing group or a group with no pawns returns an empty string.
                if (grp == null || grp.pawns.Count == 0)
                {
                    return string.Empty;
                }

                Pawn pawn;
                if (args.Length > 1)
                {
                    // The excluded pawn id comes only from a storage lookup, with no literal
                    // fallback, so an unknown key gives an empty or null exclusion.
                    string exception = ValuesStorage.Main.GetString(args[1]);
                    // Checks first that at least one pawn differs from the excluded id, so the
                    // redraw loop below has a pawn it can stop on.
                    bool hasOther = false;
                    foreach (Pawn other in grp.pawns)
                    {
                        if (other.InstanceID != exception)
                        {
                            hasOther = true;
                            break;
                        }
                    }
                    if (!hasOther)
                    {
                        return string.Empty;
                    }
                    // Redraws until a pawn other than the excluded one comes up; a group with no
                    // such pawn returns an empty string above.
                    do
                    {
                        pawn = (Pawn)grp.pawns.GetRandom();
                    }
                    while (pawn.InstanceID == exception);
                }
                else
                {
                    // Without an exclusion argument a single random draw is used.
                    pawn = (Pawn)grp.pawns.GetRandom();
                }

                if (pawn == null)
                {
                    return string.Empty;
                }
                return pawn.InstanceID;
            });

            //"PAWN_SPRITE"
            storage.NewStringGetCommand("PAWN_SPRITE", (target, args) =>
            {
                if (args == null || args.Length == 0)
                {
                    return string.Empty;
                }

                // The pawn id is taken only from storage. A literal id that is not a stored key
                // resolves to empty and yields an empty result.
                string pawnInstanceID = ValuesStorage.Main.GetString(args[0]);
                if (string.IsNullOrEmpty(pawnInstanceID))
                {
                    return string.Empty;
                }
                Pawn pawn = EntityManager.GetInstance<Pawn>(pawnInstanceID);
                if (pawn == null)
                {
                    return string.Empty;
                }

                return pawn.sprite.spritePath;
            });

            //"GROUP_LOCATION"
            storage.NewIntVector2GetCommand("GROUP_LOCATION", (target, args) =>
            {
                if (args == null || args.Length == 0)
                {
                    return default(IntVector2);
                }

                // The group key is resolved through storage, falling back to the literal text, as
                // in GroupAttr.
                string groupInstanceID = ValuesStorage.Main.GetString(args[0]);
                if (string.IsNullOrEmpty(groupInstanceID))
                {
                    groupInstanceID = args[0];
                }

                PawnsGroup grp = EntityManager.GetInstance<PawnsGroup>(groupInstanceID);
                if (grp == null)
                {
                    return default(IntVector2);
                }
                // Returns the group's stored world location as is.
                return grp.woldLocation;
            });

            //"GROUP_PAWNS"
            storage.NewStringGetCommand("GROUP_PAWNS", (target, args) =>
            {
                if (args == null || args.Length == 0)
                {
                    return string.Empty;
                }

                args = FormatArgs_String(args);

                PawnsGroup grp = EntityManager.GetInstance<PawnsGroup>(args[0]);
                if (grp == null)
                {
                    return string.Empty;
                }

                // Joins the instance ids of all pawns in the group with commas. An empty group
                // gives an empty string.
                string str = string.Empty;
                foreach (Pawn pawn in grp.pawns)
                {
                    str += pawn.InstanceID + ",";
                }
                str = str.TrimEnd(',');
                return str;
            });

            //"RANDOMIVEC"
            storage.NewIntVector2GetCommand("RANDOMIVEC", (target, args) =>
            {
                if (args == null || args.Length == 0)
                {
                    return default(IntVector2);
                }

                // First pass: collects the positions to exclude and detects the event-point flag.
                List<IntVector2> excludedPositions = new List<IntVector2>();
                bool ignoreExcludedPoints = false;
                for (int i = 0; i < args.Length; i++) //do not check if args is null! 
                {
                    // This exact flag argument turns on the event-point filter applied after the
                    // candidates are built.
                    if (args[i] == "(ignore_event_points)")
                    {
                        ignoreExcludedPoints = true;
                        continue;
                    }

                    if (!args[i].Contains("(exc)"))
                    {
                        continue;
                    }

                    // Drops the first five characters, the length of "(exc)", and reads the rest
                    // as a stored vector key.
                    string exPosStr = args[i].Remove(0, 5);
                    IntVector2 exPos = ValuesStorage.Main.GetIntVector2(exPosStr);
                    excludedPositions.Add(exPos);
                }

                List<IntVector2> shoosenPositions = new List<IntVector2>();
                // Second pass: every argument is read as a stored vector. Results equal to an
                // excluded position are left out, and all others become candidates.
                for (int i = 0; i < args.Length; i++) // do not check if args is null! 
                {
                    IntVector2 pos = ValuesStorage.Main.GetIntVector2(args[i]);
                    if (excludedPositions.Contains(pos))
                    {
                        continue;
                    }
                    shoosenPositions.Add(pos);
                }

                // When the flag is set, candidates that have an event point in WorldPointsRule are
                // removed. The i-- after RemoveAt keeps the next element from being skipped when
                // the list shifts down.
                if (ignoreExcludedPoints)
                {
                    WorldPointsRule rule = RefugeesGame.GetRules().GetRule<WorldPointsRule>();
                    if (rule != null)
                    {
                        for (int i = 0; i < shoosenPositions.Count; i++)
                        {
                            EventPoint point = rule.GetPointAt(shoosenPositions[i]);
                            if (point != null)
                            {
                                shoosenPositions.RemoveAt(i--);
                            }
                        }
                    }
                }

                // The result is a random pick from the remaining candidates.
                return shoosenPositions.GetRandom();
            });

            //"RANDOM_LOCATION"
            storage.NewIntVector2GetCommand("RANDOM_LOCATION", (target, args) =>
            {
                // RANDOM_LOCATION needs a start key plus a minimum and maximum distance. Any
                // further arguments are positions to exclude, or the event-point flag.
                if (args == null || args.Length < 3)
                {
                    return default(IntVector2);
                }

                if (string.IsNullOrEmpty(args[0]))
                {
                    return default(IntVector2);
                }

                // The start is read only as a stored vector, with no literal parsing.
                IntVector2 startIVec = ValuesStorage.Main.GetIntVector2(args[0]);
                string minDistStr = ValuesStorage.Main.GetString(args[1]);
                if (string.IsNullOrEmpty(minDistStr))
                {
                    minDistStr = args[1];
                }

                // A distance that fails to parse leaves 0, so "x" for the minimum distance gives a
                // range starting at 0.
                int minDist;
                int.TryParse(minDistStr, out minDist);

                string maxDistStr = ValuesStorage.Main.GetString(args[2]);
                if (string.IsNullOrEmpty(maxDistStr))
                {
                    maxDistStr = args[2];
                }

                int maxDist;
                int.TryParse(maxDistStr, out maxDist);

                // Without a world or map there are no tiles to search, so the default vector is
                // returned.
                if (RefugeesGame.GetWorld() == null || RefugeesGame.GetWorld().map == null)
                {
                    return default(IntVector2);
                }

                // Candidates are the map tiles that LocationsUtility finds in the distance range
                // from the start.
                List<IntVector2> ret = LocationsUtility.FindAtDistance(startIVec, new Refugees.Common.Types.Range(minDist, maxDist), RefugeesGame.GetWorld().map.tiles, TILE_TYPE.NONE);

                // Arguments after the third are resolved and parsed with IntVector2.TryParse.
                // Those that do not parse are dropped silently.
                int exceptionsCount = args.Length - 3;
                List<IntVector2> exceptions = new List<IntVector2>();
                for (int i = 0; i < exceptionsCount; i++)
                {
                    string exp = ValuesStorage.Main.GetString(args[3 + i]);
                    if (string.IsNullOrEmpty(exp))
                    {
                        exp = args[3 + i];
                    }

                    IntVector2 pos;
                    if (IntVector2.TryParse(exp, out pos))
                    {
                        exceptions.Add(pos);
                    }
                }

                //проверка на то что локация не является ивент поинтом
                bool ignoreEventPoints = false;
                // The flag may appear anywhere in the argument list; the scan stops at the first
                // match.
                for (int i = 0; i < args.Length; i++) //do not check if args is null! 
                {
                    if (args[i] == "(ignore_event_points)")
                    {
                        ignoreEventPoints = true;
                        break;
                    }
                }

                // With the flag, every event point location in the world is added to the
                // exceptions.
                if (ignoreEventPoints)
                {
                    List<EventPoint> points = RefugeesGame.GetWorld().points.GetPoints();
                    for (int i = 0; i < points.Count; i++)
                    {
                        EventPoint curPoint = points[i];
                        exceptions.Add(curPoint.location);
                    }
                }

                // An empty candidate list returns the default vector before any random draw.
                if (ret == null || ret.Count == 0)
                {
                    return default(IntVector2);
                }

                // When every candidate is excluded, the default vector is returned here, so the
                // redraw loop below always has a valid pick.
                if (ret.TrueForAll(exceptions.Contains))
                {
                    return default(IntVector2);
                }

                IntVector2 val;
                // Redraws until the pick is not excluded; when every candidate in ret is
                // excluded, the default is returned above.
                do
                {
                    val = ret.GetRandom();
                }
                while (exceptions.Contains(val));

                RDEBUG.ASSERT(val == IntVector2.zero, "Coudn't find random location {0}", string.Join(",", args));
                return val;
            });

            //"JOIN_STRINGS"
            storage.NewStringGetCommand("JOIN_STRINGS", (target, args) =>
            {
                if (args == null || args.Length < 2)
                {
                    return string.Empty;
                }

                // The separator is used verbatim and is not resolved. Each later argument is
                // resolved with the literal fallback, so "-","a","b" gives "a-b" when neither key
                // is stored.
                string separator = args[0];
                string[] strings = new string[args.Length - 1];

                for (int i = 1; i < args.Length; i++)
                {
                    string str = ValuesStorage.Main.GetString(args[i]);
                    if (string.IsNullOrEmpty(str))
                    {
                        str = args[i];
                    }

                    strings[i - 1] = str;
                }
                return string.Join(separator, strings);
            });

            //"RANDOM_GROUP_ITEMS"
            storage.NewStringGetCommand("RANDOM_GROUP_ITEMS", (target, args) =>
            {
                if (args == null || args.Length < 3)
                {
                    return string.Empty;
                }

                // All arguments are resolved first, so the group id and both bounds can come from
                // storage.
                args = FormatArgs_String(args);

                PawnsGroup grp = EntityManager.GetInstance<PawnsGroup>(args[0]);
                Item[] items = grp.inventory.GetAllItems();

                // int.Parse throws FormatException when a resolved bound is not an integer.
                int min = int.Parse(args[1]);
                int max = int.Parse(args[2]);

                int count = grp.inventory.GetItemsAmount();

                // Clamps the bounds to the inventory size. With 4 items, min 2 and max 10 become
                // Range(2, 4). With min 6, both become 4.
                if (min >= count)
                {
                    min = count;
                    max = count;
                }
                else if (max > count)
                {
                    max = count;
                }

                int count_res = Refugees.Common.Random.Range(min, max);

                int j = 0;
                string[] res = new string[count_res];

                // Takes the first count_res items in inventory order, not a random selection.
                while (j < count_res)
                {
                    res[j] = items[j].InstanceID;
                    j++;
                }

                return string.Join(",", res);
            });

            //"GROUP_COUNT"
            storage.NewIntGetCommand("GROUP_COUNT", (target, args) =>
            {
                string groupInstanceID = ValuesStorage.Main.GetString(args[0]);
                if (string.IsNullOrEmpty(groupInstanceID))
                {
                    groupInstanceID = args[0];
                }

                // Returns the number of pawns in the group, or 0 when no group has that id.
                PawnsGroup grp = EntityManager.GetInstance<PawnsGroup>(groupInstanceID);
                if (grp == null)
                {
                    return 0;
                }
                return grp.pawns.Count;
            });

            //"ITEM_NAME"
            storage.NewStringGetCommand("ITEM_NAME", (target, args) =>
            {
                if (args == null || args.Length < 1)
                {
                    return string.Empty;
                }

                StringBuilder retBuf = new StringBuilder();
                args = FormatArgs_String(args);
                
                // Each resolved argument is read as an item id, and its localized name is appended
                // followed by ", ". The trailing comma and spaces are trimmed at the end.
                for (int i = 0; i < args.Length; i++)
                {
                    Item item = EntityManager.GetInstance<Item>(args[i]);
                    retBuf.Append(item.name.GetTextWithArgs());
                    retBuf.Append(", ");
                }

                string ret = retBuf.ToString();
                ret = ret.TrimEnd(',', ' ');
                return ret;
            });

            //"ITEM_NAMES_FROM_STRING"
            storage.NewStringGetCommand("ITEM_NAMES_FROM_STRING", (target, args) =>
            {
                if (args == null || args.Length < 1)
                {
                    return string.Empty;
                }

                // The first argument resolves to a comma-separated list of item ids, which is
                // split on commas with no trimming.
                string str = GetArg_String(args[0]);
                string[] strings = str.Split(',');

                for (int i = 0; i < strings.Length; i++)
                {
                    Item item = EntityManager.GetInstance<Item>(strings[i]);
                    // Ids with no matching item are kept as their raw text. "a,b", where only a
                    // exists, gives "<name of a>, b".
                    if (item == null)
                    {
                        continue;
                    }
                    strings[i] = item.name.GetTextWithArgs();
                }

                return string.Join(", ", strings);
            });

            //"ITEMS"
            storage.NewStringGetCommand("ITEMS", (target, args) =>
            {
                if (args == null || args.Length == 0)
                {
                    return string.Empty;
                }
                string itemId = ValuesStorage.Main.GetString(args[0]);
                if (string.IsNullOrEmpty(itemId))
                {
                    itemId = args[0];
                }

                int itemCount;
                // The count defaults to 1 when it is missing or is not a literal integer; it is
                // never read from storage.
                if (args.Length < 2 || !int.TryParse(args[1], out itemCount))
                {
                    itemCount = 1;
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(itemId);
                // Repeats the id with commas, so "knife",3 gives "knife,knife,knife". A count of 1
                // or less gives the id once.
                for (int i = 1; i < itemCount; i++)
                {
                    sb.AppendFormat(",{0}", itemId);
                }
                return sb.ToString();
            });

            //"RANDOM_ITEMS"
            storage.NewStringGetCommand("RANDOM_ITEMS", (target, args) =>
            {
                if (args == null || args.Length == 0)
                {
                    return string.Empty;
                }

                // The return value is not needed because FormatArgs_String resolves the array in
                // place.
                FormatArgs_String(args);
                StringBuilder strBuf = new StringBuilder();

                int min = 0;
                int max = 0;
                // Numeric arguments set the bounds and all other arguments are item ids. The first
                // nonzero number becomes max, and each later number overwrites min, so
                // "apple","5","2" gives max 5 and min 2.
                for (int i = 0; i < args.Length; i++)
                {
                    int num;
                    if (int.TryParse(args[i], out num))
                    {
                        if (max == 0)
                        {
                            max = num;
                        }
                        else
                        {
                            min = num;
                        }
                    }
                    else
                    {
                        string id = args[i];
                        // Trailing commas are stripped from each id before it is added, so ids
                        // taken from a comma list do not leave empty entries.
                        id = id.TrimEnd(',');
                        strBuf.Append(id);
                        strBuf.Append(',');
                    }
                }

                string[] ids = strBuf.ToString().TrimEnd(',').Split(',');

                // The number of items comes from Random.Range(min, max). With no numbers both
                // bounds stay 0.
                int count = Refugees.Common.Random.Range(min, max);
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < count; i++)
                {
                    // Each pick creates a new Item entity from a randomly chosen id, so the same
                    // id can repeat and every call adds new instances.
                    Item item = EntityManager.Instantiate<Item>(ids.GetRandom());
                    sb.Append(item.InstanceID);
                    sb.Append(',');
                }

                return sb.ToString().TrimEnd(',');
            });

            //"ITEMS_COUNT"
            storage.NewIntGetCommand("ITEMS_COUNT", (target, args) =>
            {
                if (args == null || args.Length < 1)
                {
                    return 0;
                }

                args = FormatArgs_String(args);
                PawnsGroup item_grp = EntityManager.GetInstance<PawnsGroup>(args[0]);
                if (item_grp == null)
                {
                    return 0;
                }

                int val = 0;
                // A second argument of "type_X" counts the items tagged X. Any other second
                // argument is passed to ItemsUtility.GetItems as a filter, and with no second
                // argument every item is counted.
                if (args.Length > 1)
                {
                    if (args[1].BeginsWith("type_"))
                    {
                        string tag = args[1].Remove(0, 5);
                        var instances = ItemsUtility.GetAllItemsOfType(item_grp.GetAllItems(false), (Tag)tag);
                        val = instances.Count;
                    }
                    else
                    {
                        var instances = ItemsUtility.GetItems(item_grp.GetAllItems(false), args[1]);
                        val = instances.Count;
                    }
                }
                else
                {
                    val = item_grp.GetAllItems(false).Count;
                }
                return val;
            });

            //"ITEMS_COUNT_FROM_STRING"
            storage.NewIntGetCommand("ITEMS_COUNT_FROM_STRING", (target, args) =>
            {
                if (args == null || args.Length < 1)
                {
                    return 0;
                }

                args = FormatArgs_String(args);
                // Counts the comma-separated entries of the resolved string. An empty string still
                // counts as 1, because Split returns one empty element.
                return args[0].Split(',').Length;
            });

            //"GROUP_ITEMS"
            storage.NewStringGetCommand("GROUP_ITEMS", (target, args) =>
            {
                if (args == null || args.Length < 1)
                {
                    return string.Empty;
                }

                args = FormatArgs_String(args);
                PawnsGroup grp = EntityManager.GetInstance<PawnsGroup>(args[0]);
                if (grp == null)
                {
                    return string.Empty;
                }

                StringBuilder sb = new StringBuilder();
                List<Item> items;

                // Selects the items with the same filter rules as ITEMS_COUNT: "type_X" for a tag,
                // any other value for GetItems, or everything when the second argument is absent.
                if (args.Length > 1 && args[1].BeginsWith("type_"))
                {
                    string tag = args[1].Remove(0, 5);
                    items = ItemsUtility.GetAllItemsOfType(grp.GetAllItems(false), (Tag)tag);
                }
                else if (args.Length > 1)
                {
                    items = ItemsUtility.GetItems(grp.GetAllItems(false), args[1]);
                }
                else
                {
                    items = grp.GetAllItems(false);
                }

                int count = 0;
                // An optional third argument limits how many ids are returned. It is a literal or
                // stored int, clamped to the list size, and without it all ids are returned.
                if (args.Length > 2)
                {
                    if (!int.TryParse(args[2], out count))
                    {
                        count = ValuesStorage.Main.GetInt(args[2]);
                    }

                    if (count > items.Count)
                    {
                        count = items.Count;
                    }
                }
                else
                {
                    count = items.Count;
                }

                // Joins the first count ids with commas, adding a separator before every id except
                // the first. A count of zero or less gives an empty string.
                for (int i = 0; i < count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(items[i].InstanceID);
                }

                return sb.ToString();
            });

            //"ITEM_PROP"
            storage.NewStringGetCommand("ITEM_PROP", (target, args) =>
            {
                if (args == null || args.Length < 2)
                {
                    RDEBUG.LOG("ITEM_PROP: not enough arguments. Example ITEM_PROP:item_id,property_id");
                    return string.Empty;
                }

                Item item = null;
                string itemId = string.Empty;
                // The item id is resolved through storage, falling back to the literal text. An id
                // that is still empty is logged and gives an empty result.
                itemId = ValuesStorage.Main.GetString(args[0]);
                if (string.IsNullOrEmpty(itemId))
                {
                    itemId = args[0];
                }

                if (string.IsNullOrEmpty(itemId))
                {
                    RDEBUG.LOG("ITEM_PROP: itemID is empty");
                    return string.Empty;
                }

                item = EntityManager.GetInstance<Item>(itemId);
                if (item == null)
                {
                    RDEBUG.LOG("ITEM_PROP: Coudn't get an item \"{0}\"", itemId);
                    return string.Empty;
                }

                // The property name is used literally. A missing property or a null value gives an
                // empty string; otherwise the value's ToString text is returned.
                Property p = item.properties.GetProperty(args[1]);
                if (p == null || p.value == null)
                {
                    return string.Empty;
                }
                return p.GetValue().ToString();
            });

            //"CURRENT_LOCALIZATION_ID"
            storage.NewStringGetCommand("CURRENT_LOCALIZATION_ID", (target, args) =>
            {
                // Returns an empty string when no localization is current.
                LocalizationData data = LocalizationManager.GetCurrent();
                if (data == null)
                {
                    return string.Empty;
                }
                return data.id;
            });

            //"IS_DEMO"
            storage.NewBoolGetCommand("IS_DEMO", (target, args) =>
            {
                // Always false, whatever arguments are passed.
                return false;
            });

            //"PAWNS_UNLOCKED"
            storage.NewIntGetCommand("PAWNS_UNLOCKED", (target, args) =>
            {
                // A null unlocked list counts as 0.
                if (PawnUnlockersManager.unlockedCharacters == null)
                {
                    return 0;
                }
                return PawnUnlockersManager.unlockedCharacters.Count;
            });

            //"ALL_PAWNS_UNLOCKED"
            storage.NewBoolGetCommand("ALL_PAWNS_UNLOCKED", (target, args) =>
            {
                if (PawnUnlockersManager.unlockedCharacters == null || PawnUnlockersManager.pawnsUnlockers == null)
                {
                    return false;
                }
                // Compares only the counts of unlocked characters and unlockers, not which entries
                // they hold.
                return PawnUnlockersManager.unlockedCharacters.Count == PawnUnlockersManager.pawnsUnlockers.Count;
            });

            //"GROUP_TOTAL_HEALTH"
            storage.NewIntGetCommand("GROUP_TOTAL_HEALTH", (target, args) =>
            {
                if (args == null || args.Length == 0)
                {
                    return 0;
                }

                args = FormatArgs_String(args);

                PawnsGroup grp = EntityManager.GetInstance<PawnsGroup>(args[0]);
                if (grp == null)
                {
                    return 0;
                }

                // Sums pawn health, converting each pawn's value to int before adding it.
                int totalHealth = 0;
                foreach (Pawn pawn in grp.pawns)
                {
                    totalHealth += (int)pawn.health;
                }

                return totalHealth;
            });

            //"ARE_WEAPONS_OF_TYPE"
            storage.NewBoolGetCommand("ARE_WEAPONS_OF_TYPE", (target, args) =>
            {
                if (args == null || args.Length < 1)
                {
                    return false;
                }

                args = FormatArgs_String(args);

                // The first argument resolves to a comma-separated list of weapon item ids.
                string[] weaponsIds = args[0].Split(',');
                if (weaponsIds.Length == 0)
                {
                    return false;
                }

                // The second argument must be a WEAPON_TYPE name. Enum.Parse throws
                // ArgumentException when it is not one.
                WEAPON_TYPE weaponType = (WEAPON_TYPE)Enum.Parse(typeof(WEAPON_TYPE), args[1]);
                // All ids must pass. An empty id, an unknown item, the default hands weapon, a
                // non-weapon item or a different weapon type returns false at once, and an empty
                // first argument splits to one empty id and so gives false.
                foreach (string weaponId in weaponsIds)
                {
                    if (string.IsNullOrEmpty(weaponId))
                    {
                        return false;
                    }

                    Item weapon = EntityManager.GetInstance<Item>(weaponId);
                    if (weapon == null)
                    {
                        return false;
                    }

                    if (weapon == DefaultWeapons.Hands)
                    {
                        return false;
                    }

                    if (weapon.itemType != TAGS.WEAPON)
                    {
                        return false;
                    }

                    WEAPON_TYPE weaponTypeCheck = weapon.properties.GetPropertyValue<WEAPON_TYPE>(PROPERTIES.WEAPON_TYPE_ID);
                    if (weaponTypeCheck != weaponType)
                    {
                        return false;
                    }
                }

                return true;
            });

            //"GROUP_WEAPON_EQUIPED"
            storage.NewBoolGetCommand("GROUP_WEAPON_EQUIPED", (target, args) =>
            {
                if (args == null || args.Length == 0)
                {
                    return false;
                }

                args = FormatArgs_String(args);

                PawnsGroup grp = EntityManager.GetInstance<PawnsGroup>(args[0]);
                if (grp == null)
                {
                    return false;
                }

                // The required number of armed pawns defaults to the whole group. A second
                // argument overrides it with a literal or stored int.
                int pawnsCount = grp.pawns.Count;
                if (args.Length > 1 && !int.TryParse(args[1], out pawnsCount))
                {
                    pawnsCount = ValuesStorage.Main.GetInt(args[1]);
                }

                // Asking for more armed pawns than the group has returns false.
                if (pawnsCount > grp.pawns.Count)
                {
                    return false;
                }

                int hasWeapon = 0;
                //подсчет количества пешек с оружием
                if (args.Length < 3)
                {
                    for (int i = 0; i < grp.pawns.Count; i++)
                    {
                        if (((Pawn)grp.pawns[i]).weapon != null)
                        {
                            hasWeapon++;
                        }
                    }
                }
                else
                {
                    WEAPON_TYPE type = (WEAPON_TYPE)Enum.Parse(typeof(WEAPON_TYPE), args[2]);
                    for (int i = 0; i < grp.pawns.Count; i++)
                    {
                        Pawn pawn = (Pawn)grp.pawns[i];
                        if (pawn.weapon != null && pawn.GetWeaponHelper().weaponType == type)
                        {
                            hasWeapon++;
                        }
                    }
                }
                // Requires an exact match, not a minimum. A group of 4 with 3 armed pawns passes
                // for a count of 3 but fails for 2.
                return hasWeapon == pawnsCount;
            });
        }
    }
}
