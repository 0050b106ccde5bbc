using System.Windows;
using System.Diagnostics;

namespace DazzleUI2.Demo.pages
{
    public partial class ZhushouPage
    {
        public ZhushouPage()
        {
            InitializeComponent();
            
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Process zsProcess = new Process();
               // The file name is relative, so the launch depends on the working directory. A
               // start failure is reported in a message box and the page still shows.
               zsProcess.StartInfo.FileName = "s2t_expert.exe";
                
                zsProcess.Start();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("助手启动失败：" + ex.Message);
            }
        }
    }
}
