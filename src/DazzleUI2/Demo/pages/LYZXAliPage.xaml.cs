/*
 * Drives a WPF page that takes up to ten audio files, converts them where needed, uploads them to
 * OSS storage, submits them to the speech recognizer picked by the radio buttons, and saves the
 * transcripts. The chosen recognizer is held as a string in appKeyAli, and every later stage
 * branches on it. translateBtn_Click runs forTranslate on a pool thread. It walks all files
 * through ChangeFile, upload, sendFile, getResult and deleteOss in that order, passing each
 * stage's output on through VoiceFileInfo fields (tempPath, ossid, Taskid). A 100 ms
 * DispatcherTimer reads the shared _status, _needTS and _PassedTS fields to redraw progress, and
 * UI changes from the worker are posted back through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using UIShell;
using DazzleUI2.Demo.util;
using Aliyun.OSS.Samples;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// LYZXAliPage.xaml 的交互逻辑
    /// </summary>

    public partial class LYZXAliPage : Page
    {
       

        /// <summary>
        /// Drives ShowProgress every 100 ms while a job runs. A new timer is created on each
        /// translate click and set to null by whichever path stops it, so most stoppers check for
        /// null first.
        /// </summary>
        DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Tick counter kept in 0..9 by ShowProgress; it is also passed to DoShowProgress to offset
        /// the moving bar.
        /// </summary>
        int times;
        /// <summary>
        /// Recognizer key that selects branches in ChangeFile, upload, sendFile and getResult. The
        /// default is the same value multiDomainBtn sets.
        /// </summary>
        private string appKeyAli = "nls-service-multi-domain";
       /// <summary>
       /// Files of the current job, filled by chooseFileBtn_Click and walked by the worker thread.
       /// Each entry carries its paths, length, upload keys and task ids from stage to stage.
       /// </summary>
       private List<VoiceFileInfo> _li = new List<VoiceFileInfo>();
        /// <summary>
        /// Current stage, written by forTranslate on the worker thread and read on each tick to
        /// pick the bar layout and to decide whether elapsed time counts.
        /// </summary>
        private S2TStatus _status = S2TStatus.LoadingFile;
        /// <summary>
        /// Estimated duration, which is the total audio length divided by 6, set when files are
        /// chosen.
        /// </summary>
        private TimeSpan _needTS = TimeSpan.Zero;
        /// <summary>
        /// Elapsed time shown on the bar, reset to zero when files are chosen.
        /// </summary>
        private TimeSpan _PassedTS = TimeSpan.Zero;
        public LYZXAliPage()
        {
            InitializeComponent();
           
        }
        /// <summary>
        /// 简体中文识别模型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void generalChineseBtn_Checked(object sender, RoutedEventArgs e)
        {
            // The general Chinese and English values send sendFile and getResult to the DorbeMex
            // calls, and upload makes a single object for them instead of hourly pieces.
            appKeyAli = "通用中文识别模型";
        }
        private void generalEnglishBtn_Checked(object sender, RoutedEventArgs e)
        {
            appKeyAli = "通用英文识别模型";
        }

        private void multiDomainBtn_Checked(object sender, RoutedEventArgs e)
        {
            appKeyAli = "nls-service-multi-domain";
        }

        private void telephone8khzBtn_Checked(object sender, RoutedEventArgs e)
        {
            // The telephone key makes ChangeFile target 8000 Hz instead of 16000 Hz.
            appKeyAli = "nls-service-telephone8khz";
        }
        #region 自动转写
        // 阿里云长音频文件录音转写——非实时
        private void translateBtn_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in this order: empty list, trial limits, basic-version block, then an
            // online check of the registration code. Any failure returns before the timer or the
            // worker is started.
            if (_li.Count < 1)
            {
                MessageBox.Show("请选择需要转写的文件");
                return;
            }
            if (!Properties.Settings.Default.isRegistered && _li.Count() > 1)
            {
                MessageBox.Show("未注册版一次只能选择一个文件");
                return;
            }
            // s2tNum counts runs and the test is `> 6`, so counts 0 through 6 pass and seven trial
            // runs are allowed before this blocks. The list is cleared, so a retry must pick files
            // again.
            if (!Properties.Settings.Default.isRegistered && Properties.Settings.Default.s2tNum > 6)
            {
                _li.Clear();
                if (MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel).Equals(MessageBoxResult.OK))
                {
                    (Window.GetWindow(this) as MainWindow).Register();
                }
                return;
            }
          
            if (Properties.Settings.Default.isRegistered &&"基础版".Equals( Properties.Settings.Default.Version))
            {
                _li.Clear();
                MessageBox.Show("录音转写2为高级版功能");
                return;
            }
            if (Properties.Settings.Default.isRegistered)
            {
                // Blocking network call on the UI thread. The reply must contain the success
                // marker, and a reply that also contains the online-version marker past its first
                // character stops here.
                var result = Util.OperateHttpWeb.Verification(Properties.Settings.Default.RegisterCode);
                if (result.IndexOf("success") == -1)
                {
                    MessageBox.Show("您已经退出登录，请重新注册");
                    return;
                }
                if (result.IndexOf("S2T在线") > 0)
                {
                    MessageBox.Show("在线版只能使用在线转写功能");
                    return;
                }
            }
        
            // Buttons stay disabled for the whole run and are re-enabled only by the completion
            // callback queued at the end of the worker.
            chooseFileBtn.IsEnabled = false;
            translateBtn.IsEnabled = false;
            msgTb.Visibility = Visibility.Visible;
            msgTb.Text = "...";
            progressGrid.Visibility = Visibility.Visible;
            // The timer runs on the UI thread, so ShowProgress can touch controls directly. Render
            // priority keeps the ticks flowing while the worker runs.
            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render);
            dispatcherTimer.Tick += new EventHandler(ShowProgress);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dispatcherTimer.IsEnabled = true;
            dispatcherTimer.Start();
 // Asynchronous delegate invocation runs the pipeline on a thread-pool thread so the UI stays
 // responsive. Errors are handled inside the delegate because EndInvoke is not called here.
 new System.Action(() =>
            {
               
                try
            {
                // forTranslate reports its own per-file errors and returns, so only exceptions
                // outside those handlers reach this catch.
                forTranslate();
                }
                catch (Exception ex)
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                        MessageBox.Show("出错了。" + ex.Message);
                    }), DispatcherPriority.SystemIdle, null);
                }
            // Queued after forTranslate returns, whether it finished, stopped at a failed file or
            // threw. Every run therefore re-enables the buttons and counts toward the trial limit.
            Dispatcher.BeginInvoke((Action)(() =>
              {
                  chooseFileBtn.IsEnabled = true;
                  translateBtn.IsEnabled = true;
                  Properties.Settings.Default.s2tNum += 1;
                  Properties.Settings.Default.Save();
              }), DispatcherPriority.SystemIdle, null);
            }).BeginInvoke(null, null);
        }

       private void ShowProgress(object sender, EventArgs e)
        {
            times++;
            // The timer ticks every 100 ms, so `times` cycles through 0 to 9. Each full cycle adds
            // one second to the elapsed time, and only while files are loaded or being
            // transcribed. Conversion and upload time is never counted.
            if (times >= 10)
            {
                times = 0;
                if (_status == S2TStatus.Loaded || _status == S2TStatus.S2Ting)
                {
                    _PassedTS = _PassedTS.Add(TimeSpan.FromSeconds(1));
                }
            }
            // The redraw is queued at idle priority so it waits behind other pending UI work.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                DoShowProgress(times);
            }), DispatcherPriority.SystemIdle, null);
        }
        private void DoShowProgress(int times)
        {
            // Builds the status text and bar layout from _status and the two TimeSpan fields. The
            // default text shows the estimate and the elapsed time, and some stages replace it.
            string tj = "";
           
            // When elapsed time exceeds the estimate, a suffix advising a new run is added. For
            // example, an estimate of 00:15:00 with 00:15:01 elapsed triggers it.
            if (_needTS.CompareTo(_PassedTS) < 0)
            {
                tj = "，超时，建议重转";
            }
            string msg = string.Format("转写预计需要时间：{0}  已经转写时间：{1}{2}", _needTS.ToString("hh\\:mm\\:ss"), _PassedTS.ToString("hh\\:mm\\:ss"), tj);
            // Nominal bar width in pixels, with 48 taken off for a 24 px inset. Init gives a 552
            // px background at left 24. The conversion and loading stages start the background at
            // 200 with 352 px and give the filled bar 152 px. Transcription fills 552 px.
            double width = 600;
            switch (_status)
            {
                case S2TStatus.Init:
                    progressBgImg.Margin = new Thickness(24, 0, 0, 0);
                    progressBgImg.Width = width - 48;
                    progressImg.Width = 0;

                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/gray1.jpg", UriKind.Relative));
                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/gray2.jpg", UriKind.Relative));
                    num3Img.Source = new BitmapImage(new Uri("/Skin/num/gray3.jpg", UriKind.Relative));
                    num4Img.Source = new BitmapImage(new Uri("/Skin/num/gray4.jpg", UriKind.Relative));
                    break;
                case S2TStatus.ChangeFile:
                    msg = string.Format("转写预计需要时间：{0}  正在将文件转为合适的格式，如耗时较长，可手工处理", _needTS.ToString("hh\\:mm\\:ss"));
                    progressBgImg.Margin = new Thickness(width / 3, 0, 0, 0);
                    progressBgImg.Width = width / 3 * 2 - 48;
                    progressImg.Width = width / 3 - 48;
                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    break;
                case S2TStatus.LoadingFile:
                    msg = string.Format("转写预计需要时间：{0}  正在加载文件", _needTS.ToString("hh\\:mm\\:ss"));
                    progressBgImg.Margin = new Thickness(width / 3, 0, 0, 0);
                    progressBgImg.Width = width / 3 * 2 - 48;
                    progressImg.Width = width / 3 - 48;
                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    break;
                case S2TStatus.Loaded:
                    progressBgImg.Margin = new Thickness(width / 3, 0, 0, 0);
                    progressBgImg.Width = width / 3 * 2 - 48;
                    progressImg.Width = width / 3 - 48;
                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    break;
                case S2TStatus.S2Ting:
                    progressBgImg.Width = 0;
                    progressImg.Width = width - 48;
                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    num3Img.Source = new BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));
                    break;
                // This is the only case here that stops the timer, so it is the last redraw of a
                // successful run. The text switches to the actual time in constant format.
                case S2TStatus.S2Ted:
                    progressBgImg.Width = 0;
                    progressImg.Width = width - 48;
                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    num3Img.Source = new BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));
                    num4Img.Source = new BitmapImage(new Uri("/Skin/num/blue4.jpg", UriKind.Relative));
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }
                    msg = string.Format("转写完成  实际转写时间：{0}",  _PassedTS.ToString("c"));
                    break;
                default:
                    break;
            }
            msgTb.Text = msg;
            // This places the moving bar at 24 to 51 px, from `times` 0 to 9, which gives the
            // small back-and-forth motion on each tick.
            progressImg.Margin = new Thickness(24 + times * 3, 0, 0, 0);
        }

        /// <summary>
        /// Runs on the worker thread. Each stage loops over every file before the next stage
        /// starts, so all conversions finish before any upload, and all submissions finish before
        /// any result is fetched. A stage method that returns false has already shown its error.
        /// The return here leaves _status at that stage and skips the later stages for all files.
        /// </summary>
        private void forTranslate()
        {
           
            _status = S2TStatus.ChangeFile;
            for (int i = 0; i < _li.Count; i++)
            {

                if (!ChangeFile(_li.ElementAt(i)))
                {
                    return;
                }

            }
            _status = S2TStatus.LoadingFile;
            for (int i = 0; i < _li.Count; i++)
            {

                if (!upload(_li.ElementAt(i)))
                {
                    return;
                }

            }
            // List<T> raises no change events, so the grid is unbound and rebound to redraw the
            // rows with their new Status values.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;
            }), DispatcherPriority.SystemIdle, null);
            //---------------加载完成-------------
            _status = S2TStatus.Loaded;
            for (int i = 0; i < _li.Count; i++)//先全部发送
            {

                if (!sendFile(_li.ElementAt(i)))
                {
                    return;
                }

            }
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;
            }), DispatcherPriority.SystemIdle, null);
            _status = S2TStatus.S2Ting;
            for (int i = 0; i < _li.Count; i++)
            {

                if (!getResult(_li.ElementAt(i)))
                {
                    return;
                }

            }
            // Uploaded objects are removed only after every result has been fetched. deleteOss
            // swallows its errors, so cleanup cannot stop the run.
            for (int i = 0; i < _li.Count; i++)
            {

                deleteOss(_li.ElementAt(i));
            }
            this.Dispatcher.BeginInvoke((Action)(() =>
            {

                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;
            }), DispatcherPriority.SystemIdle, null);
            // S2Ted lets the next tick draw the finished layout and stop the timer.
            _status = S2TStatus.S2Ted;
        

        }

        private void deleteOss(VoiceFileInfo voiceFileInfo)
        {
            try {
                // Files without uploads are skipped. ossid may hold several object keys joined by
                // ';', and each is deleted in turn. The first failure ends the loop for that file
                // and is only written to the console.
                if (string.IsNullOrWhiteSpace(voiceFileInfo.ossid))
                {
                    return;
                }
                var oss = voiceFileInfo.ossid.Split(';');
                foreach (var item in oss)
                {
                    DeleteObjectsSample.DeleteObject(item);
                }

            } catch (Exception ex) {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    Console.Write(ex.Message);
                }), DispatcherPriority.SystemIdle, null);
            }
        }

        /// <summary>
        /// Rejects files longer than 5 hours and picks the working copy. tempPath starts as the
        /// source path and is replaced by ResamplerOne only when the source is not already 16-bit
        /// mono at the target rate: 8000 Hz for the telephone key, 16000 Hz otherwise. The 5-hour
        /// cap also bounds the hourly segment count in upload.
        /// </summary>
        private bool ChangeFile(VoiceFileInfo voiceFileInfo)
        {
            try
            {
                // A length over the cap sets the row status and returns false without stopping the
                // timer or writing the message box; an exception instead stops the timer and shows
                // the file name.
                if (voiceFileInfo.Len.CompareTo(TimeSpan.FromHours(5))>0)
                {
                    voiceFileInfo.Status = "超过5小时";
                    return false;
                }

                voiceFileInfo.tempPath = voiceFileInfo.Path;
                if ("nls-service-telephone8khz".Equals( appKeyAli))
                {
                    if (!FFmpegUtil.IsWaveFormat(voiceFileInfo.Path, 8000, 16, 1))
                    {
                        ResamplerOne(voiceFileInfo, 8000);
                    }
                } else {
                    if (!FFmpegUtil.IsWaveFormat(voiceFileInfo.Path, 16000, 16, 1))
                    {
                        ResamplerOne(voiceFileInfo, 16000);
                    }
                }
            }
            catch (Exception ex)
            {

                Dispatcher.BeginInvoke((Action)(() =>
                  {
                      if (dispatcherTimer != null)
                      {
                          dispatcherTimer.Stop();
                          dispatcherTimer = null;
                      }
                      msgTb.Text = "出错了：" + voiceFileInfo.Name + ex.Message;
                  }), DispatcherPriority.SystemIdle, null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects recognition results for one file according to appKeyAli, saves them under the
        /// source path through OperateSaveFile, marks the file done, and writes local and remote
        /// logs. A key that matches none of the three branches yields an empty list, which is still
        /// saved.
        /// </summary>
        private bool getResult(VoiceFileInfo voiceFileInfo)
        {
            try
            {

                // An empty task id means the file was never submitted. The error below stops the
                // timer and result collection for the remaining files.
                if (string.IsNullOrWhiteSpace(voiceFileInfo.Taskid))
                {
                    throw new Exception("未提交转写任务");
                }
                List<DataResult> li = new List<DataResult>();
                if ("通用中文识别模型".Equals(appKeyAli) || "通用英文识别模型".Equals(appKeyAli))
                {
                    li.AddRange(PutObjectSample.getResultDorbeMex(voiceFileInfo.Taskid));
                }
                else if ("nls-service-multi-domain".Equals(appKeyAli) || "nls-service-telephone8khz".Equals(appKeyAli))
                {
                    // Taskid holds one id per hourly segment in upload order, and each id is
                    // passed along with its position i in that list.
                    var segOss = voiceFileInfo.Taskid.Split(';');
                    for (int i = 0; i < segOss.Length; i++)
                    {
                        var item = segOss[i];
                        li.AddRange(PutObjectSample.getResult(item, i));
                    }

                }
                else if ("baidu_audio_file".Equals(appKeyAli))
                {
                    li.AddRange(PutObjectSample.getResultBaidu(voiceFileInfo));
                }

                // Trial runs get an extra entry whose start and end both equal the file length in
                // milliseconds. After the trial cut Len is 5 minutes, so both are 300000.
                if (!Properties.Settings.Default.isRegistered)
                {
                    DataResult dr = new DataResult();
                    dr.Bg = (int)voiceFileInfo.Len.TotalMilliseconds;
                    dr.Ed = (int)voiceFileInfo.Len.TotalMilliseconds;
                    dr.Onebest = "-----------未注册版为您试转前5分钟---------";
                    li.Add(dr);
                }
                
                UIShell.WpfShellPlugin.OperateSaveFile.saveResult(voiceFileInfo.Path, li, "LFASR_STANDARD_RECORDED_AUDIO");
                voiceFileInfo.Status = "转写完成";
                voiceFileInfo.type = "录音转写2";
                // Stored as text built from the short date and short time of the current culture.
                voiceFileInfo.operateTime = System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString();
                UIShell.WpfShellPlugin.OperateSaveFile.saveLog(voiceFileInfo);
                //log到阿里
                var jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(voiceFileInfo);
                UIShell.WpfShellPlugin.OperateSaveFile.saveLog(Properties.Settings.Default.RegisterCode+"-"+System.DateTime.Now.ToString()+"-ali"+jsonStr);
                log.AlibabaLog.PutData(log.AlibabaLog.Lyzx2, jsonStr, "s2t");
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }
                    msgTb.Text = "出错了：" + voiceFileInfo.Name + ex.Message;
                }), DispatcherPriority.SystemIdle, null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Submits each uploaded object as a recognition task through a presigned URI and stores
        /// the returned ids in Taskid. The general keys send one task along with the length in
        /// whole seconds. The multi-domain, telephone and baidu_audio_file keys send one task per
        /// object key and join the ids with ';' in the same order, which getResult relies on when
        /// splitting them.
        /// </summary>
        private bool sendFile(VoiceFileInfo voiceFileInfo)
        {
           
            try
            {

                // With no upload there is nothing to submit. This still counts as success and
                // leaves Taskid unset.
                if (string.IsNullOrWhiteSpace(voiceFileInfo.ossid))
                {
                    return true;
                }

               
                if ("通用中文识别模型".Equals(appKeyAli) || "通用英文识别模型".Equals(appKeyAli))
                {
                    var uri = PutObjectSample.PresignedUri(voiceFileInfo.ossid);
                    // Len may already be the 5-minute trial length set by upload.
                    string sendtaskId = PutObjectSample.sendFileDorbeMex(appKeyAli, uri.AbsoluteUri, (int)voiceFileInfo.Len.TotalSeconds);
                    voiceFileInfo.Taskid = sendtaskId;
                }
                else if ("nls-service-multi-domain".Equals(appKeyAli) || "nls-service-telephone8khz".Equals(appKeyAli))
                {
                    var oss = voiceFileInfo.ossid.Split(';');
                    var taskIds = new List<string>();
                    foreach (var item in oss)
                    {
                        var uri = PutObjectSample.PresignedUri(item);
                        string sendtaskId = PutObjectSample.sendFile(appKeyAli, uri.AbsoluteUri);
                        taskIds.Add(sendtaskId);
                    }
                    voiceFileInfo.Taskid = string.Join(";", taskIds.ToArray());
                }
                else if ("baidu_audio_file".Equals(appKeyAli))
                {
                    var oss = voiceFileInfo.ossid.Split(';');
                    var taskIds = new List<string>();
                    foreach (var item in oss)
                    {
                        var uri = PutObjectSample.PresignedUri(item);
                        string sendtaskId = MyTask.baidu.AudioFileTranslate.createTask(Properties.Settings.Default.RegisterCode, uri.AbsoluteUri, voiceFileInfo);
                        taskIds.Add(sendtaskId);
                    }
                    voiceFileInfo.Taskid = string.Join(";", taskIds.ToArray());
                }
                voiceFileInfo.Status = "转写中";
                var jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(voiceFileInfo);
                UIShell.WpfShellPlugin.OperateSaveFile.saveLog(Properties.Settings.Default.RegisterCode+"-"+System.DateTime.Now.ToString()+"-ali"+jsonStr);
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }
                    msgTb.Text = "出错了：" + voiceFileInfo.Name + ex.Message;
                }), DispatcherPriority.SystemIdle, null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Produces the converted working copy, keeps its path in vfi.tempPath and returns it. Only
        /// the .mp3, .MP3 and .Mp3 endings take the first branch, which keeps the source when
        /// tempPath already matches the rate.
        /// </summary>
        private string ResamplerOne(VoiceFileInfo vfi,int rate)
        {
            if (vfi.Path.EndsWith(".mp3")|| vfi.Path.EndsWith(".MP3")||vfi.Path.EndsWith(".Mp3"))
            {
                if (FFmpegUtil.IsWaveFormat(vfi.tempPath, rate, 16, 1))
                {
                    vfi.tempPath = vfi.Path;
                    return vfi.tempPath;
                }

            }

            // The output name drops the last extension and adds a suffix, so meeting.wav becomes
            // temp\meetingtemp.mp3. A name without a dot makes Substring throw, which ChangeFile
            // reports. The relative temp folder resolves against the working directory.
            vfi.tempPath = string.Format("temp\\{0}temp.mp3", vfi.Name.Substring(0, vfi.Name.LastIndexOf('.')));
            FFmpegUtil.Convert(vfi.Path, vfi.tempPath, rate, 16, 1,false);
            return vfi.tempPath;
        }

        /// <summary>
        /// Uploads the working copy to OSS and records the object keys in ossid. The general keys
        /// and baidu_audio_file upload a single object, while multi-domain and telephone split the
        /// audio into one-hour pieces. Trial users are cut to the first 5 minutes on both paths,
        /// and Len is overwritten to 5 minutes so that sendFile and getResult see the shortened
        /// length.
        /// </summary>
        private bool upload(VoiceFileInfo voiceFileInfo)
        {
            try {
                if ("通用中文识别模型".Equals(appKeyAli) || "通用英文识别模型".Equals(appKeyAli) || "baidu_audio_file".Equals(appKeyAli))
                {
                    //只能上传5分钟
                    if (!Properties.Settings.Default.isRegistered && voiceFileInfo.Len.CompareTo(System.TimeSpan.FromMinutes(5))>0)
                    {
                        //需要上传的片段
                        TimeSpan segLen = TimeSpan.FromMinutes(5);
                        // The trial piece always uses this same temp name, so each trial run
                        // overwrites the previous file.
                        var segLen0 = string.Format(@"temp\{0}-{1}-{2}.mp3", 0, 0, 0);
                        FFmpegUtil.GetSegment(voiceFileInfo.tempPath, segLen0, TimeSpan.Zero, segLen, true);
                        voiceFileInfo.ossid = PutObjectSample.PutObjectWithHeader(segLen0);
                        voiceFileInfo.Len = TimeSpan.FromMinutes(5);
                    }
                    else
                    {
                        voiceFileInfo.ossid = PutObjectSample.PutObjectWithHeader(voiceFileInfo.tempPath);
                    }
                }
                else if ("nls-service-multi-domain".Equals(appKeyAli) || "nls-service-telephone8khz".Equals(appKeyAli))
                {
                    // One segment is made per full hour, plus one for any remainder. For example,
                    // Len 2:30:00 gives 2 + 1 = 3 segments covering 0–60, 60–120 and 120–150
                    // minutes. Hours ignores whole days, which the 5-hour cap in ChangeFile keeps
                    // out.
                    int segCount = voiceFileInfo.Len.Hours;
                    if (voiceFileInfo.Len.Minutes > 0 || voiceFileInfo.Len.Seconds > 0)
                    {
                        segCount++;
                    }
                    var ossIds = new List<string>();
                    for (int i = 1; i < segCount+1; i++)
                    {
                        TimeSpan start = TimeSpan.FromMinutes(60 * (i-1));
                        // Once the trial cut has shortened `Len`, no later segment is made.
                        if (start.CompareTo(voiceFileInfo.Len) >= 0)
                        {
                            break;
                        }
                        TimeSpan end = TimeSpan.FromMinutes(60 * i);
                        if (end.CompareTo(voiceFileInfo.Len) > 0)
                        {
                            end = voiceFileInfo.Len;
                        }
                        // For a 12-minute trial file, the single segment's end drops from 12 to 5
                        // minutes.
                        if (!Properties.Settings.Default.isRegistered && end.CompareTo(System.TimeSpan.FromMinutes(5))>0)
                        {
                            end = TimeSpan.FromMinutes(5);
                            voiceFileInfo.Len = TimeSpan.FromMinutes(5);
                        }
                        // Segment files are named by their start time, so the segment starting at
                        // 60 minutes becomes temp\1-0-0.mp3.
                        var segPath = string.Format(@"temp\{0}-{1}-{2}.mp3", start.Hours, start.Minutes, start.Seconds);
                        FFmpegUtil.GetSegment(voiceFileInfo.tempPath, segPath, start, end, true);
                        ossIds.Add(PutObjectSample.PutObjectWithHeader(segPath));
                    }
                    // Keys are joined with ';' in segment order, and sendFile and deleteOss split
                    // them back apart.
                    voiceFileInfo.ossid = string.Join(";", ossIds.ToArray());

                }

                voiceFileInfo.Status = "加载完成";

                var jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(voiceFileInfo);
                UIShell.WpfShellPlugin.OperateSaveFile.saveLog(Properties.Settings.Default.RegisterCode+"-"+System.DateTime.Now.ToString()+"-ali"+jsonStr);
            } catch (Exception ex)
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }
                    msgTb.Text = "出错了：" + voiceFileInfo.Name + ex.Message;
                }), DispatcherPriority.SystemIdle, null);
                return false;
            }

            return true;
        }

        #endregion
        #region 通用方法
        /// <summary>
        /// Validates the picked paths against the limits, builds a fresh VoiceFileInfo per path
        /// with its duration probed by FFmpegUtil, and resets the estimate, elapsed time and stage
        /// for a new run. A null result from the picker returns with the current list untouched.
        /// </summary>
        private void chooseFileBtn_Click(object sender, RoutedEventArgs e)
        {
            string[] leftfilepaths = WpfSplit.CommonTools.chooseFile(null);
            if (leftfilepaths == null)
            {
                return;
            }
            // More than ten files is rejected without clearing the previous list, unlike the trial
            // checks below.
            if (leftfilepaths.Length > 10)
            {
                MessageBox.Show("一次最大能选择10个文件");
                return;
            }
            if (!Properties.Settings.Default.isRegistered && leftfilepaths.Count() > 1)
            {
                _li.Clear();
                MessageBox.Show("未注册版一次只能选择一个文件");
                return;
            }
            if (!Properties.Settings.Default.isRegistered && Properties.Settings.Default.s2tNum > 6)
            {
                _li.Clear();
                if (MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel).Equals(MessageBoxResult.OK))
                {
                    (Window.GetWindow(this) as MainWindow).Register();
                }
                return;
            }
           
            if (Properties.Settings.Default.isRegistered && "基础版".Equals(Properties.Settings.Default.Version))
            {
                _li.Clear();
                MessageBox.Show("录音转写2为高级版功能");
                return;
            }
            try
            {
                _li.Clear();
                _needTS = TimeSpan.Zero;
                foreach (var item in leftfilepaths)
                {

                    VoiceFileInfo vfi = new VoiceFileInfo();
                    vfi.Path = item;
                    vfi.Status = "新添加";
                   vfi.Len = FFmpegUtil.GetVideoDuration(item);
                    vfi.Name = vfi.Path.Substring(vfi.Path.LastIndexOf("\\") + 1);
                    vfi.tempPath = vfi.Path;
                    vfi.tempLen = vfi.Len;
                    //长文件自动切换
                    if (vfi.Len.CompareTo(TimeSpan.FromMinutes(5))>0)
                    {
                        // Checking the button raises its Checked handler if it was unchecked,
                        // which switches appKeyAli to the multi-domain key that upload splits into
                        // hourly pieces.
                        this.multiDomainBtn.IsChecked = true;
                    }
                    _li.Add(vfi);
                    // Lengths are summed here. For example, 30 and 60 minutes give 90 minutes,
                    // which the division below turns into a 15-minute estimate.
                    _needTS = _needTS.Add(vfi.Len);

                }
                
                _needTS = TimeSpan.FromSeconds(_needTS.TotalSeconds / 6);//按照6倍速听写时间计算
                _status = S2TStatus.Init;
                _PassedTS = TimeSpan.Zero;
                // Draws the Init layout with grey step numbers while the grid is collapsed, so the
                // next run starts from an empty bar.
                DoShowProgress(0);
                progressGrid.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // Any probe failure drops the whole selection, not only the bad file. It then
                // tries to open a help page in the default browser and ignores any error from
                // that.
                _li.Clear();
                MessageBox.Show(string.Format("Not a supported input file ({0})", ex.Message));
                try
                {
                    System.Diagnostics.Process.Start("https://www.speechvendor.example/notsupport.html");
                }
                catch (Exception)
                {
                    
                }
                return;
            }


            // Rebinding makes the grid show the new list contents.
            dataGrid.ItemsSource = null;
            dataGrid.ItemsSource = _li;
        }

        private void openFolderBtn_Click(object sender, RoutedEventArgs e)
        {

            try

            {

                if (dataGrid.HasItems)
                {

                    // Opens the folder of the first row's file, not the selected row.
                    FileInfo file = new FileInfo((dataGrid.Items.GetItemAt(0) as VoiceFileInfo).Path);

                    System.Diagnostics.Process.Start(file.DirectoryName);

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

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection the first row is selected and used. On an empty grid vfi stays
                // null, and the resulting exception is only written to the console.
                var vfi = dataGrid.SelectedItem as VoiceFileInfo;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = dataGrid.SelectedItem as VoiceFileInfo;
                }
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
                var vfi = dataGrid.SelectedItem as VoiceFileInfo;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = dataGrid.SelectedItem as VoiceFileInfo;
                }
                // The transcript is looked up as the audio path with a fixed suffix ending in .doc
                // appended to it.
                string docName = vfi.Path + "-文稿-转写结果.doc";
                if (File.Exists(docName))
                {
                    System.Diagnostics.Process.Start(docName);
                }
                else
                {
                    MessageBox.Show("不存在该语音文件对应的转写结果");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var vfi = dataGrid.SelectedItem as VoiceFileInfo;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = dataGrid.SelectedItem as VoiceFileInfo;
                }
                // Unlike play and open, this handler catches an empty grid with a message before
                // EditWindow is built.
                if (vfi == null)
                {
                    MessageBox.Show("没有录音文件");
                    return;
                }
                EditWindow win = new EditWindow(vfi);
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show("出错了。" + ex.Message);
            }

        }

        private void baiduBtn_Checked(object sender, RoutedEventArgs e)
        {
            // This key uses the createTask and getResultBaidu calls, and upload makes a single
            // object for it as with the general keys.
            appKeyAli = "baidu_audio_file";
        }
        #endregion
    }
}
