// Stand-in for Soomla's KeyValueStorage (Soomla core; the Soomla SDK is not here): text values by key, kept in a
// file in the data folder (Application.persistentDataPath), read and written on each call.
// Also holds Soomla.Levelup, a namespace the game names but calls nothing in.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Soomla
{
    public static class KeyValueStorage
    {
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "soomla_key_values.txt"); } }

        // null when the key has no value.
        public static string GetValue(string key)
        {
            string value;
            return DataFile.Load(FilePath).TryGetValue(key, out value) ? value : null;
        }

        public static void SetValue(string key, string val)
        {
            Dictionary<string, string> values = DataFile.Load(FilePath);
            values[key] = val;
            DataFile.Save(FilePath, values);
        }
    }
}

namespace Soomla.Levelup
{
    // Only so that the namespace exists for CaravanSoomla's using directive; the game calls nothing of LevelUp.
    public static class SoomlaLevelUp { }
}
