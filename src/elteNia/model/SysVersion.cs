/*
 * Plain data holder of four settable string properties: soft, version, url and remark.
 */
namespace elteNia.model
{
    class SysVersion
    {
        public string soft { get; set; }
        public string version { get; set; }
        public string url { get; set; }
        public string remark { get; set; }
    }
}
