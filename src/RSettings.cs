/*
 * Reads Unity Remote Settings values with local fallbacks for each key. The fallbacks live in
 * three dictionaries, one per value type; InitDefaults fills them the first time any getter calls
 * Initialize, and SetDefault adds to them. Each plain getter takes the fallback from whichever
 * dictionary holds the key, converting across types, and passes it to RemoteSettings, which
 * returns the fallback when no remote value exists. The indexed getters and GetStringsArray
 * instead treat a string setting as a space-separated list.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing.Security;

using ELBELIA;

public class RSettings
{
    /* Keys: */
    public const string LinkTerms    = "LinkTerms";
    public const string LinkPrivacy  = "LinkPrivacy";
    public const string LinkFacebook = "FacebookPage";
    /* Keys: end */

    static bool initialized = false;

    /// <summary>
    /// Bool defaults are stored in iDefault as 1 or 0, and double defaults are stored in fDefault
    /// narrowed to float.
    /// </summary>
    static Dictionary<string, int>    iDefault = new Dictionary<string, int>();
    static Dictionary<string, float>  fDefault = new Dictionary<string, float>();
    static Dictionary<string, string> sDefault = new Dictionary<string, string>();

    private static void InitDefaults()
    {
        // The flag is set before the SetDefault calls, so if one of them throws, later getters do
        // not retry.
        initialized = true;

        SetDefault(LinkTerms, "https://www.studio.example/tmp/privacy_and_terms/terms.html");
        SetDefault(LinkPrivacy, "https://www.studio.example/tmp/privacy_and_terms/privacy.html");

        SetDefault(LinkFacebook, "https://www.facebook.com/ExampleStudio/");
    }

    public static void Initialize()
    {
        if (!initialized)
            InitDefaults();
    }


    /// <summary>
    /// Each overload uses Dictionary.Add, so adding the same key twice to one dictionary throws,
    /// including a key that InitDefaults also adds. A key may still sit in two dictionaries, and
    /// each getter then picks one by its own order.
    /// </summary>
    public static void SetDefault(string key, int value)
    {
        iDefault.Add(key, value);
    }

    public static void SetDefault(string key, bool value)
    {
        iDefault.Add(key, value ? 1 : 0);
    }

    public static void SetDefault(string key, float value)
    {
        fDefault.Add(key, value);
    }

    public static void SetDefault(string key, double value)
    {
        fDefault.Add(key, (float)value);
    }

    public static void SetDefault(string key, string value)
    {
        sDefault.Add(key, value);
    }


    /// <summary>
    /// Fallbacks are taken in the order int, float, string. A string of true or yes (any case,
    /// trimmed) gives 1, other Boolean.TryParse results give 1 or 0, and anything else must be an
    /// integer or Int32.Parse throws: "no" throws, while "0" gives false. A float of 0.5 truncates
    /// to 0 and gives false.
    /// </summary>
    public static bool GetBool(string key)
    {
        Initialize();

        int df = 0;
        if (iDefault.ContainsKey(key))
        {
            df = iDefault[key];
        }
        else if (fDefault.ContainsKey(key))
        {
            df = (int)fDefault[key];
        }
        else if (sDefault.ContainsKey(key))
        {
            bool b = false;
            if (sDefault[key].ToLower().Trim().Equals("true") || sDefault[key].ToLower().Trim().Equals("yes"))
            {
                df = 1;
            }
            else if (Boolean.TryParse(sDefault[key], out b))
            {
                df = b ? 1 : 0;
            }
            else
            {
                df = Int32.Parse(sDefault[key]);
            }
        }

        return RemoteSettings.GetInt(key, df) != 0;
    }


    /// <summary>
    /// Float defaults truncate toward zero, so 2.9 gives 2; string defaults must parse as integers,
    /// and a key with no default falls back to 0.
    /// </summary>
    public static int GetInt(string key)
    {
        Initialize();

        int df = 0;
        if (iDefault.ContainsKey(key))
        {
            df = iDefault[key];
        }
        else if (fDefault.ContainsKey(key))
        {
            df = (int)fDefault[key];
        }
        else if (sDefault.ContainsKey(key))
        {
            df = Int32.Parse(sDefault[key]);
        }

        return RemoteSettings.GetInt(key, df);
    }

    /// <summary>
    /// Falls back only to a string default and returns the item at index among the space-separated
    /// values. With "5 10 20", index 7 gives 20 and -1 gives 5; with returnLastForIndexOut false,
    /// index 7 gives 0 but negative indexes still clamp to 5. Consecutive spaces produce empty
    /// items, which Int32.Parse rejects.
    /// </summary>
    public static int GetInt(string key, int index, bool returnLastForIndexOut = true)
    {
        Initialize();

        string df = sDefault.ContainsKey(key) ? sDefault[key] : string.Empty;
        string value = RemoteSettings.GetString(key, df);

        if (!string.IsNullOrEmpty(value))
        {
            string[] values = value.Split(' ');

            if (!returnLastForIndexOut)
            {
                if (index >= values.Length)
                    return 0;
            }

            index = Mathf.Clamp(index, 0, values.Length - 1);

            return Int32.Parse(values[index]);
        }

        return 0;
    }


    /// <summary>
    /// Fallbacks are taken in the order float, int, string, which swaps the first two compared with
    /// GetInt; string defaults are parsed with the current culture.
    /// </summary>
    public static float GetFloat(string key)
    {
        Initialize();

        float df = 0f;
        if (fDefault.ContainsKey(key))
        {
            df = fDefault[key];
        }
        else if (iDefault.ContainsKey(key))
        {
            df = iDefault[key];
        }
        else if (sDefault.ContainsKey(key))
        {
            df = Single.Parse(sDefault[key]);
        }

        return RemoteSettings.GetFloat(key, df);
    }

    /// <summary>
    /// Uses the same splitting and clamping as the indexed GetInt, but parses the chosen item as a
    /// float.
    /// </summary>
    public static float GetFloat(string key, int index, bool returnLastForIndexOut = true)
    {
        Initialize();

        string df = sDefault.ContainsKey(key) ? sDefault[key] : string.Empty;
        string value = RemoteSettings.GetString(key, df);

        if (!string.IsNullOrEmpty(value))
        {
            string[] values = value.Split(' ');

            if (!returnLastForIndexOut)
            {
                if (index >= values.Length)
                    return 0f;
            }

            index = Mathf.Clamp(index, 0, values.Length - 1);

            return Single.Parse(values[index]);
        }

        return 0f;
    }


    /// <summary>
    /// String defaults take precedence over int and float ones, which are converted with ToString.
    /// </summary>
    public static string GetString(string key)
    {
        Initialize();

        string df = string.Empty;
        if (sDefault.ContainsKey(key))
        {
            df = sDefault[key];
        }
        else if (iDefault.ContainsKey(key))
        {
            df = iDefault[key].ToString();
        }
        else if (fDefault.ContainsKey(key))
        {
            df = fDefault[key].ToString();
        }

        return RemoteSettings.GetString(key, df);
    }

    /// <summary>
    /// Uses the same selection as the indexed GetInt but returns the raw item; an empty value, or
    /// an index past the end with returnLastForIndexOut false, gives an empty string.
    /// </summary>
    public static string GetString(string key, int index, bool returnLastForIndexOut = true)
    {
        Initialize();

        string df = sDefault.ContainsKey(key) ? sDefault[key] : string.Empty;
        string value = RemoteSettings.GetString(key, df);

        if (!string.IsNullOrEmpty(value))
        {
            string[] values = value.Split(' ');

            if (!returnLastForIndexOut)
            {
                if (index >= values.Length)
                    return string.Empty;
            }

            index = Mathf.Clamp(index, 0, values.Length - 1);

            return values[index];
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns null rather than an empty array when both the remote value and its string default
    /// are empty or absent.
    /// </summary>
    public static string[] GetStringsArray(string key)
    {
        Initialize();

        string df = sDefault.ContainsKey(key) ? sDefault[key] : string.Empty;
        string value = RemoteSettings.GetString(key, df);

        if (!string.IsNullOrEmpty(value))
        {
            return value.Split(' ');
        }

        return null;
    }
}
