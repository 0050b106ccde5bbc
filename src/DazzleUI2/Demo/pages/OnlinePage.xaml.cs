/*
 * Code-behind for a WPF page. Its two action buttons broadcast an Int32 code on the shared
 * Messenger under the context "OnLined": translateBtn sends 1 and the other button sends 2.
 * Whatever is registered under that context decides what each code means. Two hyperlinks open
 * fixed web addresses in the default browser.
 */
using sing_broadcast;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// OnlinePage.xaml 的交互逻辑
    /// </summary>
    public partial class OnlinePage : Page
    {
        public OnlinePage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void RealPersonBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MachineBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// 启动翻译
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void translateBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only actions registered with Action<Int32> under an equal context string receive
            // this code, and they run before the click handler returns.
            Messenger.Default.Send<Int32>(1, "OnLined");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Same context as translateBtn_Click, so the same listeners get this; they tell the
            // two buttons apart only by the value 2.
            Messenger.Default.Send<Int32>(2, "OnLined");
        }

        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                // An exception from launching the browser is caught and dropped, so a failed
                // launch leaves the page unchanged.
                System.Diagnostics.Process.Start("https://item.taobao.com/item.htm?id=000000000000");
            }
            catch (Exception)
            {
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
          
            try
            {
                System.Diagnostics.Process.Start("http://www.vendor.example");
            }
            catch (Exception)
            {
            }
        }
    }
}
