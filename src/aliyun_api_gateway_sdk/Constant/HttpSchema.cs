/*
 * URL scheme prefixes, separator included, ready to prepend to a host.
 */
namespace aliyun_api_gateway_sdk.Constant
{
    public class HttpSchema
    {
        public const string HTTP = "http://";
        public const string HTTPS = "https://";
    }
}
