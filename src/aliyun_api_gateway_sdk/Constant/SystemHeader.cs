/*
 * Names of the gateway's signature, signed-header list, timestamp, nonce, key and stage headers;
 * each begins with CA_HEADER_TO_SIGN_PREFIX_SYSTEM's "X-Ca-".
 */
namespace aliyun_api_gateway_sdk.Constant
{
    public class SystemHeader
    {
        public const string X_CA_SIGNATURE = "X-Ca-Signature";
        public const string X_CA_SIGNATURE_HEADERS = "X-Ca-Signature-Headers";
        public const string X_CA_TIMESTAMP = "X-Ca-Timestamp";
        public const string X_CA_NONCE = "X-Ca-Nonce";
        public const string X_CA_KEY = "X-Ca-Key";
        public const string X_CA_STAGE = "X-Ca-Stage";
    }
}
