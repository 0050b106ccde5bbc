/*
 * Content-Type values for form, stream, JSON, XML and text bodies, each a complete header value
 * ending in charset=utf-8 so it can be set as is.
 */
namespace aliyun_api_gateway_sdk.Constant
{
    public class ContentType
    {
        public const string CONTENT_TYPE_FORM = "application/x-www-form-urlencoded; charset=utf-8";
        public const string CONTENT_TYPE_STREAM = "application/octet-stream; charset=utf-8";
        public const string CONTENT_TYPE_JSON = "application/json; charset=utf-8";
        public const string CONTENT_TYPE_XML = "application/xml; charset=utf-8";
        public const string CONTENT_TYPE_TEXT = "application/text; charset=utf-8";
    }
}
