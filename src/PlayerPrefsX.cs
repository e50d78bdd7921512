using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Keeps the types PlayerPrefs lacks (bools, arrays, strings that must not be readable in the prefs
/// file) in PlayerPrefs. A missing array reads as an empty one.
/// </summary>
public static class PlayerPrefsX
{
	// The key and the vector only keep the stored text from being read in the prefs file.
	private static readonly byte[] EncryptionKey = SHA256.HashData(Encoding.UTF8.GetBytes("PlayerPrefsX.EncryptedString"));

	public static bool GetBool(string key, bool defaultValue = false)
	{
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static int[] GetIntArray(string key)
	{
		string joined = PlayerPrefs.GetString(key, string.Empty);
		return joined == string.Empty ? new int[0] : joined.Split(',').ParseToInts();
	}

	public static void SetIntArray(string key, int[] values)
	{
		PlayerPrefs.SetString(key, values.JoinWith(","));
	}

	public static string[] GetStringArray(string key)
	{
		string serialized = PlayerPrefs.GetString(key, string.Empty);
		return serialized == string.Empty ? new string[0] : JsonSerializer.Deserialize<string[]>(serialized);
	}

	public static void SetStringArray(string key, string[] values)
	{
		PlayerPrefs.SetString(key, JsonSerializer.Serialize(values));
	}

	public static string GetEncryptedString(string key, string defaultValue = "")
	{
		string stored = PlayerPrefs.GetString(key, string.Empty);
		if (stored == string.Empty)
		{
			return defaultValue;
		}
		byte[] data = Convert.FromBase64String(stored);
		using (Aes aes = Aes.Create())
		{
			aes.Key = EncryptionKey;
			return Encoding.UTF8.GetString(aes.DecryptCbc(data.Skip(16).ToArray(), data.Take(16).ToArray()));
		}
	}

	public static void SetEncryptedString(string key, string value)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = EncryptionKey;
			byte[] vector = RandomNumberGenerator.GetBytes(16);
			byte[] encrypted = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), vector);
			PlayerPrefs.SetString(key, Convert.ToBase64String(vector.Concat(encrypted).ToArray()));
		}
	}
}
