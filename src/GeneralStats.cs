/*
 * Keeps game-wide settings as named string values in a Unity asset and reads them back as text,
 * int or float. Each getter takes the first StatsData whose Name matches. It falls back to the
 * given default when the name is missing or the text does not parse.
 */
using My_General;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

[CreateAssetMenu(fileName = "GeneralStats", menuName = "EpicBattleSim/GeneralStats", order = 1)]
public class GeneralStats : ScriptableObject
{
    public List<StatsData> Stats = new List<StatsData>();

    public string RetValue(string statName, string defaultValue = "")
    {
        int place = Stats.FindIndex((StatsData theStat) => { return theStat.Name == statName; });
        if (place != -1)
        {
            return Stats[place].Value;
        }

        return defaultValue;
    }

    /// <summary>
    /// A call with an int default, such as RetValueNum("x", 5), binds to this overload, while a
    /// float default such as 5f selects the float one.
    /// </summary>
    public int RetValueNum(string statName, int defaultValue = 0)
    {
        int place = Stats.FindIndex((StatsData theStat) => { return theStat.Name == statName; });
        if (place != -1)
        {
            int final = defaultValue;
            // int.TryParse here uses the current culture, whereas the float overload parses with
            // the invariant culture.
            if (int.TryParse(Stats[place].Value, out final))
                return final;
        }
        return defaultValue;
    }

    public float RetValueNum(string statName, float defaultValue = 0)
    {
        int place = Stats.FindIndex((StatsData theStat) => { return theStat.Name == statName; });
        if (place != -1)
        {
            float final = defaultValue;
            if (float.TryParse(Stats[place].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out final))
                return final;
        }
        return defaultValue;
    }
}

[Serializable]
public class StatsData
{
    public string Name = string.Empty;
    public string Value = string.Empty;
}
