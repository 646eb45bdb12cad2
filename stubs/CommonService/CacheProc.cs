// Stand-in for the maker's CommonService.Cache.CacheProc: an in-memory cache whose entries expire.
using System;
using System.Collections.Concurrent;

namespace CommonService.Cache
{
    public static class CacheProc
    {
        private static readonly ConcurrentDictionary<string, Tuple<object, DateTime>> entries =
            new ConcurrentDictionary<string, Tuple<object, DateTime>>();

        /// <summary>The value stored under name and keys, or default when none is stored or it has expired.</summary>
        public static T GetCache<T>(string name, string[] keys)
        {
            if (entries.TryGetValue(Key(name, keys), out var entry) && entry.Item2 > DateTime.UtcNow && entry.Item1 is T value)
            {
                return value;
            }
            return default(T);
        }

        /// <summary>Stores value under name and keys for the given number of seconds.</summary>
        public static void AddCache(string name, int seconds, object value, string[] keys)
        {
            entries[Key(name, keys)] = Tuple.Create(value, DateTime.UtcNow.AddSeconds(seconds));
        }

        private static string Key(string name, string[] keys)
        {
            return name + "|" + string.Join("|", keys);
        }
    }
}
