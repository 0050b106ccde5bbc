/*
 * Tool page whose hyperlink handlers open fixed web addresses through the shell, which hands them
 * to the system's default handler; one handler is limited to registered installs.
 */
using System.Windows;
using System.Windows.Controls;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// ToolPage.xaml 的交互逻辑
    /// </summary>
    public partial class ToolPage : Page
    {
        public ToolPage()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://shop.example/item/1");
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://shop.example/item/2");
        }

        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://shop.example/item/3");
        }

        private void Hyperlink_Click_3(object sender, RoutedEventArgs e)
        {

        }

        private void taobaoH_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://shop.example");
        }

        private void guanwangH_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.vendor.example");
        }

        private void srfH_Click(object sender, RoutedEventArgs e)
        {
            // Unregistered installs get a notice instead of the link; the check uses the same
            // isRegistered setting as RealTimePage.
            if(!Properties.Settings.Default.isRegistered)
            {
                MessageBox.Show("注册后可见");
                return;
            }
            System.Diagnostics.Process.Start("http://www.downza.cn/soft/13588.html");
        }
    }
}
