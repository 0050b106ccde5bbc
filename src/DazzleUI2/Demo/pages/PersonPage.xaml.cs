/*
 * Sends audio files for paid human transcription from a WPF page: the user picks up to 100 files,
 * the page checks the account's remaining time and records an order with the server, then
 * converts, uploads, pays and polls until each result can be downloaded next to its source file.
 * chooseFileBtn_Click fills _li and _needTS. translateBtn_Click posts the order and hands the long
 * steps to a worker thread. That thread changes _status while a 100 ms DispatcherTimer on the UI
 * thread reads _status and _PassedTS to redraw the progress bar. Each file's ossid is set before
 * the worker starts and serves as both the upload key and the id used to fetch its result, while
 * the Status text of each VoiceFileInfo drives both the grid and the polling loop.
 */
using DazzleUI2.Demo.alibaba.api;
using DazzleUI2.Demo.Model;
using DazzleUI2.Demo.util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UIShell.WpfShellPlugin;
using WpfSplit;
using Util;
using sing_broadcast;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// PersonPage.xaml 的交互逻辑
    /// </summary>
    public partial class PersonPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Order type sent with the order and copied to each file when a run starts; the three
        /// radio handlers below switch it.
        /// </summary>
        private string Mode_ = "人工精转-方式1";
        /// <summary>
        /// Files from the last pick; the grid binds to this list, and the worker thread updates
        /// each entry's Status text.
        /// </summary>
        private List<VoiceFileInfo> _li = new List<VoiceFileInfo>();
        /// <summary>
        /// Stage drawn by DoShowProgress; the worker thread writes it and GetResult keeps looping
        /// while it is S2Ting.
        /// </summary>
        private S2TStatus _status = S2TStatus.LoadingFile;

        /// <summary>
        /// Summed audio length; after a successful pick it holds one fifth of that sum, which is
        /// the value used by the second balance check, the order's seconds and needTime.
        /// </summary>
        private TimeSpan _needTS = TimeSpan.Zero;

        /// <summary>
        /// Elapsed time shown to the user, advanced by one second for every ten timer ticks.
        /// </summary>
        private TimeSpan _PassedTS = TimeSpan.Zero;

        DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Whole seconds of the full, undivided audio length from the last successful pick.
        /// </summary>
        private int _seconds = 0;

        public PersonPage()
        {
            InitializeComponent();
        }

        private void chooseFileBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                chooseFileBtn.IsEnabled = true;
                translateBtn.IsEnabled = true;
                string[] files = CommonTools.chooseFile();
                // A null result returns before _li is cleared, so the previous list stays in
                // place.
                if (files == null)
                {
                    return;
                }
                if (files.Length > 100)
                {
                    MessageBox.Show("一次最大能选择100个文件");
                    return;
                }
                //获取语音条数和所需时间
                _li.Clear();
                // The list is cleared and refilled before the balance check, so a rejected pick
                // still replaces the previous files, but the grid is not rebound.
                _needTS = TimeSpan.Zero;
                foreach (string path in files)
                {
                    VoiceFileInfo voiceFileInfo = new VoiceFileInfo();
                    // Name below is the text after the last backslash, e.g. C:\a\b.mp3 gives
                    // b.mp3; a path without a backslash is kept whole.
                    voiceFileInfo.Path = path;
                    voiceFileInfo.type = "人工精转";
                    voiceFileInfo.Status = "新添加";
                    voiceFileInfo.Len = FFmpegUtil.GetVideoDuration(path);
                    //文件名重新写
                    voiceFileInfo.Name = voiceFileInfo.Path.Substring(voiceFileInfo.Path.LastIndexOf(@"\") + 1);
                    // tempPath and tempLen start as the source values; TransferFormat later points
                    // tempPath at a converted copy when the format needs it.
                    voiceFileInfo.tempPath = voiceFileInfo.Path;
                    voiceFileInfo.tempLen = voiceFileInfo.Len;

                    _li.Add(voiceFileInfo);
                    _needTS = _needTS.Add(voiceFileInfo.Len);
                }
                // This check compares the full summed length with the balance; translateBtn_Click
                // later compares only the one-fifth value.
                if (!IsHaveEnoughTime(_needTS))
                {
                    chooseFileBtn.IsEnabled = true; translateBtn.IsEnabled = false;
                    MessageBox.Show("剩余时长不足，请先充值");
                    return;
                }
                dataGrid.DataContext = null;
                dataGrid.DataContext = _li;
                _seconds = (int)_needTS.TotalSeconds;

                // From here on _needTS is one fifth of the total, e.g. files of 300 s and 200 s
                // give 100 s.
                _needTS = TimeSpan.FromSeconds(_needTS.TotalSeconds / 5);

                _status = S2TStatus.Init;
                _PassedTS = TimeSpan.Zero;
                // Draws the Init stage with the bar at its start, then hides the progress area
                // until a run begins.
                DoShowProgress(0);
                progressGrid.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // Any failure while reading the files, such as one from GetVideoDuration, shows
                // this message and tries to open a help page; an error opening that page is
                // ignored.
                MessageBox.Show(string.Format("Not a supported input file ({0})", ex.Message));
                try
                {
                    System.Diagnostics.Process.Start(App.getMyWebsite() + "/notsupport.html");
                }
                catch (Exception)
                {
                }
            }


        }

        private void translateBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_li == null || _li.Count < 1)
            {
                MessageBox.Show("请选择需要转写的文件");return;
            }
            // Reading the balance again here fetches a fresh value for the message. A failed
            // request ends with getTime returning null, shown as no time left.
            TimeSpan needdTs = TimeSpan.FromSeconds((double)(getTime()?.artificialSeconds ?? 0));
            // The total shown here is the one-fifth _needTS, not the full audio length.
            string str = "总时长：" + _needTS.ToString(@"hh\:mm\:ss") + "\r\n" + "剩余时长：" + needdTs.ToString(@"hh\:mm\:ss");
            if (!IsHaveEnoughTime(_needTS))
            {
                str += "\r\n" + "剩余时长不足";
                MessageBox.Show(str, "提示", MessageBoxButton.OK);
                return;
            }
            // Both buttons stay disabled until the worker finishes or fails; each of those paths
            // below re-enables them.
            chooseFileBtn.IsEnabled = false;
            translateBtn.IsEnabled = false;
            progressGrid.Visibility = Visibility.Visible;

            // A new timer is made for each run; the completion paths stop it and set the field
            // back to null.
            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render);//System.Windows.Threading
            dispatcherTimer.Tick += new EventHandler(ShowProgress);
            // The timer ticks every 100 ms. ShowProgress turns every tenth tick into one displayed
            // second.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dispatcherTimer.IsEnabled = true;
            dispatcherTimer.Start();

            //预先生成任务入库，返回订单号
            string time = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
            string filenames = string.Empty;
            // Each file gets the key timestamp plus index, e.g. stamp S with index 12 gives S12,
            // so keys differ within one run.
            TaskTransfer[] taskTransferArray = new TaskTransfer[_li.Count];
            for (int i = 0; i < _li.Count; i++)
            {
                TaskTransfer taskTransfer = new TaskTransfer();
                taskTransfer.filename = _li.ElementAt(i).Name;
                taskTransfer.objectKey1 = time + i;
                // Convert.ToInt32 rounds to the nearest whole second, with ties going to even:
                // 90.5 s gives 90 and 91.5 s gives 92.
                taskTransfer.seconds = Convert.ToInt32(_li.ElementAt(i).Len.TotalSeconds);

                taskTransferArray[i] = taskTransfer;
                // ossid and Taskid share the key; SendS2t uploads under it and GetS2TResult looks
                // the result up by it, so both must be set before the worker starts.
                _li.ElementAt(i).ossid = taskTransfer.objectKey1;
                _li.ElementAt(i).Taskid = taskTransfer.objectKey1;
            }
            filenames = JsonConvert.SerializeObject(taskTransferArray);
            var subUrl = "/ttsOrder/addOrder";
            Dictionary<string, string> parmMap = new Dictionary<string, string>();
            string registerCode = DazzleUI2.Demo.Properties.Settings.Default.RegisterCode;
            // The one-fifth length is truncated, e.g. 100.9 s is sent as 100.
            int seconds = (int)_needTS.TotalSeconds;
            parmMap.Add("userId", registerCode);
            parmMap.Add("type", Mode_);
            parmMap.Add("num", time);
            parmMap.Add("subject", Mode_ + time);
            parmMap.Add("jsonStr", filenames);
            parmMap.Add("seconds", seconds.ToString());
            // The order is posted on the UI thread before any background work starts, and its
            // reply supplies the id that doPay uses.
            string result = ApiUtil.post(subUrl, parmMap);
            TtsOrder ttsOrder = JsonConvert.DeserializeObject<TtsOrder>(result);
            // The remaining steps run on a thread-pool thread so the UI stays responsive. UI
            // updates go back through the Dispatcher. If they throw, the completion callback
            // re-enables the buttons, stops the timer and shows the error.
            Action work = () =>
            {
                // The steps run in a fixed order: convert, upload, pay, then poll. GetResult
                // returns only once _status becomes S2Ted.
                _status = S2TStatus.LoadingFile;
                TransferFormat();
                SendS2t();
                // If the reply parsed to null, reading ttsOrder.id throws here and the error
                // callback below handles it.
                doPay(ttsOrder);
                _status = S2TStatus.Loaded;
                // S2Ting has to be set before GetResult, because its loop runs only while this
                // value holds.
                _status = S2TStatus.S2Ting;
                GetResult();
                // The pause keeps the 100 ms timer running long enough for a tick to draw the
                // S2Ted state before the callback below stops it.
                System.Threading.Thread.Sleep(3000);
                // At SystemIdle priority this runs after pending UI work such as queued ChangeUI
                // calls.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }
                    chooseFileBtn.IsEnabled = true;
                    translateBtn.IsEnabled = true;
                }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);
            };
            work.BeginInvoke(ar => this.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    work.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    dispatcherTimer?.Stop();
                    dispatcherTimer = null;
                    chooseFileBtn.IsEnabled = true;
                    translateBtn.IsEnabled = true;
                    MessageBox.Show("转写失败：" + ex.Message);
                }
            })), null);
        }
        /// <summary>
        /// Marks the order paid on the server by sending only the id returned by addOrder; the
        /// reply is not read.
        /// </summary>
        private void doPay(TtsOrder ttsOrder)
        {
            var subUrl = "/ttsOrder/doPay";
            Dictionary<string, string> parmMap = new Dictionary<string, string>();
            string registerCode = DazzleUI2.Demo.Properties.Settings.Default.RegisterCode;
            parmMap.Add("id", ttsOrder.id.ToString());
            ApiUtil.post(subUrl, parmMap);
        }
        /// <summary>
        /// Polls every file still marked 转写中... and stops only when all files read 转写完成, which sets
        /// S2Ted; apart from an exception the loop has no other exit and no timeout.
        /// </summary>
        private void GetResult()
        {
            // The first poll happens only after the first full wait.
            while (_status == S2TStatus.S2Ting)
            {
                //waiting 10 minutes 10 * 60 * 1000
                System.Threading.Thread.Sleep(600000);
                // Starts as true and is cleared by any file that is not yet complete, including
                // one checked in this round that the server has not finished.
                bool hasFinished = true;
                foreach (VoiceFileInfo vfi in _li)
                {
                    if ("转写中...".Equals(vfi.Status))
                    {
                        GetS2TResult(vfi);
                    }
                    if (!"转写完成".Equals(vfi.Status))
                    {
                        hasFinished = false;
                    }
                }
                if (hasFinished)
                {
                    _status = S2TStatus.S2Ted;
                }
            }
        }
        /// <summary>
        /// 获取语音转写结果
        /// </summary>
        /// <param name="vfi"></param>
        /// <returns></returns>
        private String GetS2TResult(VoiceFileInfo vfi)
        {
            var subUrl = "/taskTransferController/selectByObectKey1";
            Dictionary<string, string> parmMap = new Dictionary<string, string>();
            parmMap.Add("id", vfi.ossid);
            // Any status other than 完成 leaves the file at 转写中... for the next round; a null reply
            // object throws out to the worker's error callback.
            TaskTransfer result = JsonConvert.DeserializeObject<TaskTransfer>(ApiUtil.post(subUrl, parmMap));
            if ("完成".Equals(result.status))
            {
                vfi.Status = "转写完成";
                ChangeUI(vfi.Path + "转写完成");

                saveResult(vfi, result);
            }
            // Always returns an empty string; callers rely on the changes made to vfi.
            return "";
        }

        internal static void saveResult(VoiceFileInfo vfi, TaskTransfer taskTransfer)
        {
            // The document is written next to the source audio under the name openDocBtn_Click
            // looks for, and taskTransfer.result is used as the download URL.
            string resfile = vfi.Path + "-文稿-转写结果.doc";
            string downloadUrl = taskTransfer.result;
            Util.OperateHttpWeb.HttpDownload(downloadUrl, resfile);
        }

        /// <summary>
        /// times counts from 0 to 9. Each time it wraps, one second is added to _PassedTS.
        /// </summary>
        private void ShowProgress(object sender, EventArgs e)
        {
            times++;
            if (times >= 10)
            {
                times = 0;
                _PassedTS = _PassedTS.Add(TimeSpan.FromSeconds(1));
            }
            // The queued draw reads the times field when it runs, which can differ from its value
            // at this tick.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                DoShowProgress(times);
            }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);
        }

        private void TransferFormat()
        {
            //开始转格式
            foreach (VoiceFileInfo vfi in _li)
            {
                vfi.LfasrType = Mode_;
                vfi.Status = "转格式...";
                ChangeUI(vfi.Path + "转格式...");

                // tempPath is reset to the source on each run, so a later run converts again
                // rather than reusing an earlier temp file.
                vfi.tempPath = vfi.Path;//如果音频都是wav mp3 aac 则 不需要执行这些
                if (notSupported(vfi))
                {
                    DoTransferFormat(vfi);
                }
            }
        }

        private void ChangeUI(string msg)
        {
            // Calls come from the worker thread, so the UI work is sent to the dispatcher at idle
            // priority, and msg is also written to the log.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                OperateSaveFile.saveLog(msg);
                // Setting null first forces the grid to rebind, because assigning the same list
                // again would not refresh it.
                dataGrid.DataContext = null;
                dataGrid.DataContext = _li;
                msgTb.Text = msg;
            }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);
        }

        /// <summary>
        /// Writes the converted file to "temp\&lt;name without extension&gt;temp&lt;place in the
        /// list&gt;.mp3" relative to the working directory, so files with the same base name differ.
        /// </summary>
        private void DoTransferFormat(VoiceFileInfo vfi)
        {
            // For example, talk.amr at index 3 becomes temp\talktemp3.mp3.
            vfi.tempPath = String.Format("temp\\{0}temp{1}.mp3", System.IO.Path.GetFileNameWithoutExtension(vfi.Name), _li.IndexOf(vfi));
            FFmpegUtil.Convert(vfi.Path, vfi.tempPath, 16000, 16, 1);
        }

        private bool notSupported(VoiceFileInfo vfi)
        {
            // The extension check ignores case: a.WAV is uploaded as it is, while a.ogg is
            // converted first.
            string path = vfi.Path.ToLower();
            if (path.EndsWith(".wav") || path.EndsWith(".flac") || path.EndsWith(".mp3") || path.EndsWith(".opus") || path.EndsWith(".m4a"))
            {
                return false;
            }
            return true;
        }

        private void SendS2t()
        {
            foreach (VoiceFileInfo vfi in _li)
            {
                // Status reads 加载中... before the upload and 转写中... after it, and GetResult polls
                // only files with the second.
                vfi.Status = "加载中...";
                ChangeUI(vfi.Path + "加载中...");
                //把语音上传到Oss，准备发送给服务器完成转写
                Aliyun.OSS.Samples.PutObjectSample.PutObjectWithHeader(vfi.tempPath, vfi.ossid);
                vfi.Status = "转写中...";
                ChangeUI(vfi.Path + "转写中...");
                // The log entry is built later on the UI thread, so operateTime records when this
                // runs, not the exact upload time.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    vfi.operateTime = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    OperateSaveFile.saveLog(vfi);
                    string json = JsonConvert.SerializeObject(vfi);
                    DazzleUI2.Demo.log.AlibabaLog.PutData(DazzleUI2.Demo.log.AlibabaLog.Person, json, "s2t");
                }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);
            }
        }

        private void openDocBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected the first row is chosen; an empty grid leaves vfi null,
                // and the resulting exception is only written to the console.
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null && dataGrid.HasItems)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }
                // This is the same name that saveResult writes.
                string resFile = vfi.Path + "-文稿-转写结果.doc";
                if (System.IO.File.Exists(resFile))
                {
                    System.Diagnostics.Process.Start(resFile);
                }
                else
                {
                    MessageBox.Show("不存在该语音文件对应的转写结果");
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the same selection rule as openDocBtn_Click.
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null && dataGrid.HasItems)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }
                EditWindow ew = new EditWindow(vfi);
                ew.ShowDialog();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void openFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataGrid.HasItems)
                {
                    // Opens the folder of the first file only, which is where results are saved.
                    FileInfo fi = new FileInfo(((VoiceFileInfo)dataGrid.Items.GetItemAt(0)).Path);
                    System.Diagnostics.Process.Start(fi.DirectoryName);
                }
                else
                {
                    MessageBox.Show("没有转写文件");
                }

            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null && dataGrid.HasItems)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }
                // Opens the source file with its default program.
                System.Diagnostics.Process.Start(vfi.Path);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The three mode handlers set matching description text and mode values 1 to 3.
        /// </summary>
        private void one_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ModeTb.Text = "逐字逐句整理";
                ModeTb2.Text = "根据录音,逐字逐句整理,速录师所听即所打。简单去掉口头语和不必要的重复部分,并不进行总结概括、编辑美化。";
                Mode_ = "人工精转-方式1";
            }
            catch
            {
            }
        }

        private void two_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ModeTb.Text = "流畅整理";
                ModeTb2.Text = "把录音中讲话者语无伦次、表达重复的地方,做适当地修改和删减,去掉不必要的口头禅,尽量达到文本中语句连贯流畅。";
                Mode_ = "人工精转-方式2";
            }
            catch
            {
            }
        }

        private void three_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ModeTb.Text = "美化整理";
                ModeTb2.Text = "在录音整理成初稿后,再回顾细化文本,在不改变录音中讲话者原意的基础上,对其语病、表达不明、词不达意等做二次整理和修改,根据整体内容合理调整逻辑顺序、文本结构等, 在文本通畅的基础上升级为文本优美。";
                Mode_ = "人工精转-方式3";
            }
            catch
            {
            }
        }

        private bool IsHaveEnoughTime(TimeSpan time)
        {
            try
            {
                // Returns true when the need is at most the balance, e.g. 100 s needed with 100 s
                // left passes and 101 s fails; a null from getTime throws and is reported as
                // false.
                TimeSpan needdTs = TimeSpan.FromSeconds((double)getTime().artificialSeconds);
                if (time.CompareTo(needdTs) > 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return false;
        }

        private SysUserBill getTime()
        {
            try
            {
                // Fetches the account's balance record by registration code; any failure is
                // written to the console and gives null.
                var subUrl = "/xfYun/getTime";
                Dictionary<string, string> parmMap = new Dictionary<string, string>();
                parmMap.Add("registerCode", DazzleUI2.Demo.Properties.Settings.Default.RegisterCode);
                return JsonConvert.DeserializeObject<SysUserBill>(ApiUtil.get(subUrl, parmMap));

            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return null;

        }

        /// <summary>
        /// Tick counter running 0 to 9, shared by ShowProgress and the progress draw.
        /// </summary>
        int times = 0;
        /// <summary>
        /// The times parameter hides the field of the same name.
        /// </summary>
        private void DoShowProgress(int times)
        {
            msgTb.Text = string.Format("转写预计需要时间：{0}  已经转写时间：{1}", needTime(), _PassedTS.ToString(@"hh\:mm\:ss"));

            // The bar is 600 px wide with 24 px on each side, so the full track is 552 px.
            double total = 600;
            //左右边距24ps
            switch (_status)
            {
                case S2TStatus.Init:
                    // Init: the fill is empty and the gray track spans the whole 552 px.
                    progressBgImg.Margin = new Thickness(24, 0, 0, 0);
                    progressBgImg.Width = total - 48;
                    progressImg.Width = 0;

                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/gray1.jpg", UriKind.Relative));
                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/gray2.jpg", UriKind.Relative));
                    num3Img.Source = new BitmapImage(new Uri("/Skin/num/gray3.jpg", UriKind.Relative));
                    num4Img.Source = new BitmapImage(new Uri("/Skin/num/gray4.jpg", UriKind.Relative));
                    break;
                case S2TStatus.LoadingFile:
                    // Loading stages: the track starts at 200 px and is 352 px wide, and the fill
                    // is 152 px.
                    progressBgImg.Margin = new Thickness(total / 3, 0, 0, 0);
                    progressBgImg.Width = total / 3 * 2 - 48;
                    progressImg.Width = total / 3 - 48;

                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    break;
                case S2TStatus.Loaded:
                    progressBgImg.Margin = new Thickness(total / 3, 0, 0, 0);
                    progressBgImg.Width = total / 3 * 2 - 48;
                    progressImg.Width = total / 3 - 48;

                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    break;
                case S2TStatus.S2Ting:
                    // Transcribing and done: the track is hidden and the fill spans all 552 px.
                    progressBgImg.Width = 0;
                    progressImg.Width = total - 48;

                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    num3Img.Source = new BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));
                    msgTb.Text += "，人工精转所需时间较长，可以先关闭，后续到转写历史获取结果";
                    break;
                case S2TStatus.S2Ted:
                    progressBgImg.Width = 0;
                    progressImg.Width = total - 48;

                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    num3Img.Source = new BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));
                    num4Img.Source = new BitmapImage(new Uri("/Skin/num/blue4.jpg", UriKind.Relative));
                    // Reaching S2Ted stops the timer here, so this is the last tick drawn.
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }
                    // Format c prints the elapsed time as hh:mm:ss, with a day part only when it
                    // is nonzero.
                    msgTb.Text = String.Format("转写完成  实际转写时间：{0}", _PassedTS.ToString("c"));
                    break;
            }
            // The filled bar moves 3 pixels per tick, from 24 to 51, and jumps back each second.
            progressImg.Margin = new Thickness(24 + times * 3, 0, 0, 0);
        }

        private string needTime()
        {
            // Whole hours plus one, times four: 30 min gives 4小时 and 1.5 h gives 8小时.
            int rate = ((int)_needTS.TotalHours + 1) * 4;
            return string.Format("{0}小时", rate);
        }

        private void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(0, "OnLined");
        }

        /// <summary>
        /// Opens a fixed web page in the default browser; any failure is ignored.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("https://item.taobao.com/item.htm?id=000000000000");
            }
            catch (Exception)
            {
            }
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // The registration code is appended as the query string.
                System.Diagnostics.Process.Start(App.getMyWebsite() + "/110.html?" + DazzleUI2.Demo.Properties.Settings.Default.RegisterCode);
            }
            catch (Exception)
            {
            }
        }
    }
}
