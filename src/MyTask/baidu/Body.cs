/*
 * JSON body for Baidu's create call (speech_url, format, pid, rate) and query call (task_ids).
 */
using System;

namespace MyTask.baidu
{
    class Body
    {
        public String speech_url { get; set; }

        public String format { get; set; }

        public int pid { get; set; }

        public int rate { get; set; }

        public String[] task_ids { get; set; }
    }
}
