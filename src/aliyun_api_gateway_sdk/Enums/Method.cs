/*
 * Seven request kinds pairing method with body type, numbered 0 (GET) to 6 (DELETE).
 */
namespace aliyun_api_gateway_sdk.Enums
{
    public enum Method
    {
        GET, POST_FORM, POST_STRING, POST_BYTES, PUT_STRING, PUT_BYTES, DELETE
    }
}
