using System;
using UnityEngine;

/// <summary>
/// Player settings kept in PlayerPrefs: energy with the real time it was saved, music and sound.
/// </summary>
public static class Settings
{
    private const string ENERGY_KEY = "Energy";
    private const string REAL_TIME_KEY = "EnergyRealTime";
    private const string MUSIC_KEY = "IsMusicOn";
    private const string SOUND_KEY = "IsSoundOn";

    public static float GetEnergy(float defaultValue)
    {
        return PlayerPrefs.GetFloat(ENERGY_KEY, defaultValue);
    }

    public static void SetEnergy(float value)
    {
        PlayerPrefs.SetFloat(ENERGY_KEY, value);
    }

    /// <summary>
    /// PlayerPrefs holds no long, so the UTC ticks are kept as a string. Never saved reads as the
    /// earliest time, so a first start has had all the time it needs to refill.
    /// </summary>
    public static DateTime GetRealTime()
    {
        long ticks;
        if (long.TryParse(PlayerPrefs.GetString(REAL_TIME_KEY), out ticks))
        {
            return new DateTime(ticks, DateTimeKind.Utc);
        }
        return DateTime.MinValue;
    }

    public static void SetRealTime(DateTime time)
    {
        PlayerPrefs.SetString(REAL_TIME_KEY, time.ToUniversalTime().Ticks.ToString());
    }

    // Music and sound are on until switched off.
    public static bool GetIsMusicOn()
    {
        return PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1;
    }

    public static void SetIsMusicOn(bool state)
    {
        PlayerPrefs.SetInt(MUSIC_KEY, state ? 1 : 0);
    }

    public static bool GetIsSoundOn()
    {
        return PlayerPrefs.GetInt(SOUND_KEY, 1) == 1;
    }

    public static void SetIsSoundOn(bool state)
    {
        PlayerPrefs.SetInt(SOUND_KEY, state ? 1 : 0);
    }
}
