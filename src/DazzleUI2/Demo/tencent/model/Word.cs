using System;

namespace DazzleUI2.Demo.tencent.model
{
	/// <summary>
	/// Members are private, and Newtonsoft.Json fills only public members by default, so these keep
	/// their defaults.
	/// </summary>
	public class Word
	{
		String word { get; set; }
		int start_time { get; set; }
		int end_time { get; set; }
		int stable_flag { get; set; }
	}
}
