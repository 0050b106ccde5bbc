/*
 * Common reply envelope: ok 0 means success, err_no gives the error, and data carries the payload
 * string.
 */
namespace DazzleUI2.Demo.ifly.dto
{
    class ApiResultDto
    {
        public int ok { get; set; }

        public int err_no { get; set; }
        public string failed { get; set; }
        public string data { get; set; }
    }
}
