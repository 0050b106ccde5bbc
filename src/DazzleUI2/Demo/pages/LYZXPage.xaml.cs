/*
 * Transcribes a user-chosen list of audio or video files on a background worker and shows progress
 * and text on this page. chooseFilesBtn_Click fills _li and the grid. start runs forSpeech2Text,
 * which handles each file through forSpeech2TextOne. Every file is first resampled by ResamplerOne
 * into a 16 kHz, 16-bit mono WAV at vfi.tempPath. In Stream mode that WAV is sent in paced chunks
 * over a WebSocket, and the worker blocks on countdownEvent until the socket closes or errors. In
 * the other modes it is cut into fixed-length segments, and each segment goes to the native
 * speech_to_text. The UI thread and the worker share _ForceStop, running and the streaming fields,
 * and every UI change is queued through Dispatcher.BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Linq;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using DazzleUI2.Demo.Properties;
using System.Collections.ObjectModel;
using System.Windows.Documents;
using NAudio.Wave;
using NAudio.CoreAudioApi;
using System.Windows.Threading;
using aliyun_api_gateway_sdk.Util;
using SuperSocket.ClientEngine;
using WebSocket4Net;
using System.Text;
using DazzleUI2.Demo.config;
using System.Security.Cryptography;
using System.Net.Http;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.Model;
using System.Threading;
using DazzleUI2.Demo.ViewModel;
using DazzleUI2.Demo.ifly.util;
using System.Runtime.InteropServices;
using DazzleUI2.Demo.log;
using Newtonsoft.Json;
using UIShell.WpfShellPlugin;
using DataResult = DazzleUI2.Demo.DataResult;
using s2t_expert.business;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// 录音转写
    /// </summary>
    public partial class LYZXPage : Page
    {
        /// <summary>
        /// Set by stop and cleared by start. It is read after each file in forSpeech2Text, after
        /// each segment in doSpeech2TextOne and after each chunk in SendAudioData, so a stop takes
        /// effect only at those points and never inside a running native call.
        /// </summary>
        private bool _ForceStop = false;
        /// <summary>
        /// The worker of the last run; a stopped run still finishes its current file.
        /// </summary>
        private IAsyncResult running;

        /// <summary>
        /// Returns a pointer to an ANSI string that is read with
        /// PtrToStringAnsi.
        /// </summary>
        [DllImport("Win32Project2.dll", EntryPoint = "speech_to_text", CharSet = CharSet.Ansi, SetLastError = true,
          CallingConvention = CallingConvention.StdCall)]

        private static extern IntPtr speech_to_text(string login_params, string session_begin_params, string filePath);

        [System.Runtime.InteropServices.DllImport("Win32Project2.dll", EntryPoint = "test1", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int test1(int a, int b, int c);

        /// <summary>
        /// Created with an initial count of 0 and a maximum of 1, so a WaitOne blocks until some
        /// thread calls Release.
        /// </summary>
        public static Semaphore sem = new Semaphore(0, 1);

        /// <summary>
        /// Filled by chooseFilesBtn_Click and walked in order by forSpeech2Text on the worker
        /// thread. The grid is re-bound to it after each status change.
        /// </summary>
        private ObservableCollection<VoiceFileInfo> _li =
          new ObservableCollection<VoiceFileInfo>();

        /// <summary>
        /// Passed unchanged as the first argument of every speech_to_text call.
        /// </summary>
        private string login_params = "appid = YOUR_APP_ID, work_dir = .";
        /// <summary>
        /// The radio handlers replace this whole string. start and streamBtn_Checked find the
        /// language by exact string equality, so any edit to one of these literals must be made
        /// identically in every place it appears.
        /// </summary>
        private string session_begin_params = "sub = iat, domain = iat, language = zh_cn, accent = mandarin, sample_rate = 16000, result_type = plain, result_encoding = gb2312";


        /// <summary>
        /// Only Stream changes the path taken in forSpeech2TextOne. Intelligence and Timer both go
        /// through doSpeech2TextOne with fixed-length split points.
        /// </summary>
        private enum SplitType
        {
            Intelligence,
            Timer,
            Stream,
        }
        private SplitType splitType = SplitType.Timer;
        /// <summary>
        /// Segment length in seconds, set by comboBox_SelectionChanged. getSplitPoint divides by it
        /// as an integer, so a value of 0 raises DivideByZeroException.
        /// </summary>
        private int splitSecond = 5;
        private WebSocket websocket;
        /// <summary>
        /// Replaced by a new event with a count of 1 for each streamed file. The first Signal from
        /// Websocket_Closed or Websocket_Error releases the waiting worker.
        /// </summary>
        private CountdownEvent countdownEvent;
        /// <summary>
        /// Set when the socket fails or the audio cannot be read; the streamed file then counts as
        /// failed.
        /// </summary>
        private bool websocketFailed;
        /// <summary>
        /// The file being streamed. SendAudioData and showSpeech2TextPartWebSocket run on socket or
        /// sender threads and take no file parameter, so they read it from here.
        /// </summary>
        private VoiceFileInfo voiceFileInfo_;
        /// <summary>
        /// Reset when the socket opens. Websocket_Closed passes the time elapsed since then to
        /// FillRechargeCardTime.
        /// </summary>
        private DateTime Websocket_Opened_Time = DateTime.Now;

        public LYZXPage()
        {
            InitializeComponent();
            // The progress bar stays hidden until the first run makes it visible.
            statusProgressbar.Visibility = Visibility.Hidden;
            msgTextBlock.Text = "";
        }
        /// <summary>
        /// 选择文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chooseFilesBtn_Click(object sender, RoutedEventArgs e)
        {

            // A run is iterating _li with foreach. Clearing the list now would make that
            // enumeration throw on its next step, so the click is refused.
            if (running != null && !running.IsCompleted)
            {
                MessageBox.Show("请等待当前文件转写结束");
                return;
            }
            try
            {
                string[] files = WpfSplit.CommonTools.chooseFile();
                // A null result ends the handler and leaves the current list untouched.
                if (files == null)
                {
                    return;
                }
                // The list is cleared before the registration checks, so a rejected selection
                // leaves the grid list empty.
                _li.Clear();
                if (!Settings.Default.isRegistered && files.Count() > 1)
                {
                    _li.Clear();
                    MessageBox.Show("未注册版一次只能选择一个文件");
                    return;
                }
                // start increments s2tNum after every run. A count of 7 or more blocks a new
                // selection, so counting from 0 this allows seven runs, which matches the message.
                if (!Settings.Default.isRegistered && Settings.Default.s2tNum > 6)
                {
                    _li.Clear();
                    MessageBoxResult result = MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel);
                    if (result.Equals(MessageBoxResult.OK))
                    {
                        ((Window.GetWindow(this) as DazzleUI2.Demo.MainWindow)).Register();
                    }
                    return;
                }
                foreach (var item in files)
                {
                    VoiceFileInfo fileInfo = new VoiceFileInfo();
                    fileInfo.Path = item;
                    fileInfo.Status = "新添加";
                    // Len drives the split points and the progress percentage. tempLen keeps a
                    // copy that streaming uses when it requests a recharge card.
                    fileInfo.Len = FFmpegUtil.GetVideoDuration(item);
                    // Keeps the text after the last backslash, so C:\a\b.mp3 gives b.mp3. Without
                    // a backslash, LastIndexOf returns -1 and the whole path is kept.
                    fileInfo.Name = fileInfo.Path.Substring(fileInfo.Path.LastIndexOf("\\") + 1);
                    fileInfo.tempPath = fileInfo.Path;
                    fileInfo.tempLen = fileInfo.Len;
                    _li.Add(fileInfo);
                }
                dataGrid.ItemsSource = _li;
            }
            catch (Exception exc)
            {
                // Any exception from probing or adding a file ends up here. The inner try ignores
                // a failure to open the help page.
                MessageBox.Show(string.Format("Not a supported input file ({0})", exc.Message));
                try
                {
                    Process.Start("https://www.s2t-vendor.example/notsupport.html");
                }
                catch (Exception ex)
                {
                }
            }
        }
        /// <summary>
        /// 开始转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void startBtn_Click(object sender, RoutedEventArgs e)
        {
            // One button serves as both start and stop, and its label text decides which one runs.
            // The label switches to the stop text only when the worker's first dispatched action
            // runs.
            if ("转写".Equals(StartStopTextBlock.Text))
            {
                start();
            }
            else
            {
                stop();
            }
        }

        private void stop()
        {
            // Only sets the flag and resets the button. The worker finishes its current segment or
            // chunk, and its final dispatched action then resets the button again and still
            // increments s2tNum.
            _ForceStop = true;
            chooseFilesBtn.IsEnabled = true;
            StartStopImage.Source = new BitmapImage(new Uri("pack://application:,,,/Skin/start.png"));
            StartStopTextBlock.Text = "转写";
        }

        private void start()
        {
            if (running != null && !running.IsCompleted)
            {
                MessageBox.Show("请等待当前文件转写结束");
                return;
            }
            // Stream mode is refused for the Cantonese and English parameter strings, which are
            // matched as exact literals.
            if (session_begin_params.Equals("sub = iat, domain = iat, language = zh_cn, accent = cantonese, sample_rate = 16000, result_type = plain, result_encoding = gb2312") && SplitType.Stream == splitType)
            {
                MessageBox.Show("粤语暂不支持流式听写");
                return;
            }
            if (session_begin_params.Equals("sub = iat, domain = iat, language = en_us, sample_rate = 16000, result_type = plain, result_encoding = gb2312") && SplitType.Stream == splitType)
            {
                MessageBox.Show("英语暂不支持流式听写");
                return;
            }
            // The flag is cleared before the remaining checks, so a refused start still clears an
            // earlier stop request.
            _ForceStop = false;
            if (_li.Count < 1)
            {
                MessageBox.Show("请选择转写的文件");
                return;
            }
            if (!Settings.Default.isRegistered)
            {
                if (splitType == SplitType.Intelligence)
                {
                    MessageBox.Show("智能断句不可用，请选择时长断句，原因未注册");
                    return;
                }
                else if (splitType == SplitType.Stream)
                {
                    MessageBox.Show("流式转写不可用，请选择时长断句，原因未注册");
                    return;
                }
            }
            else
            {
                // For a registered copy, the code is checked over HTTP on the UI thread. A
                // response without "success" is treated as a logout. A response containing the
                // online-edition marker after its first character blocks this offline page.
                string str = Util.OperateHttpWeb.Verification(Settings.Default.RegisterCode);
                if (str.IndexOf("success") == -1)
                {
                    MessageBox.Show("您已经退出登录，请重新注册");
                    return;
                }
                if (str.IndexOf("S2T在线") > 0)
                {
                    MessageBox.Show("在线版只能使用在线转写功能");
                    return;
                }
            }
            // A relative folder under the current working directory. ResamplerOne and
            // doSpeech2TextPart write their WAV files here.
            if (!Directory.Exists("temp"))
            {
                Directory.CreateDirectory("temp");
            }
            // Run through Delegate.BeginInvoke on a thread-pool thread, a call that .NET Framework
            // supports. Any UI change from inside has to go through the Dispatcher.
            Action action = () =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    chooseFilesBtn.IsEnabled = false;
                    StartStopImage.Source = new BitmapImage(new Uri("pack://application:,,,/Skin/stop.png"));
                    StartStopTextBlock.Text = "停止";

                    statusProgressbar.Visibility = Visibility.Visible;
                    statusProgressbar.Value = 0;
                    msgTextBlock.Text = "0%";
                }), DispatcherPriority.SystemIdle);
                forSpeech2Text();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    chooseFilesBtn.IsEnabled = true;
                    StartStopImage.Source = new BitmapImage(new Uri("pack://application:,,,/Skin/start.png"));
                    StartStopTextBlock.Text = "转写";
                    // Counted after every run, including stopped ones and streamed ones. This is
                    // the counter that chooseFilesBtn_Click checks for the trial limit.
                    Settings.Default.s2tNum++;
                    Settings.Default.Save();
                }), DispatcherPriority.SystemIdle);
            };
            // Kept so that chooseFilesBtn_Click and start can refuse while IsCompleted is still
            // false.
            running = action.BeginInvoke(null, null);
        }

        /// <summary>
        /// 循环转写指定文件
        /// </summary>
        private void forSpeech2Text()
        {
            // Files are handled strictly one after another, and a stop is checked only once each
            // file has returned.
            foreach (var vi in _li)
            {
                forSpeech2TextOne(vi);
                if (_ForceStop)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 转写指定文件
        /// </summary>
        /// <param name="vfi"></param>
        private void forSpeech2TextOne(VoiceFileInfo vfi)
        {
            vfi.Status = "转写中...";
            // Setting ItemsSource to null and back forces the grid to read every row again, which
            // shows the new Status.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                //展示语音结果文字
                richTextBox.Document.Blocks.Clear();

                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;
            }), DispatcherPriority.SystemIdle);

            // Must run before either path, since both the segment cutter and SendAudioData read
            // vfi.tempPath.
            ResamplerOne(vfi);
            // Only the stream path can set this to false. The segment path leaves it true even
            // when some segments returned null.
            bool isSuccess = true;
            if (splitType == SplitType.Stream)
            {
                isSuccess = doSpeech2TextOneWebSocket(vfi);
            }
            else
            {
                var result = doSpeech2TextOne(vfi);
                // Failed segments add null entries to the list, which is passed on as it is,
                // together with the type tag.
                OperateSaveFile.saveResult(vfi.Path, result, "LFASR_STANDARD_RECORDED_AUDIO");
            }

            if (isSuccess)
            {
                vfi.Status = "转写完成";
            }
            else
            {
                vfi.Status = "转写失败";
            }
            vfi.type = "录音转写";
            // The date and time strings follow the current culture's short formats.
            vfi.operateTime = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();

            // Errors in local or remote logging are swallowed, so one logging failure does not
            // stop the remaining files.
            try
            {
                OperateSaveFile.saveLog(vfi);
                String jsonStr = JsonConvert.SerializeObject(vfi);
                DazzleUI2.Demo.log.AlibabaLog.PutData(AlibabaLog.Lyzx, jsonStr, "s2t");
            }
            catch
            {
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;
            }), DispatcherPriority.SystemIdle);
        }

        /// <summary>
        /// 采样
        /// </summary>
        /// <param name="vfi"></param>
        private void ResamplerOne(VoiceFileInfo vfi)
        {
            // The extension must be entirely lower case or entirely upper case. Any other case
            // mix, such as .Wav, goes to conversion.
            if (vfi.Path.EndsWith(".wav") || vfi.Path.EndsWith(".WAV"))
            {
                // A WAV already at 16 kHz, 16-bit mono is used in place without a copy.
                if (FFmpegUtil.IsWaveFormat(vfi.Path, 16000, 16, 1))
                {
                    vfi.tempPath = vfi.Path;

                    return;
                }
            }
            // For example, "a.mp3" becomes temp\atemp.wav.
            // Files that share a base name write to the same temp file.
            vfi.tempPath =
              string.Format(@"temp\{0}" + "temp.wav",
                vfi.Name.Substring(0, vfi.Name.LastIndexOf('.')));
            // Converts to 16 kHz, 16-bit mono, the same rate that session_begin_params declares to
            // the recognizer.
            FFmpegUtil.Convert(vfi.Path, vfi.tempPath, 16000, 16,
              1, false);
        }

        /// <summary>
        /// 转写一个文件
        /// </summary>
        /// <param name="vfi"></param>
        /// <returns></returns>
        private List<DataResult> doSpeech2TextOne(VoiceFileInfo vfi)
        {
            //切分成小段
            List<DataResult> speechRtList = new List<DataResult>();
            // Each neighbouring pair of points forms one segment. The points 0, 5, 10 and 12.4 s
            // give [0,5], [5,10] and [10,12.4].
            List<TimeSpan> timeSpans = getSplitPoint(vfi);
            for (int i = 1; i < timeSpans.Count; i++)
            {
                // The comparison is strict. With 5-second segments, the one starting at 300 s is
                // still transcribed, and the one starting at 305 s gets the placeholder with that
                // segment's bounds, after which the loop ends.
                if (timeSpans.ElementAt(i - 1).CompareTo(TimeSpan.FromMinutes(5)) > 0 && !Settings.Default.isRegistered)
                {
                    DataResult dataResult1 = new DataResult();
                    dataResult1.Bg = (int)timeSpans.ElementAt(i - 1).TotalMilliseconds;
                    dataResult1.Ed = (int)timeSpans.ElementAt(i).TotalMilliseconds;
                    dataResult1.Onebest = "-----------未注册版为您试转前5分钟---------";
                    showSpeech2TextPart(dataResult1, vfi);
                    speechRtList.Add(dataResult1);
                    break;
                }
                speechRtList.Add(doSpeech2TextPart(vfi, timeSpans.ElementAt(i - 1), timeSpans.ElementAt(i)));
                // Checked only after a segment has returned, so the native call is never
                // interrupted.
                if (_ForceStop)
                {
                    break;
                }
            }
            return speechRtList;
        }

        /// <summary>
        /// 获取分割点
        /// </summary>
        /// <param name="vfi"></param>
        /// <returns></returns>
        private List<TimeSpan> getSplitPoint(VoiceFileInfo vfi)
        {
            List<TimeSpan> timeSpans = new List<TimeSpan>();
            {
                //固定时间停顿
                int i = (int)vfi.Len.TotalSeconds / splitSecond;
                for (int j = 0; j < i + 1; j++)
                {
                    timeSpans.Add(TimeSpan.FromSeconds(j * splitSecond));
                }
            }
            // A remainder adds the exact end. 12.4 % 5 = 2.4 adds 12.4 s, while a Len of 10 s adds
            // nothing. A Len of 0 leaves only the point 0, so no segment is transcribed.
            if (vfi.Len.TotalSeconds % splitSecond > 0)
            {
                timeSpans.Add(vfi.Len);
            }

            return timeSpans;
        }

        /// <summary>
        /// 转写一段区域
        /// </summary>
        /// <param name="vfi"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private DataResult doSpeech2TextPart(VoiceFileInfo vfi, TimeSpan begin, TimeSpan end)
        {
            try
            {
                // Reversed bounds return null without cutting audio or calling the recognizer.
                if (begin.CompareTo(end) > 0)
                {
                    return null;
                }
                // Progress is reported at both the start and the end of the segment.
                showProgress(vfi, begin);
                DataResult result = new DataResult();
                result.Bg = (int)begin.TotalMilliseconds;
                result.Ed = (int)end.TotalMilliseconds;
                // Named from the hours, minutes and seconds of begin, so 65 s gives
                // temp\0-1-5.wav. The same names come back for every file and overwrite earlier
                // segments.
                string path = string.Format(@"temp\{0}-{1}-{2}.wav", begin.Hours, begin.Minutes, begin.Seconds);
                FFmpegUtil.GetSegment(vfi.tempPath, path, begin, end, false);
                // Blocks the worker until the native recognizer returns, then copies the returned
                // ANSI string into Onebest.
                result.Onebest = Marshal.PtrToStringAnsi(speech_to_text(login_params, session_begin_params, path));

                //展示分割语音结果文字
                showSpeech2TextPart(result, vfi);

                showProgress(vfi, end);
                return result;
            }
            catch (Exception ex)
            {
                // The error is shown on the UI thread, and the method returns null, so the loop
                // goes on with the next segment.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show("出错了：" + ex.Message);
                }), DispatcherPriority.SystemIdle);
            }
            return null;
        }

        private void showProgress(VoiceFileInfo vfi, TimeSpan position)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Position as a whole percentage of Len, truncated. For example, 7.5 s of 30 s
                // gives 25.
                int n = (int)(position.TotalSeconds / vfi.Len.TotalSeconds * 100);
                statusProgressbar.Value = n;
                msgTextBlock.Text = n + "%";
            }), DispatcherPriority.SystemIdle);
        }

        /// <summary>
        /// 展示分割语音结果文字
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="vfi"></param>
        private void showSpeech2TextPart(DataResult dr, VoiceFileInfo vfi)
        {
            // The text goes to the box and to the .txt file in the same dispatched action, so the
            // file is written on the UI thread in the order the segments finished.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                richTextBox.AppendText(dr.Onebest);
                richTextBox.ScrollToEnd();
                AppendText(dr.Onebest, vfi);
            }
      ), DispatcherPriority.SystemIdle);
        }

        /// <summary>
        /// 展示分割语音结果文字(WebSocket)
        /// </summary>
        /// <param name="cn"></param>
        private void showSpeech2TextPartWebSocket(Cn cn)
        {
            // Only results of type "0" are shown and appended to the file. They are given the
            // current streamed file from voiceFileInfo_.
            if ("0".Equals(cn.st.type))
            {
                DataResult dataResult = new DataResult();
                dataResult.Onebest = cn.result;
                showSpeech2TextPart(dataResult, voiceFileInfo_);
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                string r = cn.result;
                if ("1".Equals(cn.st.type))
                {
                    r += "...";
                }
            }), DispatcherPriority.SystemIdle);
        }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="onebest"></param>
        private void AppendText(string onebest,VoiceFileInfo vfi)
        {
            // The result file sits next to the source, with a suffix added. Append mode means
            // repeated runs keep adding to the same file.
            FileStream fs = new FileStream(vfi.Path + "-文稿-转写结果.txt", FileMode.Append);
            StreamWriter sw = new StreamWriter(fs);
            sw.Write(onebest);
            sw.Flush();
            sw.Close();
            fs.Close();
        }

        private void stopBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }
                // Opens the source with its associated program. With an empty grid the item stays
                // null, and the resulting exception is caught and ignored.
                System.Diagnostics.Process.Start(vfi.Path);
            }
            catch (Exception ex)
            {
            }
        }


        private void openDocBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }
                String path = vfi.Path;
                // Only the .doc result is looked for here. The .txt written by AppendText is not
                // checked.
                if (File.Exists(path + "-文稿-转写结果.doc"))
                {
                    System.Diagnostics.Process.Start(path + "-文稿-转写结果.doc");
                }
                else
                {
                    MessageBox.Show("不存在该语音文件对应的转写结果");
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }


        }

        private void openFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataGrid.HasItems)
                {
                    // Always uses the first row's folder, whatever row is selected.
                    VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.Items.GetItemAt(0);
                    FileInfo fileInfo = new FileInfo(vfi.Path);
                    System.Diagnostics.Process.Start(fileInfo.DirectoryName);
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

        private void mandarinRBtn_Checked(object sender, RoutedEventArgs e)
        {
            session_begin_params = "sub = iat, domain = iat, language = zh_cn, accent = mandarin, sample_rate = 16000, result_type = plain, result_encoding = gb2312";
        }

        private void cantoneseRBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (SplitType.Stream == splitType)
            {
                MessageBox.Show("粤语暂不支持流式听写");
            }
            session_begin_params = "sub = iat, domain = iat, language = zh_cn, accent = cantonese, sample_rate = 16000, result_type = plain, result_encoding = gb2312";
        }

        private void enRBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (SplitType.Stream == splitType)
            {
                MessageBox.Show("英语暂不支持流式听写");
            }
            session_begin_params = "sub = iat, domain = iat, language = en_us, sample_rate = 16000, result_type = plain, result_encoding = gb2312";
        }


        private void IntelligenceBtn_Checked(object sender, RoutedEventArgs e)
        {
            splitType = SplitType.Intelligence;
        }

        private void timerBtn_Checked(object sender, RoutedEventArgs e)
        {
            splitType = SplitType.Timer;
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            String v = e.AddedItems[0].ToString();
            // Removes the unit character and parses the rest, so "10秒" gives 10. Text that is not
            // a number throws FormatException, which is not caught here.
            splitSecond = int.Parse(v.Replace("秒", ""));
        }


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
                // The second check covers an empty grid, where selecting index 0 leaves nothing
                // selected.
                if (vfi == null)
                {
                    MessageBox.Show("没有录音文件");
                    return;
                }
                EditWindow editWindow = new EditWindow(vfi);
                editWindow.ShowDialog();
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void streamBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (session_begin_params.Equals("sub = iat, domain = iat, language = zh_cn, accent = cantonese, sample_rate = 16000, result_type = plain, result_encoding = gb2312"))
            {
                MessageBox.Show("粤语暂不支持流式听写");
            }
            if (session_begin_params.Equals("sub = iat, domain = iat, language = en_us, sample_rate = 16000, result_type = plain, result_encoding = gb2312"))
            {
                MessageBox.Show("英语暂不支持流式听写");
            }
            // The mode switches even after a warning. start refuses the unsupported combination
            // later.
            splitType = SplitType.Stream;
        }

        /// <summary>
        /// 转写文件(websocket流式)
        /// </summary>
        /// <param name="vfi"></param>
        /// <returns></returns>
        private bool doSpeech2TextOneWebSocket(VoiceFileInfo vfi)
        {
            // The shared streaming state is reset for each file before the socket is opened.
            voiceFileInfo_ = vfi;
            countdownEvent = new CountdownEvent(1);
            websocketFailed = false;
            string appId = ConfigMy.APPID;
            string secretKey = ConfigMy.SECRET_KEY;
            // Requests a card for the file's duration in whole seconds. Its app id and key are
            // stored encrypted and decrypted with AESUtil.AESPW, and without a card the file fails
            // at once.
            RechargeCard rechargeCard = RechargeCardTool.getRechargeCardByS2T(Settings.Default.RegisterCode, (int)vfi.tempLen.TotalSeconds);
            if (rechargeCard != null)
            {
                appId = AESUtil.AesDecrypt(rechargeCard.appId, AESUtil.AESPW);
                secretKey = AESUtil.AesDecrypt(rechargeCard.secretKey, AESUtil.AESPW);
            }
            else
            {
                showError("服务器繁忙");
                return false;
            }
            // The authorization parameters from getHandShakeParams are appended to the base URL.
            string url = ConfigMy.BASE_URL + IFlyAuthorizationUtil.getHandShakeParams(appId, secretKey);

            websocket = new WebSocket(url);

            // All handlers are attached before Open, so no early event can be missed.
            websocket.Opened += new EventHandler(Websocket_Opened);
            websocket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(Websocket_Error);
            websocket.Closed += new EventHandler(Websocket_Closed);
            websocket.MessageReceived += new EventHandler<MessageReceivedEventArgs>(Websocket_MessageReceived);

            websocket.Open();
            // Blocks the worker until Closed or Error signals. If both fire, the second Signal on
            // a zero count throws inside that handler's try and is absorbed there.
            countdownEvent.Wait();
            // The result is false when the socket failed or the audio could not be read.
            return !websocketFailed;
        }

        private void showError(String v)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                msgTextBlock.Text = v;
            }), DispatcherPriority.SystemIdle);
        }

        private void Websocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                // Parsing errors are only logged, so one bad message does not end the stream.
                Cn cn = IFlyWebSocketContent.getContent(e.Message);
                Console.WriteLine(cn.result);
                showSpeech2TextPartWebSocket(cn);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void Websocket_Closed(object sender, EventArgs e)
        {
            try
            {
                if (countdownEvent != null)
                {
                    // Releases the worker first, then bills the time elapsed since
                    // Websocket_Opened set the timestamp.
                    countdownEvent.Signal();
                }
                Console.WriteLine("Websocket_Closed" + e.ToString());
                RechargeCardTool.FillRechargeCardTime(Settings.Default.RegisterCode, DateTime.Now.Subtract(Websocket_Opened_Time));
            }
            catch
            {
            }
        }

        private void Websocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            try
            {
                // Set before Signal, so the worker reads true once Wait returns.
                websocketFailed = true;
                if (countdownEvent != null)
                {
                    countdownEvent.Signal();
                }
                Console.WriteLine("Websocket_Error" + e.Exception.Message);
            }
            catch
            {
            }
        }

        private void Websocket_Opened(object sender, EventArgs e)
        {
            try
            {
                Websocket_Opened_Time = DateTime.Now;
                // Sending runs on its own thread so that the socket's event thread is free to
                // deliver messages.
                Thread thread = new Thread(SendAudioData);
                thread.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        private void SendAudioData()
        {
            FileStream fs;

            try
            {
                fs = new FileStream(voiceFileInfo_.tempPath, FileMode.Open);
            }
            catch (Exception ex)
            {
                // Closing the socket raises Closed, which releases the waiting worker.
                websocketFailed = true;
                showError("出错了：" + ex.Message);
                websocket.Close();
                return;
            }

            // The whole file is sent from byte 0 onward, including the WAV header.
            long bytesLeft = fs.Length;
            byte[] buffer = new byte[ConfigMy.CHUNCKED_SIZE];
            int bufferSize = buffer.Length;
            int readCount = 0;
            int position = 0;
            long time = 0;
            TimeSpan fspan = TimeSpan.Zero;
            while (bytesLeft > 0)
            {
                // Each chunk is paced at no less than 40 ms, and fspan grows by 40 ms per chunk
                // whatever the chunk size. So 100 chunks show 4 s of progress.
                Thread.Sleep(40);
                fs.Position = position;
                // The last chunk is shorter than the buffer, so only the bytes that remain are
                // read and sent.
                if (bytesLeft < bufferSize)
                {
                    readCount = fs.Read(buffer, 0, Convert.ToInt32(bytesLeft));
                    websocket.Send(buffer, 0, Convert.ToInt32(bytesLeft));
                }
                else
                {
                    readCount = fs.Read(buffer, 0, bufferSize);
                    websocket.Send(buffer, 0, bufferSize);
                }
                if (readCount == 0)
                {
                    break;
                }
                position += readCount;
                bytesLeft -= readCount;
                long lt = long.Parse(DateUtil.ConvertDateTimeInt(System.DateTime.Now, false));
                // The first chunk only stores a timestamp. After that, the gap between sends is
                // compared with 40 and logged when it is shorter.
                if (time == 0)
                {
                    time = long.Parse(DateUtil.ConvertDateTimeInt(System.DateTime.Now, false));
                }
                else
                {
                    long l = lt - time;
                    if (l < 40)
                    {
                        Console.WriteLine("error time interval: " + l + " ms");
                    }
                    time = lt;
                }
                fspan = fspan.Add(TimeSpan.FromMilliseconds(40));
                showProgress(voiceFileInfo_, fspan);
                // For an unregistered copy, sending stops once the counted time passes 5 minutes,
                // and the placeholder text is shown.
                if (!Settings.Default.isRegistered && fspan.CompareTo(TimeSpan.FromMinutes(5)) > 0)
                {
                    DataResult dataResult1 = new DataResult();
                    dataResult1.Onebest = "-----------未注册版为您试转前5分钟---------";
                    showSpeech2TextPart(dataResult1, null);
                    break;
                }
                if (_ForceStop)
                {
                    break;
                }
            }
            Console.WriteLine("end of line");
            fs.Close();
            // Sent after the loop ends by any route, to mark the end of the audio. The worker
            // stays blocked until Closed or Error fires.
            websocket.Send("{\"end\": true}");

        }
    }
}
