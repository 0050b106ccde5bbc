/*
 * Collects a contact string and free text from a rich text box and posts them as "tel" and
 * "content" to the /sysOther/advice path through ApiUtil.post. Both fields must be non-blank;
 * otherwise a prompt is shown and nothing is sent. Any exception is swallowed silently.
 */
using DazzleUI2.Demo.alibaba.api;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DazzleUI2.Demo.control.help
{
    /// <summary>
    /// HelpUserControl3.xaml 的交互逻辑
    /// </summary>
    public partial class HelpUserControl3 : UserControl
    {
        public HelpUserControl3()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The range spans the whole document; its text ends with a newline even when the
                // box looks empty, which IsNullOrWhiteSpace still treats as blank.
                TextRange textRange = new TextRange(content.Document.ContentStart, content.Document.ContentEnd);
                 if (string.IsNullOrWhiteSpace(tel.Text)) {
                    MessageBox.Show("请填写您的联系方式");
                    return;
                }
                if (string.IsNullOrWhiteSpace(textRange.Text))
                {
                    MessageBox.Show("请填写您的意见建议");
                    return;
                }
                var path = "/sysOther/advice";
                var querys = new Dictionary<string, string>();
                // Values are trimmed before sending; the blank checks above already ignore
                // surrounding whitespace.
                querys.Add("tel", tel.Text.Trim());
                 querys.Add("content", textRange.Text.Trim());
                ApiUtil.post(path, querys);
                MessageBox.Show("提交成功，感谢您的支持");
            }
            catch
            {
                
            }
        }
    }
}
