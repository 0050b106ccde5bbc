using System;
using DazzleUI2.Demo.ifly.dto;

namespace DazzleUI2.Demo.util
{
    /// <summary>
    /// 一个待转写的文件：页面绑定它，也用 Json.NET 序列化它。
    /// </summary>
    public class VoiceFileInfo
    {
        /// <summary>
        /// Json.NET uses these property names as keys, so renaming one changes saved data.
        /// </summary>
        public string Path { get; set; }
        public string Name { get; set; }
        public TimeSpan Len { get; set; }
        public string Status { get; set; }
        public string tempPath { get; set; }
        public TimeSpan tempLen { get; set; }
        public string Taskid { get; set; }
        public string type { get; set; }
        public string operateTime { get; set; }
        public string appid { get; set; }
        public string secret_key { get; set; }
        public string LfasrType { get; set; }
        public string ossid { get; set; }
        public string lineData { get; set; }
        public S2TParam s2TParam { get; set; }
    }
}
