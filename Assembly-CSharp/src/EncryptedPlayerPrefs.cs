using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Integers kept in PlayerPrefs under a hashed key, with a check code tied to the key and the
/// device, so a value written into PlayerPrefs by hand is not taken.
/// </summary>
public static class EncryptedPlayerPrefs
{
    /// <summary>
    /// The stored value, or defaultValue when it is absent or its check code does not match.
    /// </summary>
    public static int GetInt(string key, int defaultValue)
    {
        string stored = PlayerPrefs.GetString(StorageKey(key));
        int separator = stored == null ? -1 : stored.IndexOf(':');
        if (separator <= 0)
            return defaultValue;

        string number = stored.Substring(0, separator);
        int value;
        if (!int.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value)
            || stored.Substring(separator + 1) != CheckCode(key, number))
            return defaultValue;
        return value;
    }

    public static void SetInt(string key, int value)
    {
        string number = value.ToString(CultureInfo.InvariantCulture);
        PlayerPrefs.SetString(StorageKey(key), number + ":" + CheckCode(key, number));
        PlayerPrefs.Save();
    }

    static string StorageKey(string key)
    {
        return "EPP." + Hash("key\n" + key);
    }

    static string CheckCode(string key, string number)
    {
        return Hash("value\n" + key + "\n" + number + "\n" + SystemInfo.deviceUniqueIdentifier);
    }

    static string Hash(string text)
    {
        using (var sha = SHA256.Create())
        {
            return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
        }
    }
}
