// Stand-in for the maker's CommonService.Utils.Common.JsonHelper: hands on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace CommonService.Utils.Common
{
    public static class JsonHelper
    {
        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
