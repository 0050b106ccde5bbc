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
               // The file name is relative, so the launch depends on the working directory. Any
               // start failure is swallowed and the page still shows.
               zsProcess.StartInfo.FileName = "s2t_expert.exe";
                
                zsProcess.Start();
            }
            catch
            {

            }
        }
    }
}
