using System;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DemoRichText.Model
{
    /// <summary>
    /// 字号
    /// </summary>
    public class FontSizeRichFormat : BaseRichFormat
    {
        /// <summary>
        /// 设置字号: the size is the one EditWindow puts in the box's Tag.
        /// </summary>
        /// <param name="rtbInfo"></param>
        public override void SetFormat(RichTextBox rtbInfo)
        {
            try
            {
                if (rtbInfo.Tag == null)
                {
                    return;
                }
                double size = Convert.ToDouble(rtbInfo.Tag);
                rtbInfo.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, size);
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
            }
            finally
            {
                rtbInfo.Focus();
            }
        }
    }
}
