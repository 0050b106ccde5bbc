namespace DazzleUI2.Demo
{
    /// <summary>
    /// 讯飞转写结果中的一个分词；wordBg、wordEd 是相对句子开始的帧数（10 毫秒一帧），wp 为词性（n 普通词、s 语气词、p 标点）。
    /// </summary>
    internal class Participle
    {
        public int wordBg { get; set; }
        public int wordEd { get; set; }
        public string wordsName { get; set; }
        public string wc { get; set; }
        public string wp { get; set; }
    }
}
