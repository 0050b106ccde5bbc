/*
 * Models the OCR payload as blocks of lines of words. IFlyOcrUtil.parse fills only dataStr and
 * leaves block unset.
 */
namespace DazzleUI2.Demo.ifly.ocr.model
{
    public class Data
    {
        public Block[] block { get; set; }
        /// <summary>
        /// 自己处理数据后的字符串
        /// </summary>
        public string dataStr { get; set; }
    }

    public class Block
    {
        public string type { get; set; }
        public Line[] line { get; set; }
    }

    public class Line
    {
        public float confidence { get; set; }
        public Word[] word { get; set; }
    }

    public class Word
    {
        public string content { get; set; }
    }
}
