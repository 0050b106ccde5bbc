namespace DazzleUI2.Demo.Model
{
    /// <summary>
    /// 实时转写结果中一句话的开始、结束时间和类型（0 最终结果，1 中间结果）。
    /// </summary>
    class St
    {
        public string bg { get; set; }
        public string ed { get; set; }
        public string type { get; set; }
    }
}
