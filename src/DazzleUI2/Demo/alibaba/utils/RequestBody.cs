/*
 * Snake_case property class for a request body: an app key, an OSS link, a vocabulary id and a
 * list of validTime spans, each with begin time, end time and channel.
 */
using System.Collections.Generic;

namespace DazzleUI2.Demo.alibaba.utils
{
    class RequestBody
    {
        public string app_key { get; set; }
        public string oss_link { get; set; }

        public List<validTime> valid_times { get; set; }

        public class validTime{

            public int begin_time { get; set; }
            public int end_time { get; set; }
            public int channel_id { get; set; }

        }

        public string vocabulary_id { get; set; }
    }
}
