/*
 * Shows a new ZXJLPage as the window's whole content, replacing whatever the XAML set during
 * InitializeComponent.
 */
using System.Windows;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// HistoryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HistoryWindow
    {
        public HistoryWindow()
        {
            InitializeComponent();
            this.Content = new ZXJLPage();
        }  
    }
}
