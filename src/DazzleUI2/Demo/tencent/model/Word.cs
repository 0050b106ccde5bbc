using System;

namespace DazzleUI2.Demo.tencent.model
{
	/// <summary>
	/// One word of a result segment's word_list, with its times.
	/// </summary>
	public class Word
	{
		public String word { get; set; }
		public int start_time { get; set; }
		public int end_time { get; set; }
		public int stable_flag { get; set; }
	}
}
