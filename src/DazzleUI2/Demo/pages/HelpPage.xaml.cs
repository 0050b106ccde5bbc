/*
 * Switches a help area between four panels that are created with the page and placed in the frame
 * panel on first load. Page_Loaded adds them, pins them to the top with a 50-unit top margin and
 * shows only the first. Each button handler then makes one panel visible and collapses the other
 * three, so exactly one shows at a time. Because later loads return early, the panel last chosen
 * stays shown when the page is loaded again.
 */
using System.Windows;
using System.Windows.Controls;


namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// HelpPage.xaml 的交互逻辑
    /// </summary>
    public partial class HelpPage
    {
        /// <summary>
        /// Field initializers build the panels once per page, so they and their visibility state
        /// last as long as the page does.
        /// </summary>
        HelpUserControl1 page1 = new HelpUserControl1();
        HelpUserControl2 page2 = new HelpUserControl2();
        /// <summary>
        /// page3 and page4 come from the control.help namespace; page3 is a separate type from
        /// page2 even though both are named HelpUserControl2.
        /// </summary>
        control.help.HelpUserControl2 page3 = new control.help.HelpUserControl2();
        control.help.HelpUserControl3 page4 = new control.help.HelpUserControl3();
        public HelpPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the page is shown again, and adding the same elements
            // twice would throw, since a WPF element can have only one parent.
            if(frame.Children.Count > 0)  // 加载change，如果里面有元素了就不要加载了
                return;
            frame.Children.Add(page1);
            frame.Children.Add(page2);
            frame.Children.Add(page3);
            frame.Children.Add(page4);
            page1.VerticalAlignment = VerticalAlignment.Top;
            page2.VerticalAlignment = VerticalAlignment.Top;
            page3.VerticalAlignment = VerticalAlignment.Top;
            page4.VerticalAlignment = VerticalAlignment.Top;
            page1.Margin = new Thickness(0,50,0,0);
            page2.Margin = new Thickness(0, 50, 0, 0);
            page3.Margin = new Thickness(0, 50, 0, 0);
            page4.Margin = new Thickness(0, 50, 0, 0);
            // Collapsed rather than Hidden means hidden panels take no layout space, so the
            // visible one sits at the top.
            page1.Visibility = Visibility.Visible;
            page2.Visibility = Visibility.Collapsed;
            page3.Visibility = Visibility.Collapsed;
            page4.Visibility = Visibility.Collapsed;

        }
        /// <summary>
        /// The handlers map in order to panels 1 through 4: helpBtn, contactBtn, zcxxBtn, jyyjBtn.
        /// </summary>
        private void helpBtn_Click(object sender, RoutedEventArgs e)
        {
            page1.Visibility = Visibility.Visible;
            page2.Visibility = Visibility.Collapsed;
            page3.Visibility = Visibility.Collapsed;
            page4.Visibility = Visibility.Collapsed;
        }

        private void contactBtn_Click(object sender, RoutedEventArgs e)
        {
            page1.Visibility = Visibility.Collapsed;
            page2.Visibility = Visibility.Visible;
            page3.Visibility = Visibility.Collapsed;
            page4.Visibility = Visibility.Collapsed;
        }

        private void zcxxBtn_Click(object sender, RoutedEventArgs e)
        {
            page1.Visibility = Visibility.Collapsed;
            page2.Visibility = Visibility.Collapsed;
            page3.Visibility = Visibility.Visible;
            page4.Visibility = Visibility.Collapsed;
        }

        private void jyyjBtn_Click(object sender, RoutedEventArgs e)
        {
            page1.Visibility = Visibility.Collapsed;
            page2.Visibility = Visibility.Collapsed;
            page3.Visibility = Visibility.Collapsed;
            page4.Visibility = Visibility.Visible;
        }

       
    }
}
