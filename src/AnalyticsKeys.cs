/*
 * Holds analytics event names, parameter keys and parameter values as constants, and builds the
 * one-entry parameter dictionaries that AdsManager.TrackEvent accepts.
 */
using System.Collections.Generic;

/// <summary>
/// Event and parameter names sent to analytics.
/// </summary>
public class AnalyticsKeys
{
    public const string level_started = "level_started";
    public const string level_finished = "level_finished";
    public const string level_failed = "level_failed";
    public const string ammo_used = "ammo_used_";
    public const string continue_pressed = "continue_pressed";
    public const string continue_rejected = "continue_rejected";
    public const string shop_opened = "shop_opened";

    public const string parameter_key_level_id = "level_id";
    public const string parameter_key_type = "type";
    public const string parameter_type_video = "video";
    public const string parameter_type_gems = "gems";

    /// <summary>
    /// Builds a new dictionary on each call; Add throws on a null key.
    /// </summary>
    public static Dictionary<string, object> Parameters(string key, object value)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(key, value);
        return parameters;
    }
}
