// Stand-in for Soomla's KeyValueStorage: the values are kept in UnityEngine.PlayerPrefs under the prefix "soomla.kvs.", so they survive a restart.
using UnityEngine;

namespace Soomla
{
    public static class KeyValueStorage
    {
        const string Prefix = "soomla.kvs.";

        // Null when the key holds no value.
        public static string GetValue(string key)
        {
            string stored = Prefix + key;
            return PlayerPrefs.HasKey(stored) ? PlayerPrefs.GetString(stored, null) : null;
        }

        // A null value removes the key.
        public static void SetValue(string key, string val)
        {
            if (val == null)
            {
                DeleteKeyValue(key);
                return;
            }
            PlayerPrefs.SetString(Prefix + key, val);
        }

        public static void DeleteKeyValue(string key)
        {
            PlayerPrefs.DeleteKey(Prefix + key);
        }
    }
}
