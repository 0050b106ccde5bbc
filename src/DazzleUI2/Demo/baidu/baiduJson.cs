/*
 * Property classes shaped for JSON replies: Result4Create holds the reply to creating a task, with
 * log and task ids, task status and an error code and message, and Result4Baidu holds a task's id,
 * status and Task_result. That Task_result carries the result strings plus Detailed_result
 * segments, each with begin and end times and its own strings.
 */
namespace DazzleUI2.Demo.baidu
{
    class Detailed_result {
        public int begin_time { get; set; }
        public int end_time { get; set; }
        public string corpus_no { get; set; }
        public string sn { get; set; }
        public string[] res { get; set; }
    }
    class Result4Baidu
    {
        public string task_id { get; set;}
        public string task_status { get; set;}
        public Task_result task_Result { get; set;}

    }

    class Result4Create
    {
        public long log_id { get; set; }
        public string task_id { get; set; }

        public string task_status { get; set; }
        public long error_code { get; set; }

        public string error_msg { get; set; }
    }
    class Task_result
    {
        public string corpus_no {get;set;}
        public string sn { get; set; }
        public string[] result { get; set; }
        public Detailed_result[] detailed_result { get; set; }
    }
}
