using LitJson;

namespace QuavoTo
{
    /// <summary>
    /// JSONのユーティリティ（LitJson）
    /// </summary>
    public static class JsonHelper
    {
        public static string ToJson(object obj)
        {
            return JsonMapper.ToJson(obj);
        }

        public static JsonData FromJson(string json)
        {
            return JsonMapper.ToObject(json);
        }

        public static T FromJson<T>(string json)
        {
            return JsonMapper.ToObject<T>(json);
        }
    }
}
