using System.Collections.Generic;

/// <summary>
/// Plays the interface sounds; the names played are kept, newest last.
/// </summary>
public class AudioManager
{
    public readonly List<string> played = new List<string>();

    public void PlayPersistSoundWithName(string name, string name2, bool loop = false, bool persist = false)
    {
        played.Add(name);
    }

    public void PlayAndCacheSoundWithName(string name)
    {
        played.Add(name);
    }
}
