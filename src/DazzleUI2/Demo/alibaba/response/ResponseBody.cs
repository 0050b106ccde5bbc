/*
 * Snake_case property classes shaped for a JSON body: ResponseBody holds an id, a status, a
 * duration, a callback flag and a list of Part entries, each giving a time span, a channel, text
 * and speech measures.
 */
using System.Collections.Generic;

namespace DazzleUI2.Demo.alibaba.response
{
    class Part
    {
        public int begin_time { get; set; }
        public int end_time { get; set; }
        public int channel_id { get; set; }

        public float emotion_value { get; set; }
        public int silence_duration { get; set; }
        public int speech_rate { get; set; }

        public string text { get; set; }
    }
    class ResponseBody
    {
        public int biz_duration { get; set; }
        public bool enable_callback { get; set; }
        public string id { get; set; }

        public List<Part> result { get; set; }

        public string status { get; set; }

    }
}
