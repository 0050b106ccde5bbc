/*
 * Names of standard HTTP headers as constants, spelled as they appear on the wire: Accept,
 * Content-MD5, Content-Type, User-Agent and Date.
 */
using System;

namespace aliyun_api_gateway_sdk.Constant
{
    public class HttpHeader
    {
        public const string HTTP_HEADER_ACCEPT = "Accept";
        public const string HTTP_HEADER_CONTENT_MD5 = "Content-MD5";
        public const string HTTP_HEADER_CONTENT_TYPE = "Content-Type";
        public const string HTTP_HEADER_USER_AGENT = "User-Agent";
        public const string HTTP_HEADER_DATE = "Date";
    }
}
