using System.IO;
using System.Windows;

namespace DazzleUI2.Demo
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The vendor site the pages link to (PersonPage adds "/notsupport.html" and "/110.html?code").
        /// </summary>
        public static string getMyWebsite()
        {
            return "http://www.vendor.example";
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // EditWindow.save2File, the JSZX and Person converters and WaveFormatUserControl write
            // into the relative folder temp without creating it.
            Directory.CreateDirectory("temp");
            base.OnStartup(e);
        }
    }
}
