/*
 * One entry of the sign route's JSON reply: the URL and Authorization value to use for the chunk
 * numbered seq.
 */
namespace DazzleUI2.Demo.tencent.model
{
    class SignTencent
    {
        public string url { get; set; }
        public int seq { get; set; }
        public int end { get; set; }

        public long timestamp { get; set; }

        public string sign { get; set; }
    }
}
