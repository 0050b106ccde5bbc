/*
 * Top-level Json.NET target for a recognition reply, holding the code, message, session id and
 * nested Data. The parameterless constructor lets the deserializer create it.
 */
using Newtonsoft.Json.Linq;
using System;

namespace s2t_expert.model
{
    class ResponseData
    {
        /**
         * 服务错误code，“0”表示正常，其他表示异常
         */
        public int code { get; set; }
        /**
         * 服务器返回的文字描述信息
         */
        public String message { get; set; }
        /*
         * 此次会话的唯一标识
         */
        public String sid { get; set; }
        /**
         * 语音识别结果
         */
        public Data data { get; set; }

        public ResponseData()
        {

        }
    }
}
