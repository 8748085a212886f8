/*
 * Deep-copies an object by writing it to JSON with Newtonsoft.Json and reading it back into a new
 * instance.
 */
using System;

namespace MIROVIA
{
    /// <summary>
    /// 深拷贝
    /// </summary>
    class Helper
    {
        public static T Clone<T>(T source)
        {
            //判断T是否支持序列化
            if (!typeof(T).IsSerializable)
                throw new ArgumentException("不能序列化。", "source");

            // The IsSerializable check above runs first, so a non-serializable T throws even when
            // source is null.
            if (Object.ReferenceEquals(source, null))
                return default(T);

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(source);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }
    }
}
