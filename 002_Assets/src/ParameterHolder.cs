using System;
using System.IO;

using UnityEngine;

/// <summary>The client's settings, set on its scene object.</summary>
public class ParameterHolder : zfMonoBehaviourSingleton<ParameterHolder>
{
    /// <summary>Seconds of one UI movement; the animations are timed from it.</summary>
    public float GUIMovementDuration = 0.5f;

    /// <summary>Pixels a pointer moves before a drag starts.</summary>
    public float DragTriggerDist = 10f;

    /// <summary>True for the newer server, which sends games, statistics and turn steps as JSON strings.</summary>
    public bool IsddNetVNext;

    /// <summary>The game's prefix on the server.</summary>
    public string Prefix = "ins";

    /// <summary>The AI players' names, by difficulty, and the terms of their difficulties.</summary>
    public string[] AINames = new string[0];
    public string[] AIDifficulties = new string[0];

    public int DLCVersion;
    public int NewGamesVersion;
    public bool UseParentalLock;
    public bool ParentalLockOn;
    public Color BadgeActiveColor = Color.white;
    public Color BadgeInactiveColor = new Color(0.5f, 0.5f, 0.5f);

    [SerializeField] private bool debugBuild = true;

    /// <summary>While false, Db writes nothing to the console.</summary>
    public bool DebugBuild
    {
        get { return debugBuild; }
        set { debugBuild = value; }
    }

    /// <summary>When this client was built.</summary>
    public string BuildTime()
    {
        return File.GetLastWriteTimeUtc(typeof(ParameterHolder).Assembly.Location).ToString("yyyy-MM-dd HH:mm");
    }

    /// <summary>An AI player's name without the difficulty in brackets after it.</summary>
    public static string TrimAIName(string name)
    {
        int bracket = name.IndexOf('(');
        return (bracket < 0 ? name : name.Substring(0, bracket)).Trim();
    }
}
