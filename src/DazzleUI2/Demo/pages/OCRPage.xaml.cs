/*
 * Lets a user pick image files, run text recognition on each one on a background thread, and write
 * the recognized text to output files, while a timer animates a four-step progress display.
 * chooseFileBtn_Click fills the shared _li collection and resets _status and _PassedTS.
 * translateBtn_Click checks the registration settings, disables the controls, starts a 100 ms
 * DispatcherTimer and runs forTranslate off the UI thread. forTranslate moves _status to S2Ting
 * and then S2Ted; ShowProgress and DoShowProgress read that status on each tick and redraw the bar
 * until S2Ted stops the timer.
 */
using DazzleUI2.Demo.ifly.ocr;
using DazzleUI2.Demo.ifly.ocr.model;
using DazzleUI2.Demo.util;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DazzleUI2.Demo.pages
{
    public partial class OCRPage : Page
    {

        /// <summary>
        /// Created anew by each translateBtn_Click and set to null when recognition finishes or
        /// fails, so readers must check for null before stopping it.
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Tick counter used by ShowProgress, cycling from 0 to 9; it is not reset between runs.
        /// </summary>
        private int times;

        /// <summary>
        /// Files of the current batch. The selection handler fills it, the grid is bound to it, and
        /// the background loop in forTranslate reads it and changes each item's Status.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<VoiceFileInfo> _li = new System.Collections.ObjectModel.ObservableCollection<VoiceFileInfo>();
        // 转写状态
        private S2TStatus _status = S2TStatus.LoadingFile;
        // 已经转写的时间
        private TimeSpan _PassedTS = TimeSpan.Zero;
        /// <summary>
        /// Set by PrintedtextBtn_Checked and HandwritingBtn_Checked. For any other value,
        /// forTranslateOne sends no request and parses an empty string.
        /// </summary>
        string ocrType = "Printedtext";
        /// <summary>
        /// "One" writes every result using the first image's path as the target, and "Multiple"
        /// writes each result using its own image's path.
        /// </summary>
        string saveType = "One";

       

        public OCRPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The checks run in this order: an empty list, an unregistered user with more than one
        /// file, and an unregistered user whose s2tNum is above 6. For example, after seven counted
        /// runs s2tNum is 7 and the run is refused.
        /// </summary>
        private void translateBtn_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (_li.Count < 1) { MessageBox.Show("请选择需要识别的文件"); return; }
            if (!(Demo.Properties.Settings.Default.isRegistered) & _li.Count() > 1) { MessageBox.Show("未注册版一次只能选择一个文件"); return; }
            if (!(Demo.Properties.Settings.Default.isRegistered) & Demo.Properties.Settings.Default.s2tNum > 6) { _li.Clear(); if (MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel).Equals(MessageBoxResult.OK)) { (Window.GetWindow(this) as MainWindow).Register(); } return; }
            
            
            if (Demo.Properties.Settings.Default.isRegistered)
            {
                // The response is only searched for substrings. It must contain "success", and a
                // match of "S2T在线" at any index above 0 stops the run.
                string vueri = Util.OperateHttpWeb.Verification(Demo.Properties.Settings.Default.RegisterCode);
                if (vueri.IndexOf("success") == -1) { MessageBox.Show("您已经退出登录，请重新注册"); return; }
                if (vueri.IndexOf("S2T在线") > 0) { MessageBox.Show("在线版只能使用在线转写功能"); return; }
            }
            // Every input is disabled so the list, ocrType and saveType cannot change while the
            // background loop reads them.
            chooseFileBtn.IsEnabled = false;
            translateBtn.IsEnabled = false;
            HandwritingBtn.IsEnabled = false;
            PrintedtextBtn.IsEnabled = false;
            OneBtn.IsEnabled = false;
            MultipleBtn.IsEnabled = false;
            msgTb.Visibility = Visibility.Visible;
            msgTb.Text = "...";
            progressGrid.Visibility = Visibility.Visible;

            // Ticks every 100 ms, so ShowProgress counts ten ticks as one second.
            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render);
            dispatcherTimer.Tick += new EventHandler(ShowProgress);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dispatcherTimer.IsEnabled = true;//是否启用DispatcherTimer
            dispatcherTimer.Start();

            // The delegate's BeginInvoke runs the lambda on a thread-pool thread, so every UI
            // access inside it goes through Dispatcher.
            new Action((() =>
            {
                try { forTranslate(); }
                catch (Exception ex)
                {
                    // On failure the timer is stopped and cleared. _status stays S2Ting, so the
                    // bar is not redrawn as finished and the remaining files are skipped.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                        MessageBox.Show("出错了。" + ex.Message);
                        return;
                    }), DispatcherPriority.SystemIdle);
                }

                // Queued after the error branch, this also runs after a failure. It re-enables the
                // controls and counts the attempt in s2tNum, which Save persists so the trial
                // limit holds across restarts.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    chooseFileBtn.IsEnabled = true;
                    translateBtn.IsEnabled = true;
                    HandwritingBtn.IsEnabled = true;
                    PrintedtextBtn.IsEnabled = true;
                    OneBtn.IsEnabled = true;
                    MultipleBtn.IsEnabled = true;
                    Demo.Properties.Settings.Default.s2tNum++;
                    Demo.Properties.Settings.Default.Save();
                    return;

                }), DispatcherPriority.SystemIdle);
            })).BeginInvoke(null, null);
        }

        /// <summary>
        /// Timer handler. Each tick that reaches 10 resets the count to 0, so elapsed time grows by
        /// 1 s per 10 ticks (1 s at a 100 ms interval), and only while loaded or
        /// recognizing.
        /// </summary>
        void ShowProgress(object sender, EventArgs e)
        {
            times++;

            if (times >= 10)
            {
                times = 0;
                if (_status == S2TStatus.Loaded || _status == S2TStatus.S2Ting)
                {
                    // forTranslate only ever sets S2Ting, so this counts whole seconds of
                    // recognition.
                    _PassedTS = _PassedTS.Add(TimeSpan.FromSeconds(1));
                }
            }
            // The redraw is queued at SystemIdle so it comes after other pending UI work. It
            // receives the tick count, which is then 0 through 9.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DoShowProgress(times);
                return;
            }), DispatcherPriority.SystemIdle);
        }


        /**
		 * 刷新进度条
		 */

        void DoShowProgress(int times)
        {
            // 已转写时间
            string timeMsg = string.Format("已经识别时间：{0}", _PassedTS.ToString("hh\\:mm\\:ss"));

            // The layout assumes a 600 px wide area with a 24 px inset on each side, hence the 48
            // subtracted. For example, in LoadingFile the background starts at 200 and is 352
            // wide, and the filled part is 152 wide.
            double width = 600.0;
            switch (_status)
            {
                // chooseFileBtn_Click calls this case directly with times 0. All four steps are
                // gray and the fill is empty.
                case S2TStatus.Init:
                    progressBgImg.Margin = new Thickness(24, 0, 0, 0);
                    progressBgImg.Width = width - 48;
                    progressImg.Width = 0;
                    num1Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/gray1.jpg", UriKind.Relative));
                    num2Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/gray2.jpg", UriKind.Relative));
                    num3Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/gray3.jpg", UriKind.Relative));
                    num4Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/gray4.jpg", UriKind.Relative));
                    break;
                case S2TStatus.ChangeFile:
                    progressBgImg.Margin = new Thickness(width / 3, 0, 0, 0);

                    progressBgImg.Width = width / 3 * 2 - 48;
                    progressImg.Width = width / 3 - 48;
                    // 正在加载文件
                    num1Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));

                    
                    break;
                // This case replaces the elapsed-time text with a loading message.
                case S2TStatus.LoadingFile:
                    timeMsg = "正在加载文件";
                    // 正在加载文件
                    progressBgImg.Margin = new Thickness(width / 3, 0, 0, 0);

                    progressBgImg.Width = width / 3 * 2 - 48;
                    progressImg.Width = width / 3 - 48;
                    // 正在加载文件
                    num1Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    break;

                case S2TStatus.Loaded:
                    // 已经加载文件
                    progressBgImg.Margin = new Thickness(width / 3, 0, 0, 0);

                    progressBgImg.Width = width / 3 * 2 - 48;
                    progressImg.Width = width / 3 - 48;
                    // 已经加载完成
                    num1Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    num2Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));

                    break;
                // The fill spans the whole width and steps 1 to 3 light up. The margin set after
                // the switch makes it move.
                case S2TStatus.S2Ting:
                    // 正在转写

                    progressBgImg.Width = 0.0;
                    progressImg.Width = width - 48;
                    num1Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    num2Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    num3Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));
                    break;
                case S2TStatus.S2Ted:

                    // 已经转写
                    progressBgImg.Width = 0.0;
                    progressImg.Width = width - 48;
                    num1Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    num2Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    num3Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));
                    num4Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/num/blue4.jpg", UriKind.Relative));
                    // Redraws are queued on every tick, so several can reach this case. The null
                    // check keeps a later one from stopping a timer that was already cleared.
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }
                    // The "c" format prints the elapsed time in constant form, so 65 seconds is
                    // shown as 00:01:05.
                    timeMsg = string.Format("识别完成  实际转写时间：{0}", _PassedTS.ToString("c"));
                    break;
            }

            msgTb.Text = timeMsg;
            // The bar shifts by 3 px per tick, from 24 to 51 as times goes from 0 to 9, and gives
            // a moving effect.
            progressImg.Margin = new Thickness(24 + times * 3, 0, 0, 0);
        }

        /// <summary>
        /// Runs on the worker thread and handles the files one after another. Refreshing the grid
        /// before and after each file makes its status text change from "识别中..." to "识别完成" on
        /// screen.
        /// </summary>
        void forTranslate()
        {
            _status = S2TStatus.S2Ting;
            foreach (VoiceFileInfo vfi in _li)
            {
                refreshDataGrid();
                forTranslateOne(vfi);
                refreshDataGrid();
            }
            _status = S2TStatus.S2Ted;
        }

        /// <summary>
        /// Posted at SystemIdle because the worker thread may not touch the grid directly.
        /// </summary>
        private void refreshDataGrid()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                dataGrid.Items.Refresh();
                return;
            }), DispatcherPriority.SystemIdle);
        }

        /// <summary>
        /// Sends the image path to the request class chosen by ocrType, parses the returned text
        /// with IFlyOcrUtil.parse, and writes d.dataStr as saveType directs.
        /// </summary>
        void forTranslateOne(VoiceFileInfo vfi)
        {
            vfi.Status = "识别中...";
            string result = string.Empty;
            if ("Printedtext".Equals(ocrType))
            {
                result = OcrGeneralRequest.Request(vfi.Path);
            }
            else if ("Handwriting".Equals(ocrType))
            {
                result = OcrHandwritingRequest.Request(vfi.Path);
            }
            
            Data d = IFlyOcrUtil.parse(result);

            if ("One".Equals(saveType))
            {
                // 第一个文件直接save
                if (vfi.Equals(_li.ElementAt(0)))
                {
                    UIShell.WpfShellPlugin.OperateSaveFile.save2File(_li.ElementAt(0).Path, d.dataStr);
                }
                else
                {
                    // 后面的文件，append
                    UIShell.WpfShellPlugin.OperateSaveFile.append2File(_li.ElementAt(0).Path, d.dataStr);
                }
            }
            else if ("Multiple".Equals(saveType))
            {
                UIShell.WpfShellPlugin.OperateSaveFile.save2File(vfi.Path, d.dataStr);
            }

            

            // This line is not reached if the request, the parse or the save throws. The exception
            // reaches the catch in translateBtn_Click.
            vfi.Status = "识别完成";
        }



        private void chooseFileBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
         
            string[] files = null;
            // A null result means the dialog was cancelled and nothing changes. More than 100
            // files are refused as a whole.
            files = WpfSplit.CommonTools.chooseFile("Image files|*.png;*.jpg;*.bmp");
            if (files == null) { return; }
            if (files.Length > 100) { MessageBox.Show("一次最大能选择100个文件"); return; }


            // These are the same trial limits as in translateBtn_Click, but here the current list
            // is cleared first.
            if (!(Demo.Properties.Settings.Default.isRegistered) & files.Count() > 1) { _li.Clear(); MessageBox.Show("未注册版一次只能选择一个文件"); return; }
            if (!(Demo.Properties.Settings.Default.isRegistered) & Demo.Properties.Settings.Default.s2tNum > 6) { _li.Clear(); if (MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel).Equals(MessageBoxResult.OK)) { (Window.GetWindow(this) as MainWindow).Register(); } return; }
            try
            {
                _li.Clear();
                foreach (var file in files)
                {
                    var fileInfo = new VoiceFileInfo();
                    fileInfo.Path = file;
                    fileInfo.Status = "新添加";
                    // If the path has no backslash, LastIndexOf returns -1 and the whole path
                    // becomes Name.
                    fileInfo.Name = fileInfo.Path.Substring(fileInfo.Path.LastIndexOf("\\") + 1);
                    fileInfo.tempPath = fileInfo.Path;
                    _li.Add(fileInfo);
                }
                // Resets the progress display to gray, zero elapsed time and a hidden bar, ready
                // for the next run.
                _status = S2TStatus.Init;
                _PassedTS = TimeSpan.Zero;
                DoShowProgress(0);
                progressGrid.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                // If building the list fails, the grid is not rebound and a help page is opened;
                // any error from opening it is ignored.
                MessageBox.Show($"Not a supported input file ({ex.Message})");
                try { System.Diagnostics.Process.Start("https://www.vendor.example/notsupport.html"); } catch (Exception) { }
                return;
            }

            // Clearing ItemsSource first forces the grid to rebind to the same collection
            // instance.
            dataGrid.ItemsSource = null;
            dataGrid.ItemsSource = _li;
        }


        /// <summary>
        /// Opens the folder of the first grid row, whatever row is selected.
        /// </summary>
        private void openFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataGrid.HasItems)
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(((VoiceFileInfo)dataGrid.Items.GetItemAt(0)).Path);
                    System.Diagnostics.Process.Start(fi.DirectoryName);
                }
                else
                {
                    MessageBox.Show("没有转写文件");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void playBtn_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {

                // With no selection, the first row is selected and used. On an empty grid vfi
                // stays null, and the exception from using it is only written to the console.
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }

                Process.Start(vfi.Path);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }


        private void openDocBtn_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {

                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }
                // The result document is expected next to the image, named by appending a fixed
                // suffix to the full image path.
                string docPath = vfi.Path + "-文稿-识别结果.doc";
                if (System.IO.File.Exists(docPath))
                {
                    Process.Start(docPath);
                }
                else
                {
                    MessageBox.Show("不存在该图片文件对应的识别结果");
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Uses the same first-row fallback as playBtn_Click, but checks for null explicitly and
        /// shows a message instead of failing.
        /// </summary>
        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }
                if (vfi == null)
                {
                    MessageBox.Show("没有录音文件");
                }
                else
                {
                    // The editor opens modally, so the page waits until it is closed.
                    EditWindow editWindow = new EditWindow(vfi);
                    editWindow.ShowDialog();
                }
            }
            catch (Exception)
            {

            }
        }


       

        /// <summary>
        /// The four checked handlers only store a string that forTranslateOne reads. The buttons
        /// are disabled during a run, so the value cannot change mid-batch.
        /// </summary>
        private void HandwritingBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ocrType = "Handwriting";
            }
            catch
            {
                // ignored
            }


        }
        private void PrintedtextBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ocrType = "Printedtext";
            }
            catch
            {
                // ignored
            }


        }
        /// <summary>
        /// Changes where forTranslateOne writes results, starting with the next run.
        /// </summary>
        private void MultipleBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                saveType = "Multiple";
            }
            catch
            {
                // ignored
            }


        }
        private void OneBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                saveType = "One";
            }
            catch
            {
                // ignored
            }


        }
    }
}
