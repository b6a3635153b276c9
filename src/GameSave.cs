/*
 * Offers typed save and load helpers over PlayerPrefs for the derived save classes. Each SaveValue
 * pairs with the LoadValue of the same type, and the two must use the same encoding. Ints and
 * bools go through SetInt, while strings, dates and lists go through SetString.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// A save kept as one PlayerPrefs key per field. Lists are stored as JSON arrays and dates as
/// ticks. LoadValue leaves the value as it is when the key is absent.
/// </summary>
public class GameSave : ScriptableObject
{
    protected void SaveValue(int value, string key)
    {
        PlayerPrefs.SetInt(key, value);
    }

    protected void SaveValue(bool value, string key)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    protected void SaveValue(string value, string key)
    {
        PlayerPrefs.SetString(key, value);
    }

    protected void SaveValue(DateTime value, string key)
    {
        // Ticks are written as a decimal string because PlayerPrefs keeps no 64-bit integer.
        PlayerPrefs.SetString(key, value.Ticks.ToString());
    }

    protected void SaveValue(List<string> value, string key)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(value));
    }

    protected void SaveValue(List<DateTime> value, string key)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(value.ConvertAll(d => d.Ticks)));
    }

    protected void LoadValue(ref int value, string key)
    {
        if (PlayerPrefs.HasKey(key)) value = PlayerPrefs.GetInt(key);
    }

    protected void LoadValue(ref bool value, string key)
    {
        // Any stored nonzero value reads back as true.
        if (PlayerPrefs.HasKey(key)) value = PlayerPrefs.GetInt(key) != 0;
    }

    protected void LoadValue(ref string value, string key)
    {
        if (PlayerPrefs.HasKey(key)) value = PlayerPrefs.GetString(key);
    }

    protected void LoadValue(ref DateTime value, string key)
    {
        // Only ticks are stored, so a loaded date's Kind is Unspecified whatever it was when
        // saved.
        if (PlayerPrefs.HasKey(key)) value = new DateTime(long.Parse(PlayerPrefs.GetString(key)));
    }

    protected void LoadValue(ref List<string> value, string key)
    {
        // The deserialized list replaces the caller's list object rather than filling it.
        if (PlayerPrefs.HasKey(key)) value = JsonSerializer.Deserialize<List<string>>(PlayerPrefs.GetString(key));
    }

    protected void LoadValue(ref List<DateTime> value, string key)
    {
        if (PlayerPrefs.HasKey(key)) value = JsonSerializer.Deserialize<List<long>>(PlayerPrefs.GetString(key)).ConvertAll(t => new DateTime(t));
    }
}
