/*
 * One recognized segment in a response's result_list, with its text, timing and optional per-word
 * list. Names mirror the JSON fields for Json.NET.
 */
using System.Collections.Generic;

namespace DazzleUI2.Demo.tencent.model
{
    class SpeechRecognitionResponseResult
    {
        public int slice_type { get; set; }
        public int index { get; set; }
        public int start_time { get; set; }
        public int end_time { get; set; }
        public string voice_text_str { get; set; }

        public int word_size { get; set; }


        public List<Word> word_list{ get; set; }

    }
}
