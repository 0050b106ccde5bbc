/*
 * Json.NET target for the data object of a recognition reply: a status and one Result.
 */
using Newtonsoft.Json;

namespace s2t_expert.model
{
    class Data
    {
        public int status { get; set; }

        /**
         * 语音识别结果
         */
        public Result result { get; set; }

        public Data()
        {

        }
    }
}
