/*
 * Code-behind for the recordings view that only loads its XAML components.
 */
using System.Windows;
using System.Windows.Controls;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// RecordingsView.xaml 的交互逻辑
    /// </summary>
    public partial class RecordingsView : UserControl
    {
        public RecordingsView()
        {
            InitializeComponent();
        }
    }
}
