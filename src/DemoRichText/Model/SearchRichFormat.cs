using System.Windows.Controls;

namespace DemoRichText.Model
{
    /// <summary>
    /// 查找
    /// </summary>
    public class SearchRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 查找
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            rtbInfo.Focus();
        }
    }
}
