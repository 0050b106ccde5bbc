/*
 * Holds an HTTP outcome: numeric status, body on 200, and message; fields default to 0 or null.
 */
namespace DazzleUI2.Demo.alibaba.response
{
    class HttpResponse
    {
        public int status { get; set; }

        public string result { get; set; }

        public string message { get; set; }
    }
}
