/*
 * Turns a parameter map into a query string: a leading '?', then each pair with a non-blank value
 * URL-encoded as key=value, joined by '&'. Pairs appear in the map's enumeration order, so callers
 * needing sorted keys must pass them in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DazzleUI2.Demo.tencent.help
{
    class SignHelper
    {
        /**
    	 * 数组参数要按key排序
    	 * @param paramMap
    	 * @return
    	 */
        public static string createUrl(IDictionary<string, object> paramMap)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("?");
            foreach (var item in paramMap)
            {
                if (item.Value == null || String.IsNullOrWhiteSpace(item.Value.ToString()))
                {
                    //空对象不加入排序，
                }
                else
                {
                    builder.Append(WpfSplit.CommonTools.UrlEncode(item.Key));
                    builder.Append('=');
                    builder.Append(WpfSplit.CommonTools.UrlEncode(item.Value.ToString()));
                    builder.Append('&');
                }
            }
            // Removes the trailing '&'. Example: {a:1, b:""} builds "?a=1&" and returns "?a=1". If
            // the map is non-empty but every value is blank, this removes the '?' itself and the
            // result is an empty string.
            if (paramMap.Count() > 0)
            {
                builder.Length--;
            }
            return builder.ToString();
        }
    }
}
