// Stands in for the anti-cheat toolkit's ObscuredPrefs; a plain stand-in: every call goes to PlayerPrefs unchanged, no encoding.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        // The key given to SetNewCryptoKey, kept as is; nothing is encoded with it here.
        public static string CryptoKey { get; private set; }

        public static void SetNewCryptoKey(string newKey) { CryptoKey = newKey; }

        public static int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);
        public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
        public static string GetString(string key, string defaultValue) => PlayerPrefs.GetString(key, defaultValue);
        public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);
        public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(key);
    }
}
