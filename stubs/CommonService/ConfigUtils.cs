// Stand-in for the maker's CommonService.Utils.Common.ConfigUtils: settings come from environment variables.
using System;

namespace CommonService.Utils.Common
{
    public static class ConfigUtils
    {
        /// <summary>The environment variable of that name, or "" when it is unset.</summary>
        public static string GetConfigValue(string key)
        {
            return Environment.GetEnvironmentVariable(key) ?? "";
        }
    }
}
