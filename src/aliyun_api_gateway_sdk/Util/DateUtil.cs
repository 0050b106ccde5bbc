/*
 * Formats DateTime values for request signing: Unix time as seconds or milliseconds, and ISO 8601
 * in UTC.
 */
using System;

namespace aliyun_api_gateway_sdk.Util
{
    public class DateUtil
    {
        /// <summary>
        /// Unix 时间：isSeconds 为 true 时是秒（讯飞的 ts），否则是毫秒。
        /// </summary>
        public static String ConvertDateTimeInt(DateTime time, bool isSeconds)
        {
            // Local times are converted to UTC first, so one instant gives one number in any time
            // zone.
            TimeSpan span = time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return isSeconds ? ((long)span.TotalSeconds).ToString() : ((long)span.TotalMilliseconds).ToString();
        }

        public static String FormatIso8601Date(DateTime date)
        {
            return date.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
        }
    }
}
