using System;
using System.Collections.Generic;

namespace DazzleUI2.Demo.tencent.service
{
    /// <summary>
    /// Recognition request parameters. The constructor sets defaults, and SpeechRecognitionRequest
    /// then resets timestamp, expired, nonce and voiceId.
    /// </summary>
    class AsrRequest
    {
		/**===============请求参数（必填）======================*/
		// 语音ID
		public String voiceId { get; set; }
		// 待签名字符串 strToBeEncoded = 请求类型 + 请求地址 + 请求参数
		public String strToBeEncoded { get; set; }
		// 音频切片长度
		public int cutLength { get; set; }
		
		/**================请求参数（非必填）=====================*/
		// 项目ID
		public int projectId { get; set; }
		// 子模块类型--【0：录音文件识别, 1：一句话识别(目前最大支持60s)】
		public int subServiceType { get; set; }
		// 引擎模型类型--【16k_zh：中文普通话通用】
		public String engineModelType { get; set; }
		// 热词表ID
		public String hotWordId { get; set; }
		// 识别结果返回形式--【0：一次性返回全部识别结果, 1：分片返回识别结果】
		public int resultTextFormat { get; set; }
		// 结果返回方式
		public int resType { get; set; }
		// 音频格式
		public int voiceFormat { get; set; }
		// 音频数据长度
		public int audioLength { get; set; }
		// 是否语音断句(VAD控制判断静音)---【0：默认不开启，1：表示开启】
		public int needVad { get; set; }
		// VAD静音判定时间(单位：ms)，当VAD开启时生效
		public int vadSilenceTime { get; set; }
		// 数据来源--【0：语音流】
		public int source { get; set; }
		// 时间戳信息
		public long timestamp { get; set; }
		// 签名过期时间-时间戳信息
		public long expired { get; set; }
		// 服务端响应超时
		public int timeout { get; set; }
		// 随机正整数信息
		public int nonce { get; set; }
		// 是否过滤脏词--【0：不过滤脏词；1：过滤脏词；2：将脏词替换为*】
		public int filterDirty { get; set; }
		// 是否进行语气词过滤--【0：不过滤；1：部分过滤；2：严格过滤】
		public int filterModal { get; set; }
		// 是否过滤标点符号
		public int filterPunc { get; set; }
		// 是否进行阿拉伯数字智能转换--【0：不转换，直接输出中文数字，1：根据场景智能转换为阿拉伯数字；】
		public int convertNumMode { get; set; }
		// 是否显示词级别时间戳--【0：不显示；1：显示，不包含标点时间戳，2：显示，包含标点时间戳】
		public int wordInfo { get; set; }
		/**
		 * 自定义荷载
		 * 说明：序列化对象后的 JSON 字符串，长度限制 4000 字节
		 */
		public IDictionary<string, object> ExtendsParam { get; set; }

		//connect 的 end 值（云端的请求没用）
		public int end { get; set; }
		//connect 的 seq 的值（云端的请求也没用）
		public int seq { get; set; }

		public AsrRequest()
		{
			// 默认值
			// engineModelType:	“16k_zh”
			// voiceFormat:	1
			// needVad:	1	将文本切为片段
			// source:	0	语音流模式
			this.projectId = 0;
			this.subServiceType = 1;
			this.resultTextFormat = 0;
			this.resType = 0;
			this.voiceFormat = 1;
			this.needVad = 1;
			this.source = 0;
			// Whole seconds since the Unix epoch in UTC. Convert.ToInt32 rounds the fraction to
			// the nearest integer, with halves going to even, rather than truncating.
			TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
			this.timestamp = Convert.ToInt32(ts.TotalSeconds);  
			// The signature expires one day later: 86400 = 24 × 60 × 60 seconds.
			this.expired = this.timestamp + 86400;
			this.timeout = 200;
			// new Random is seeded from the clock, so requests built in the same tick get the same
			// nonce. Next(1000, 99999) yields 1000 to 99998, since the upper bound is exclusive.
			Random rd = new Random();
			this.nonce = rd.Next(1000, 99999);
			this.cutLength = 3200;
			this.engineModelType = "16k_zh";



			this.vadSilenceTime = 1120;




		}


	}
}
