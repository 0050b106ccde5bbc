/*
 * Opens a fixed web address through the shell when its hyperlink is clicked; with no try/catch
 * here, a failed launch propagates out of the click handler.
 */
using System.Diagnostics;
using System.Windows;


namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// HelpUserControl2.xaml 的交互逻辑
    /// </summary>
    public partial class HelpUserControl2
    {
        public HelpUserControl2()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://shop.example/");
        }
    }
}
