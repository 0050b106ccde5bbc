/*
 * Json.NET target for the body of each audio-chunk POST. Property names match the reply's
 * snake_case fields, so they bind without attributes.
 */
using System;
using System.Collections.Generic;

namespace DazzleUI2.Demo.tencent.model
{
    class SpeechRecognitionResponse
    {
        public int code { get; set; }
        public String voice_id { get; set; }
        public String message { get; set; }
        public int seq{ get; set; }
        public int result_number { get; set; }

        public List<SpeechRecognitionResponseResult> result_list { get; set; }

        public int final { get; set; }
    }
}
