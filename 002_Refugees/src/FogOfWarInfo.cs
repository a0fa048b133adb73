/*
 * Keeps the list of fog-masked map locations and saves it as one flat comma-separated string under
 * the "maskedLocations" key, which OnDeserialize reads back two numbers at a time as x and y.
 */
using System.Collections.Generic;
using FastSerialization;
using Refugees.Common.Types;

public class FogOfWarInfo : IFSSerializable
{
    public List<IntVector2> maskedLocations;

    public FogOfWarInfo()
    {
        this.maskedLocations = new List<IntVector2>();
    }

    public void OnSerialize(SMAP map)
    {
        string saveString = string.Empty;

        foreach (IntVector2 location in this.maskedLocations)
        {
            // Each location adds two numbers and a comma, so locations (1,2) and (3,4) build
            // "1,2,3,4," before the trailing comma is trimmed.
            saveString += ((string.Format("{0},{1}", location.x, location.y))) + ',';
        }

        saveString = saveString.TrimEnd(',');
        map.Strings["maskedLocations"] = saveString;
    }

    public void OnDeserialize(SMAP map)
    {
        string savedString = map.Strings["maskedLocations"];

        // An empty saved string skips the block and leaves the current list as it was.
        if (!string.IsNullOrEmpty(savedString))
        {
            string[] split = savedString.Split(',');
            this.maskedLocations = new List<IntVector2>();

            for (int f = 0; f < split.Length;)
            {
                IntVector2 loc = new IntVector2();
                int v1 = int.Parse(split[f++]);
                int v2 = int.Parse(split[f++]);
                loc.x = v1;
                loc.y = v2;
                this.maskedLocations.Add(loc);
            }
        }
    }
}
