/*
 * Turns a batch of chosen audio or video files into transcripts through a remote service, showing
 * each file's status in a grid and the run's stage in a progress bar. Choosing files fills _li
 * with one VoiceFileInfo per path and checks the summed duration against the account's remaining
 * seconds. Starting a run calls TransferFormat, SendS2t and GetResult in that order on a
 * background thread. Each step sets Status strings on the files, and the next step tests them. The
 * shared _status field both keeps the polling loop going and picks the stage that DoShowProgress
 * draws, while a 100 ms DispatcherTimer advances the elapsed time.
 */
using DazzleUI2.Demo.alibaba.api;
using DazzleUI2.Demo.ifly;
using DazzleUI2.Demo.ifly.dto;
using DazzleUI2.Demo.log;
using DazzleUI2.Demo.util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Text;
using Util;
using UIShell.WpfShellPlugin;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// JSZXPage.xaml 的交互逻辑
    /// </summary>
    public partial class JSZXPage : Page
    {
        /// <summary>
        /// Files of the current batch, bound directly as the grid's DataContext, so the background
        /// steps change the same objects the grid shows. A successful choose clears and refills it,
        /// and the trial-limit paths clear it.
        /// </summary>
        private List<VoiceFileInfo> _li = new List<VoiceFileInfo>();
        /// <summary>
        /// Written by the background worker and read on the UI thread by DoShowProgress. GetResult
        /// keeps looping while it equals S2Ting.
        /// </summary>
        private S2TStatus _status = S2TStatus.LoadingFile;
        /// <summary>
        /// First accumulates the summed durations of the chosen files. After the balance check it
        /// is replaced by a fifth of that total, which is the estimate shown as expected time.
        /// </summary>
        private TimeSpan _needTS = TimeSpan.Zero;
        /// <summary>
        /// Elapsed run time shown in the progress text. It is reset on each choose and grows by one
        /// second every ten timer ticks.
        /// </summary>
        private TimeSpan _PassedTS = TimeSpan.Zero;
        /// <summary>
        /// Options read from the controls when a run starts. The same object is assigned to every
        /// file sent in a run, and its fields are overwritten when the next run starts.
        /// </summary>
        private S2TParam _s2TParam = new S2TParam();

        public JSZXPage()
        {
            // Restores the option checkboxes from saved user settings. A blank saved keyword
            // string leaves the keyword box as the XAML defines it.
            this.InitializeComponent();
            this.retentiveModalWordsCheckBox.IsChecked = Properties.Settings.Default.retentiveModalWords;
            this.distinguishSpeakerCheckBox.IsChecked = Properties.Settings.Default.distinguishSpeaker;
            this.srtCheckBox.IsChecked = Properties.Settings.Default.hasParticiple;
            if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.keywords))
            {
                this.keywordsTextBox.Text = Properties.Settings.Default.keywords;
            }
        }

        /// <summary>
        /// Created anew for each run in translateBtn_Click and set to null once stopped. The null
        /// checks elsewhere rely on that, since up to three places may try to stop it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer;

        private void setBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the settings panel between shown and collapsed.
            if (this.megrid.Visibility == Visibility.Visible)
            {
                this.megrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.megrid.Visibility = Visibility.Visible;
            }
        }

        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {
            // An unchecked or indeterminate checkbox is stored as false, because only true
            // compares equal. Save writes all four values together.
            Properties.Settings.Default.retentiveModalWords = this.retentiveModalWordsCheckBox.IsChecked == true;
            Properties.Settings.Default.distinguishSpeaker = this.distinguishSpeakerCheckBox.IsChecked == true;
            Properties.Settings.Default.hasParticiple = this.srtCheckBox.IsChecked == true;
            Properties.Settings.Default.keywords = this.keywordsTextBox.Text;
            Properties.Settings.Default.Save();
            MessageBox.Show("保存成功");
        }

        /// <summary>
        /// Validates a new selection against count and trial limits, builds one VoiceFileInfo per
        /// path with its duration, and checks the total against the remaining balance before
        /// binding the list.
        /// </summary>
        private void chooseFileBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                chooseFileBtn.IsEnabled = true;
                translateBtn.IsEnabled = true;
                // A null result returns at once, leaving the previous list and grid as they were.
                string[] fileS = WpfSplit.CommonTools.chooseFile(null);
                if (fileS == null)
                {
                    return;
                }
                else if (fileS.Length > 100)
                {
                    MessageBox.Show("一次最大能选择100个文件");
                    return;

                }
                else if (!Properties.Settings.Default.isRegistered && fileS.Count() > 1)
                {
                    this._li.Clear();
                    MessageBox.Show("未注册版一次只能选择一个文件");
                    return;

                }
                else if (!Properties.Settings.Default.isRegistered && Properties.Settings.Default.s2tNum > 6)
                {
                    this._li.Clear();
                    if (MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel).Equals(MessageBoxResult.OK))
                    {
                        // The hosting window is looked up from this page and cast to MainWindow to
                        // open registration.
                        MainWindow mainW = Window.GetWindow(this) as MainWindow;
                        mainW.Register();
                    }
                    return;
                }
                // The list and the duration total are reset only after every limit check passed.
                this._li.Clear();
                _needTS = TimeSpan.Zero;
                foreach (String tmp in fileS)
                {
                    VoiceFileInfo vfi = new VoiceFileInfo();
                    vfi.Path = tmp;
                    vfi.type = "在线转写";
                    vfi.Status = "新添加";
                    // Duration comes from FFmpegUtil probing the file. An exception anywhere in
                    // this loop lands in the catch below, which reports an unsupported input.
                    vfi.Len = FFmpegUtil.GetVideoDuration(tmp);
                    // Name is the text after the last backslash, so "D:\\rec\\a.mp3" gives
                    // "a.mp3". A path without a backslash keeps its whole text, because
                    // LastIndexOf returns -1 and Substring starts at 0.
                    vfi.Name = vfi.Path.Substring(vfi.Path.LastIndexOf("\\") + 1);
                    // tempPath and tempLen start equal to the original. TransferFormat may later
                    // point tempPath at a converted copy.
                    vfi.tempPath = vfi.Path;
                    vfi.tempLen = vfi.Len;
                    this._li.Add(vfi);
                    this._needTS = this._needTS.Add(vfi.Len);
                }
                // The full summed duration is checked here. On failure _li stays filled but is not
                // bound to the grid, and the start button is disabled.
                if (!IsHaveEnoughTime(this._needTS))
                {
                    chooseFileBtn.IsEnabled = true;
                    translateBtn.IsEnabled = false;
                    MessageBox.Show("剩余时长不足，请先充值");
                    return;
                }
                dataGrid.DataContext = null;
                dataGrid.DataContext = this._li;
                // _seconds keeps the full total truncated to whole seconds. For example, files of
                // 30 and 45 minutes give 4500 here, and the next line makes the shown estimate 900
                // s, which is 00:15:00.
                _seconds = (int)this._needTS.TotalSeconds;
                this._needTS = TimeSpan.FromSeconds(this._needTS.TotalSeconds / 5);
                _status = S2TStatus.Init;
                this._PassedTS = TimeSpan.Zero;
                // Draws the Init stage, graying all four step images, before the progress panel is
                // hidden until a run starts.
                DoShowProgress(0);
                this.progressGrid.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // Any failure while reading the selection is shown as an unsupported file, and a
                // help page is opened in the default browser. A failure to launch it is ignored.
                MessageBox.Show(string.Format("Not a supported input file ({0})",ex.Message));
                try
                {
                    System.Diagnostics.Process.Start("https://www.vendor.example/notsupport.html");
                }
                catch (Exception)
                {
                }
            }
        }
        int _seconds = 0;
        /// <summary>
        /// Counts 100 ms timer ticks within the current second. ShowProgress keeps it between 0 and
        /// 9 after each tick, and DoShowProgress uses it to offset the bar.
        /// </summary>
        private int times = 0;
        /// <summary>
        /// Starts a run. It repeats the count and trial checks, disables both buttons, starts the
        /// progress timer, takes the options from the controls, then runs the pipeline in the
        /// background.
        /// </summary>
        private void translateBtn_Click(object sender, RoutedEventArgs e)
        {
            // Rejecting an empty list first means the background steps never start without files.
            if (this._li.Count < 1)
            {
                MessageBox.Show("请选择需要转写的文件");
                return;
            }
            else if (!Properties.Settings.Default.isRegistered && this._li.Count() > 1)
            {
                MessageBox.Show("未注册版一次只能选择一个文件");
                return;

            }
            else if (!Properties.Settings.Default.isRegistered && Properties.Settings.Default.s2tNum > 6)
            {
                this._li.Clear();
                if (MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel).Equals(MessageBoxResult.OK))
                {
                    MainWindow mainW = Window.GetWindow(this) as MainWindow;
                    mainW.Register();
                }
                return;
            }
            this.chooseFileBtn.IsEnabled = false;
            this.translateBtn.IsEnabled = false;
            this.progressGrid.Visibility = Visibility.Visible; 
            // Render priority and a 100 ms interval give ten ticks per second to ShowProgress.
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Render);
            dispatcherTimer.Tick += ShowProgress;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dispatcherTimer.IsEnabled = true;
            dispatcherTimer.Start();


            _s2TParam.RetentiveModalWords = this.retentiveModalWordsCheckBox.IsChecked == true;
            _s2TParam.DistinguishSpeaker = this.distinguishSpeakerCheckBox.IsChecked == true;
            _s2TParam.Keywords = this.keywordsTextBox.Text;
            _s2TParam.HasParticiple = this.srtCheckBox.IsChecked == true;
            // The language is passed as the display text of the selected ComboBoxItem.
            _s2TParam.SelectedLanguage = (this.languageCombox.SelectedItem as ComboBoxItem).Content.ToString();

            // The whole pipeline runs on a thread-pool thread via the delegate's BeginInvoke.
            // Every UI change inside it must therefore go through the Dispatcher, as ChangeUI and
            // the final re-enable block do. If it throws, the completion callback does the same
            // and shows the error.
            Action work = () =>
            {
                // LoadingFile is set before conversion, so the timer draws step one while files
                // are converted and sent.
                _status = S2TStatus.LoadingFile;
                this.TransferFormat();
                this.SendS2t();
                // S2Ting must be set before GetResult is called, because its loop only runs while
                // _status has that value. Loaded is replaced straight away.
                _status = S2TStatus.Loaded;
                _status = S2TStatus.S2Ting;
                GetResult();
                // During this pause the timer still ticks, so DoShowProgress can draw the finished
                // stage, which stops the timer itself. The block below then finds it null.
                Thread.Sleep(3000);
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle,
                   new Action(() =>
                   {
                       // The null check is needed because the S2Ted branch of DoShowProgress may
                       // already have stopped and cleared the timer.
                       if (dispatcherTimer != null)
                       {
                           dispatcherTimer.Stop();
                           dispatcherTimer = null;
                       }
                       this.chooseFileBtn.IsEnabled = true;
                       this.translateBtn.IsEnabled = true;
                   }), null);
            };
            // EndInvoke rethrows any exception raised inside work. Calling it inside the
            // dispatched action puts the catch on the UI thread, where it may touch controls.
            work.BeginInvoke(ar => this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    work.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    dispatcherTimer?.Stop();
                    dispatcherTimer = null;
                    this.chooseFileBtn.IsEnabled = true;
                    this.translateBtn.IsEnabled = true;
                    MessageBox.Show("转写失败：" + ex.Message);
                }
            })), null);
        }

        /// <summary>
        /// Blocks its thread with sleeps, so it is called only from the background work.
        /// </summary>
        private void GetResult()
        {
            // This polls every 15 seconds and only queries files still marked "转写中...". The loop
            // ends when no file in _li reads "转写中..." any more, whether it ended in "转写完成",
            // "转写失败" or "加载失败".
            while (this._status == S2TStatus.S2Ting)
            {
                // The sleep comes before the first query, so even a short job waits at least 15
                // seconds before its first result check.
                Thread.Sleep(15000);
                // hasEnd starts true, and any file still pending clears it. A list whose files all
                // failed to load ends after a single pass.
                bool hasEnd = true;
                foreach (VoiceFileInfo vfi in this._li)
                {
                    if ("转写中...".Equals(vfi.Status))
                    {
                        string data = LfasrSDKUtil.GetS2TResult(vfi);
                        this.ForResult(vfi, data);
                    }
                    // ForResult may have just changed Status, so this second test reads the
                    // updated value in the same pass.
                    if ("转写中...".Equals(vfi.Status))
                    {
                        hasEnd = false;
                    }
                }
                if (hasEnd)
                {
                    this._status = S2TStatus.S2Ted;
                }
            }
        }

        /// <summary>
        /// Classifies a raw reply by its prefix. An empty or whitespace reply, or one starting with
        /// "progressing", leaves the status at "转写中..." so polling continues. A "fail" reply marks
        /// failure, and anything else is treated as the transcript and saved.
        /// </summary>
        private void ForResult(VoiceFileInfo vfi, string data)
        {
            if (string.IsNullOrWhiteSpace(data)) {
                return;
            } else if (data.StartsWith("fail"))
            {
                vfi.Status = "转写失败";
                // The logged message is the path with the failure reply appended directly.
                this.ChangeUI(vfi.Path + data);
            }
            else if (data.StartsWith("progressing"))
            {

            }
            else
            {
                vfi.Status = "转写完成";
                this.ChangeUI(vfi.Path + "转写完成");
                // Status is set before saving, so a save that throws still leaves the file marked
                // complete. The exception then ends the worker and is shown by the completion
                // callback.
                this.saveResult(vfi, data);
            }
        }

        private void saveResult(VoiceFileInfo vfi, string data)
        {
            // The alternative saver is used when filler words are dropped or subtitles are
            // requested, as SendS2t records on vfi.s2TParam. When it is null, the registered-flag
            // saver is used.
            if (vfi.s2TParam != null && (vfi.s2TParam.RetentiveModalWords == false || vfi.s2TParam.HasParticiple == true))
            {
                OperateSaveFile.saveResult20(data, vfi);
            } else
            {
                OperateSaveFile.saveResult(data, vfi, Properties.Settings.Default.isRegistered);
            }
        }

        /// <summary>
        /// 调用讯飞转写接口
        /// </summary>
        private void SendS2t()
        {
            // Submits every file in list order. Success attaches the shared options, marks the
            // file pending for GetResult and records the task through OperateHttpWeb. Failure
            // marks it "加载失败", so polling skips it.
            foreach (VoiceFileInfo vfi in this._li)
            {
                vfi.Status = "加载中...";
                this.ChangeUI(vfi.Path + "加载中...");
                if (LfasrSDKUtil.SendS2T(vfi, _s2TParam))
                {
                    vfi.s2TParam = _s2TParam;
                    vfi.Status = "转写中...";
                    // Runs on the worker thread and passes the duration truncated to whole
                    // seconds, for example 90.7 s becomes 90.
                    OperateHttpWeb.addS2TLog(Properties.Settings.Default.RegisterCode, vfi.Taskid, vfi.appid, vfi.secret_key, (int)vfi.Len.TotalSeconds, vfi.LfasrType, vfi.Path);
                    this.ChangeUI(vfi.Path + "转写中...");
                    // The local log and the AlibabaLog record are posted to the UI thread at idle
                    // priority, so operateTime is stamped when that runs, not at submission.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle,
                        new Action(() =>
                        {
                            vfi.operateTime = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                            OperateSaveFile.saveLog(vfi, _s2TParam);
                            // The file record is serialized with Json.NET, and its secret_key
                            // property is removed before the JSON is handed to AlibabaLog.PutData.
                            // Remove does nothing if no property has that exact name.
                            Newtonsoft.Json.Linq.JObject logData = Newtonsoft.Json.Linq.JObject.FromObject(vfi);
                            logData.Remove("secret_key");
                            string json = logData.ToString(Newtonsoft.Json.Formatting.None);
                            AlibabaLog.PutData(AlibabaLog.Zxzx,json,"s2t");
                        }), null);
                }
                else
                {
                    vfi.Status = "加载失败";
                    this.ChangeUI(vfi.Path + "加载失败");
                }
            }
        }

        /// <summary>
        /// 格式转换
        /// </summary>
        private void TransferFormat()
        {
            // Runs before submission and sets, for each file, the task type and the path that will
            // be uploaded.
            foreach (VoiceFileInfo vfi in this._li)
            {
                vfi.LfasrType = "LFASR_STANDARD_RECORDED_AUDIO";
                if (_s2TParam.DistinguishSpeaker)
                {
                    vfi.LfasrType = "LFASR_TELEPHONY_RECORDED_AUDIO";
                }
                vfi.Status = "转格式...";
                this.ChangeUI(vfi.Path + "转格式...");
                // tempPath is reset to the original first, so a file that needs no conversion
                // never keeps the path of an earlier converted copy.
                vfi.tempPath = vfi.Path;
                if (this.notSupported(vfi))
                {
                    DoTransferFormat(vfi);
                }
            }
        }

        private void DoTransferFormat(VoiceFileInfo vfi)
        {
            // The converted copy goes to a relative "temp" folder named after the file without its
            // extension and its place in the list. For example "a.wmv" first in the list becomes
            // "temp\\atemp0.mp3", so inputs with the same base name do not overwrite each other.
            vfi.tempPath = string.Format("temp\\{0}temp{1}.mp3", System.IO.Path.GetFileNameWithoutExtension(vfi.Name), this._li.IndexOf(vfi));

            FFmpegUtil.Convert(vfi.Path, vfi.tempPath, 16000, 16, 1, false);
        }

        private bool notSupported(VoiceFileInfo vfi)
        {
            // Lower-casing first makes the test case-insensitive, so "A.MP3" is sent unchanged.
            // Only the path's ending is checked, not the file's content.
            string tmp = vfi.Path.ToLower();
            // Only these extensions are sent as-is. Everything else is re-encoded by FFmpeg to 16
            // kHz, 16-bit mono MP3.
            if (tmp.EndsWith(".wav") || tmp.EndsWith(".flac") || tmp.EndsWith(".mp3") || tmp.EndsWith(".opus") || tmp.EndsWith(".m4a"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 转写日志
        /// </summary>
        /// <param name="msg"></param>
        private void ChangeUI(string msg)
        {
            // Can be called from the worker because it posts its work to the Dispatcher. Setting
            // DataContext to null and back makes the grid re-read _li, whose items are changed in
            // place.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle,
                     new Action(() =>
                     {
                         OperateSaveFile.saveLog(msg);
                         dataGrid.DataContext = null;
                         dataGrid.DataContext = this._li;
                         this.msgTb.Text = msg;
                     }
      ), null);
        }

        /// <summary>
        /// Timer ticks already arrive on the UI thread. The redraw is still queued at idle
        /// priority, and it reads times when it runs, not when it was queued.
        /// </summary>
        private void ShowProgress(object sender, EventArgs e)
        {
            this.times++;
            // The timer fires every 100 ms, so one second is added to the elapsed time every 10
            // ticks.
            if (times >= 10)
            {
                times = 0;
                this._PassedTS = this._PassedTS.Add(TimeSpan.FromSeconds(1));
            }
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle,
                     new Action(() =>
                     {
                         DoShowProgress(times);
                     }
                     ), null);
        }
        /// <summary>
        /// Stages in order. DoShowProgress draws one layout for each value, and GetResult moves
        /// _status from S2Ting to S2Ted.
        /// </summary>
        private enum S2TStatus { Init, LoadingFile, Loaded, S2Ting, S2Ted }

        /// <summary>
        /// Redraws the text and the step images for the current _status. The parameter is used only
        /// for the bar offset at the end.
        /// </summary>
        private void DoShowProgress(int times)
        {

            // The estimate is the fifth of the total duration set in chooseFileBtn_Click, so a
            // 50-minute batch shows 00:10:00.
            this.progressTb.Text = string.Format("转写预计需要时间：{0}  已经转写时间：{1}", _needTS.ToString("hh\\:mm\\:ss"), _PassedTS.ToString("hh\\:mm\\:ss"));
            // Widths come from a fixed 600 px track with 24 px kept on each side. In LoadingFile,
            // for example, the background starts at 200 px and is 352 px wide, and the foreground
            // is 152 px.
            double maxWidth = 600;
            switch (this._status)
            {
                case S2TStatus.Init:
                    this.progressBgImg.Margin = new Thickness(24, 0, 0, 0);
                    this.progressBgImg.Width = maxWidth - 48;
                    this.progressImg.Width = 0;
                    this.num1Img.Source = new BitmapImage(new Uri("/Skin/num/gray1.jpg", UriKind.Relative));
                    this.num2Img.Source = new BitmapImage(new Uri("/Skin/num/gray2.jpg", UriKind.Relative));
                    this.num3Img.Source = new BitmapImage(new Uri("/Skin/num/gray3.jpg", UriKind.Relative));
                    this.num4Img.Source = new BitmapImage(new Uri("/Skin/num/gray4.jpg", UriKind.Relative));
                    break;
                case S2TStatus.LoadingFile:
                    this.progressBgImg.Margin = new Thickness(maxWidth / 3, 0, 0, 0);
                    this.progressBgImg.Width = maxWidth / 3 * 2 - 48;
                    this.progressImg.Width = maxWidth / 3 - 48;
                    this.num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    break;
                case S2TStatus.Loaded:
                    this.progressBgImg.Margin = new Thickness(maxWidth / 3, 0, 0, 0);
                    this.progressBgImg.Width = maxWidth / 3 * 2 - 48;
                    this.progressImg.Width = maxWidth / 3 - 48;
                    this.num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    this.num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    break;
                case S2TStatus.S2Ting:
                    // In S2Ting and S2Ted the foreground spans the full 552 px and the background
                    // width is zero.
                    this.progressBgImg.Width = 0;
                    this.progressImg.Width = maxWidth - 48;
                    this.num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    this.num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    this.num3Img.Source = new BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));
                    break;

                case S2TStatus.S2Ted:
                    this.progressBgImg.Width = 0;
                    this.progressImg.Width = maxWidth - 48;
                    this.num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    this.num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    this.num3Img.Source = new BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));
                    this.num4Img.Source = new BitmapImage(new Uri("/Skin/num/blue4.jpg", UriKind.Relative));
                    // Reaching S2Ted stops the timer here, so this is the last redraw driven by
                    // the timer.
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }
                    // The "c" format prints the constant form with an optional day count, so a run
                    // longer than a day still shows its days.
                    this.progressTb.Text = string.Format("转写完成  实际转写时间：{0}", this._PassedTS.ToString("c"));
                    break;
            }
            // The bar slides right by 3 px per tick, from 24 to 51 px, giving a moving effect
            // within each elapsed-second cycle.
            this.progressImg.Margin = new Thickness(24 + times * 3, 0, 0, 0);
        }

        /// <summary>
        /// 是否有足够时间支撑该任务
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private bool IsHaveEnoughTime(TimeSpan time)
        {
            try
            {
                string url = "/xfYun/getTime";
                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers.Add("registerCode", Properties.Settings.Default.RegisterCode);
                string result = ApiUtil.get(url,headers);
                // The reply is read by text position, not parsed as JSON. The number starts 9
                // characters after "seconds" and ends 2 characters before "secretKey". In
                // {"seconds":3600,"secretKey":...}, "seconds" sits at 2, so the start is 11, and
                // "secretKey" sits at 17, so the length is 17-2-11=4, which reads "3600".
                int firstIdx = result.IndexOf("seconds");
                int secondIdx = result.IndexOf("secretKey");
                TimeSpan remainder = TimeSpan.FromSeconds(int.Parse(result.Substring(firstIdx + 9,secondIdx-firstIdx-11)));
                // A request exactly equal to the balance passes. Only a longer one fails.
                if (time.CompareTo(remainder) > 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }
        private void resultBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the history window modally, blocking this page until it closes.
            HistoryWindow historyWindow = new HistoryWindow();
            historyWindow.ShowDialog();
        }

        private void openFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dataGrid.HasItems)
                {
                    // Opens the folder of the first row's original file, whatever row is selected.
                    FileInfo fi = new FileInfo(((VoiceFileInfo)this.dataGrid.Items.GetItemAt(0)).Path);
                    System.Diagnostics.Process.Start(fi.DirectoryName);
                } else
                {
                    MessageBox.Show("没有转写文件");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Falls back to selecting the first row when nothing is selected. With an empty
                // grid vfi stays null, and the resulting exception is only written to the console.
                VoiceFileInfo vfi = (VoiceFileInfo)this.dataGrid.SelectedItem;
                if (vfi == null && this.dataGrid.HasItems)
                {
                    this.dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)this.dataGrid.SelectedItem;
                }
                // Opens the original file with the program associated with its type.
                System.Diagnostics.Process.Start(vfi.Path);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void openDocBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo vfi = (VoiceFileInfo)this.dataGrid.SelectedItem;
                if (vfi == null && this.dataGrid.HasItems)
                {
                    this.dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)this.dataGrid.SelectedItem;
                }
                // The result document is looked up next to the original by appending a fixed
                // suffix to its full path, so "a.mp3" gives "a.mp3-文稿-转写结果.doc".
                string docPath = vfi.Path + "-文稿-转写结果.doc";
                if (File.Exists(docPath))
                {
                    System.Diagnostics.Process.Start(docPath);
                }
                else
                {
                    MessageBox.Show("不存在该语音文件对应的转写结果");
                }
            } catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo vfi = (VoiceFileInfo)this.dataGrid.SelectedItem;
                if (vfi == null && this.dataGrid.HasItems)
                {
                    this.dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)this.dataGrid.SelectedItem;
                }
                // Uses the same first-row fallback as playBtn_Click, and the edit window is shown
                // modally.
                EditWindow ew = new EditWindow(vfi);
                ew.ShowDialog();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }


        private void zhRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            // jszx_type changes only in memory here. It reaches disk only when Settings.Save is
            // called, as saveBtn_Click does.
            Properties.Settings.Default.jszx_type = "standard";
            // Loads the stored credentials for this type into the boxes, and the tips text is the
            // same for both types.
            this.appidTBox.Text = Properties.Settings.Default.appid_standard;
            this.secret_keyTBox.Password = Properties.Settings.Default.secret_key_standard;
            this.tips.Text = "目前支持的格式有：mp3、wav、wma、aiff、aac、m4a、mp4、avi、mov、rmvb、rm、asf、wmv。";
        }

        private void enRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Same steps as zhRadioBtn_Checked for the "phone" type, using its own stored
            // credentials.
            Properties.Settings.Default.jszx_type = "phone";
            this.appidTBox.Text = Properties.Settings.Default.appid_phone;
            this.secret_keyTBox.Password = Properties.Settings.Default.secret_key_phone;
            this.tips.Text = "目前支持的格式有：mp3、wav、wma、aiff、aac、m4a、mp4、avi、mov、rmvb、rm、asf、wmv。";
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the page in the default browser, and launch errors are ignored.
            try
            {
                System.Diagnostics.Process.Start("https://item.taobao.com/item.htm?id=000000000000");
            }
            catch (Exception) { }
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // The register code is appended after the "?" as the query string.
                System.Diagnostics.Process.Start("http://www.vendor.example/110.html?"+Properties.Settings.Default.RegisterCode);
            }
            catch (Exception) { }
        }
    }
}
