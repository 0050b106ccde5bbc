/*
 * One partial dictation result as read from JSON, plus getText, which turns it into a Text for
 * IFlyDecoder. getText joins ws[i].cw[0].w for every entry into one string. It copies sn, rg, pgs,
 * bg, ed, ls and vad across, so the decoder can place the text by sn or replace an earlier range.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Text;

namespace s2t_expert.model
{
    public class Result
    {
        public int bg { get; set; }
        /**
         * 识别结果文本的结束端点
         */
        public int ed { get; set; }
        /**
         * 为rpl时，此结果替换rg范围内的结果
         */
        public string pgs { get; set; }
        /**
         * 被替换结果的范围，格式为[s,e]
         */
        public int[] rg { get; set; }

        /**
         * 返回结果序号
         */
        public int sn { get; set; }
        /**
         * 听写语音识别结果
         */
        public Ws[] ws { get; set; }

        /**
         * 识别结果是否为当前音频流的尾包结果
         */
        public bool ls { get; set; }
        /**
         * 当前音频流的vad信息
         */
        public JObject vad { get; set; }

        /// <summary>
        /// Reads cw[0] of every ws entry, so each entry needs at least one cw element. A null ws
        /// array makes the foreach throw.
        /// </summary>
        public Text getText()
        {
            Text result = new Text();
            StringBuilder builder = new StringBuilder();
            foreach (Ws ws in ws)
            {
                builder.Append(ws.cw[0].w);
            }
            result.sn = this.sn;
            result.text = builder.ToString();
            result.sn = this.sn;
            result.rg = this.rg;
            result.pgs = this.pgs;
            result.bg = this.bg;
            result.ed = this.ed;
            result.ls = this.ls;
            result.vad = this.vad == null ? null : this.vad;
            return result;
        }
    }
}
