/*
 * Shows the licence details on the help panel when it loads: the machine code, the saved
 * registration code, and the VIP type and end time returned by verifying that code. Any failure
 * while loading is swallowed, so the fields keep whatever they held before.
 */
using DazzleUI2.Demo.util;
using System;
using System.Windows;
using System.Windows.Controls;
using UIShell.WpfShellPlugin;
using elteNia.model;
using Newtonsoft.Json;
using DazzleUI2.Demo.Properties;

namespace DazzleUI2.Demo.control.help
{
    /// <summary>
    /// HelpUserControl2.xaml 的交互逻辑
    /// </summary>
    public partial class HelpUserControl2 : UserControl
    {
        public HelpUserControl2()
        {
            InitializeComponent();
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://shop.example/");
        }

        /// <summary>
        /// Fields are filled in order, so a failure part-way leaves the earlier fields set and the
        /// later ones unchanged.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string jiqimaStr = Util.OperateHttpWeb.getRegisterMachineCode();
                jiqima.Text = jiqimaStr;
                string zhucemaStr = Settings.Default.RegisterCode;
                zhucema.Text = zhucemaStr;
                string result = Util.OperateHttpWeb.Verification(zhucemaStr);
                // The verification reply is parsed from its first "{" onward, so any leading text
                // is skipped; with no brace, IndexOf gives -1, Substring throws, and the catch
                // leaves the type and end time empty.
                int index = result.IndexOf("{");
                Vip vipStr = JsonConvert.DeserializeObject<Vip>(result.Substring(index));
                leixing.Text = vipStr.type;
                shijian.Text = vipStr.endTime;
            }
            catch
            {
            }
        }
    }
}
