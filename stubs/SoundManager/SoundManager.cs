// Stand-in for Sound Manager (SoundManager): no audio device here, so an effect is written to the log.
using System;
using UnityEngine;

/// <summary>
/// Playing an effect writes "SFX &lt;clip name&gt;" with Debug.Log; nothing is written while effects are muted.
/// </summary>
public static class SoundManager
{
    static bool sfxMuted;

    public static void PlaySFX(AudioClip clip)
    {
        if (!sfxMuted)
            Debug.Log("SFX " + clip.name);
    }

    /// <summary>
    /// With no device the effect ends as soon as it is played, so runOnEnd (when given) runs at once.
    /// Looping, delay, volume, pitch, location and ducking have nothing to act on.
    /// </summary>
    public static void PlaySFX(AudioClip clip, bool looping, float delay, float volume, float pitch, Vector3 location, Action runOnEnd, SoundDuckingSetting duckingSetting)
    {
        PlaySFX(clip);
        if (runOnEnd != null)
            runOnEnd();
    }

    /// <summary>
    /// No music plays here; the request is written to the log.
    /// </summary>
    public static void MuteMusic(bool mute)
    {
        Debug.Log(mute ? "Music muted" : "Music on");
    }

    public static void MuteSFX(bool mute)
    {
        sfxMuted = mute;
    }
}

/// <summary>
/// A playing sound's connection; the project only declares fields of it.
/// </summary>
public class SoundConnection
{
}

public enum SoundDuckingSetting { DoNotDuck }
