/*
 * Hosts the capture page and gives each instance its own WasapiCaptureViewModel as DataContext, so
 * its XAML bindings resolve against that model.
 */
using System.Windows;
using System.Windows.Controls;
using DazzleUI2.Demo.pages.WasapiCaptureDemo;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// HYLYPage.xaml 的交互逻辑
    /// </summary>
    public partial class HYLYPage
    {
        public HYLYPage()
        {
            InitializeComponent();
            DataContext = new WasapiCaptureViewModel();
        }
        
    }
}
