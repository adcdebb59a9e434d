// Stand-in for the company library CommonService, which can't be had here: JSON, cell and log helpers.
using System;
using Newtonsoft.Json;

namespace CommonService.Utils.Common
{
    public static class JsonHelper
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    /// <summary>
    /// Reads a DataRow cell; null or DBNull gives null, 0 or default.
    /// </summary>
    public static class DbUtils
    {
        public static string GetString(object value)
        {
            return value == null || value is DBNull ? null : value.ToString();
        }

        public static int GetInt(object value)
        {
            return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
        }

        public static DateTime GetDateTime(object value)
        {
            return value == null || value is DBNull ? default(DateTime) : Convert.ToDateTime(value);
        }
    }

    public static class LogHelper
    {
        public static void Info(string message, string category)
        {
            Console.Error.WriteLine(message);
        }
    }
}
