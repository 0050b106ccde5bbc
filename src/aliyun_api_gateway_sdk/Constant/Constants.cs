/*
 * Shared literals for the API gateway client: signature algorithm name, text encoding, user agent,
 * line and field separators, a default timeout and the prefix of gateway system headers.
 */
namespace aliyun_api_gateway_sdk.Constant
{
    public class Constants
    {
        public const string HMAC_SHA256 = "HmacSHA256";
        public const string ENCODING = "UTF-8";

        public const string USER_AGENT = "demo/aliyun/net";
        public const string LF = "\n";
        public const string SPE1 = ",";
        public const string SPE2 = ":";
        public const int DEFAULT_TIMEOUT = 1000;

        public const string CA_HEADER_TO_SIGN_PREFIX_SYSTEM = "X-Ca-";
    }
}
