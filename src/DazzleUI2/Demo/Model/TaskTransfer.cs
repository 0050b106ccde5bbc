/*
 * One file's transcription task, serialized into new orders and parsed from status replies that
 * carry a result URL.
 */
namespace DazzleUI2.Demo.Model
{
    class TaskTransfer
    {
        public int seconds { get; set; }
        public string filename { get; set; }
        public string objectKey1 { get; set; }

        public string result { get; set; }
        public string status { get; set; }
    }
}
