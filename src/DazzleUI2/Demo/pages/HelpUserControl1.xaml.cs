/*
 * Handles the links in a help panel. Three handlers open fixed web addresses through the shell
 * with Process.Start, and one copies a fixed number to the clipboard and then shows a
 * confirmation. Each of these handlers catches every exception, so a failed launch or clipboard
 * error leaves the panel unchanged with no message.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Diagnostics;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// HelpUserControl1.xaml 的交互逻辑
    /// </summary>
    public partial class HelpUserControl1
    {
        public HelpUserControl1()
        {
            InitializeComponent();
        }

        

        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passing a URL as the file name lets the shell's registered handler, usually the
                // default browser, open it.
                Process.Start("https://www.help-portal.example/helpS2t.html");
            }
            catch (Exception)
            {
               
            }
            
        }

        private void Hyperlink_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://www.help-portal.example/lessonS2t.html");
            }
            catch (Exception)
            {

                
            }
        }

        private void Hyperlink_Click_4(object sender, RoutedEventArgs e)
        {
            string url = @"https://shang.qq.com/wpa/qunwpa?idkey=YOUR_GROUP_IDKEY";
            try
            {
                Process.Start(url);
            }
            catch (Exception)
            {
               
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The confirmation box appears only if SetText succeeds; a clipboard failure jumps
                // straight to the catch.
                Clipboard.SetText("123456789");
                MessageBox.Show("群号码已复制");
            }
            catch (Exception)
            {

            }
        }
    }

}
