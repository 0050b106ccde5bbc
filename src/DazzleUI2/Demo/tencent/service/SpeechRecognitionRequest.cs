/*
 * A recognition request that takes the engine model from its argument, "16k_zh" by default. Its
 * voiceId is the first 16 hex characters of a new GUID. Its timestamp, expired and nonce are
 * recomputed after the base constructor has set them.
 */
using System;

namespace DazzleUI2.Demo.tencent.service
{
	class SpeechRecognitionRequest : AsrRequest
	{
		public SpeechRecognitionRequest(string engineModelType = "16k_zh")
		{
			needVad = 1;
			TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
			this.timestamp = Convert.ToInt32(ts.TotalSeconds);
			this.expired = this.timestamp + 86400;
			Random rd = new Random();
			this.nonce = rd.Next(1000, 99999);
			this.voiceId = Guid.NewGuid().ToString("N").Substring(0, 16);
			this.engineModelType = engineModelType;
		}
	}
}
