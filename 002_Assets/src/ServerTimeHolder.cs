using System;

/// <summary>
/// The server's clock: setting Time keeps its offset from this machine's clock, and Time reads
/// this machine's clock moved by that offset (UTC).
/// </summary>
public class ServerTimeHolder : zfMonoBehaviourSingleton<ServerTimeHolder>
{
    private TimeSpan offset;

    public DateTime Time
    {
        get { return DateTime.UtcNow + offset; }
        set { offset = value.ToUniversalTime() - DateTime.UtcNow; }
    }
}
