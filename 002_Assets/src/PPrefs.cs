/*
 * Passes each read and write straight to Unity's PlayerPrefs; the running games list reads its
 * replay toggle through GetInt("WatchReplay", 0).
 */
using UnityEngine;

/// <summary>The player's settings, kept on this machine through PlayerPrefs.</summary>
public static class PPrefs
{
    /// <summary>
    /// A key never set gives defaultValue, so the toggle shows off until 1 is stored.
    /// </summary>
    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
}
