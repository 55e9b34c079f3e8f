using System.Collections.Generic;

/// <summary>
/// Plays the client's sounds by name. The engine stand-in has no audio, so a sound is only
/// recorded as playing until it is stopped.
/// </summary>
public class SoundManager : MonoBehaviourSingleton<SoundManager>
{
    private readonly HashSet<string> playing = new HashSet<string>();

    public bool GameMusicPlaying { get; private set; }

    private bool IsPlaying(string name)
    {
        return playing.Contains(name);
    }

    /// <summary>Plays the sound; a volume below zero keeps the sound's own volume.</summary>
    public void Play(string name, float volume = -1f)
    {
        playing.Add(name);
    }

    /// <summary>Plays the sound unless it is playing already.</summary>
    public void PlayIfDone(string name)
    {
        if (!IsPlaying(name))
        {
            Play(name);
        }
    }

    public void Stop(string name)
    {
        playing.Remove(name);
    }

    public void StopAllSounds()
    {
        playing.Clear();
    }

    public void StartPlayingGameMusic()
    {
        GameMusicPlaying = true;
    }

    public void StopPlayingGameMusic()
    {
        GameMusicPlaying = false;
    }

    /// <summary>While the credits show, their music plays in place of the theme.</summary>
    public void ToggleCreditsSound(bool credits)
    {
        if (credits)
        {
            Stop("Theme");
            Play("Credits");
        }
        else if (IsPlaying("Credits"))
        {
            Stop("Credits");
            Play("Theme");
        }
    }
}
