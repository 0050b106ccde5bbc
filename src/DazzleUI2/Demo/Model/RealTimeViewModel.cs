using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading;
using DazzleUI2.Demo.config;
using DazzleUI2.Demo.ifly.util;
using DazzleUI2.Demo.pages.ViewModel;
using DazzleUI2.Demo.Properties;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.ViewModel;
using NAudio.Wave;
using s2t_expert.business;
using UIShell.WpfShellPlugin;
using WebSocket4Net;

namespace DazzleUI2.Demo.Model
{
    /// <summary>
    /// 实时转写: streams a capture device (16000 Hz, 16-bit, mono) to the iFly real-time service
    /// as LYZXPage streams a file, and exposes the text of the current sentence.
    /// </summary>
    class RealTimeViewModel : ViewModelBase
    {
        /// <summary>
        /// %TEMP%\SelbeVexAudio: the recordings go here, and RealTimePage.save2Doc writes beside them.
        /// </summary>
        public static readonly string AudioFolder = Path.Combine(Path.GetTempPath(), "SelbeVexAudio");

        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly WaveFormat waveFormat = new WaveFormat(16000, 16, 1);
        private WaveInEvent waveIn;
        private WebSocket websocket;
        private WaveFileWriter writer;
        private WaveOutEvent waveOut;
        private BufferedWaveProvider playBuffer;
        private DateTime openedTime;
        private bool capturing;
        private TimeSpan sent;
        private int srtIndex;

        public List<string> CaptureDevices { get; private set; }
        public int SelectedDeviceIndex { get; set; }
        public bool PlaySound { get; set; }
        public bool IsRecord { get; set; }
        public ObservableCollection<VoiceFileInfo> Recordings { get; private set; }

        private string currentFileName;
        public string CurrentFileName
        {
            get { return currentFileName; }
            private set { currentFileName = value; OnPropertyChanged("CurrentFileName"); }
        }

        private string timeText = "00:00:00";
        public string TimeText
        {
            get { return timeText; }
            private set { timeText = value; OnPropertyChanged("TimeText"); }
        }

        private string currentText = "";
        /// <summary>
        /// The recognised text of the current sentence.
        /// </summary>
        public string CurrentText
        {
            get { return currentText; }
            private set { currentText = value; OnPropertyChanged("CurrentText"); }
        }

        private string message = "";
        public string Message
        {
            get { return message; }
            private set { message = value; OnPropertyChanged("Message"); }
        }

        public bool IsRunning
        {
            get { return waveIn != null; }
        }

        public RealTimeViewModel()
        {
            Directory.CreateDirectory(AudioFolder);
            Recordings = new ObservableCollection<VoiceFileInfo>();
            CaptureDevices = new List<string>();
            for (int n = 0; n < WaveIn.DeviceCount; n++)
            {
                CaptureDevices.Add(WaveIn.GetCapabilities(n).ProductName);
            }
        }

        /// <summary>
        /// Connects with the credentials of a recharge card; the capture starts when the socket opens.
        /// </summary>
        public bool Start()
        {
            if (waveIn != null)
            {
                return false;
            }
            // The length of a live run is not known beforehand: the card is asked for a minute.
            RechargeCard rechargeCard = RechargeCardTool.getRechargeCardByS2T(Settings.Default.RegisterCode, 60);
            if (rechargeCard == null)
            {
                Message = "服务器繁忙";
                return false;
            }
            string appId = AESUtil.AesDecrypt(rechargeCard.appId, AESUtil.AESPW);
            string secretKey = AESUtil.AesDecrypt(rechargeCard.secretKey, AESUtil.AESPW);
            CurrentFileName = string.Format("{0:yyyy-MM-dd HH-mm-ss}.wav", DateTime.Now);
            CurrentText = "";
            sent = TimeSpan.Zero;
            srtIndex = 0;
            writer = IsRecord ? new WaveFileWriter(Path.Combine(AudioFolder, CurrentFileName), waveFormat) : null;
            if (PlaySound)
            {
                playBuffer = new BufferedWaveProvider(waveFormat) { DiscardOnBufferOverflow = true };
                waveOut = new WaveOutEvent();
                waveOut.Init(playBuffer);
                waveOut.Play();
            }
            waveIn = new WaveInEvent { DeviceNumber = SelectedDeviceIndex, WaveFormat = waveFormat, BufferMilliseconds = 40 };
            waveIn.DataAvailable += WaveIn_DataAvailable;
            waveIn.RecordingStopped += WaveIn_RecordingStopped;

            websocket = new WebSocket(ConfigMy.BASE_URL + IFlyAuthorizationUtil.getHandShakeParams(appId, secretKey));
            websocket.Opened += Websocket_Opened;
            websocket.Error += Websocket_Error;
            websocket.Closed += Websocket_Closed;
            websocket.MessageReceived += Websocket_MessageReceived;
            websocket.Open();
            Message = "转写中...";
            return true;
        }

        /// <summary>
        /// Stops the capture; the end mark follows the last audio. When the socket failed or closed
        /// before it opened, the capture never started and no RecordingStopped comes, so what Start
        /// made is released here and a new run can start.
        /// </summary>
        public void Stop()
        {
            if (waveIn != null && capturing)
            {
                waveIn.StopRecording();
            }
            else if (waveIn != null)
            {
                Release();
                websocket.Close();
                post(() => OnPropertyChanged("IsRunning"));
            }
        }

        private void Websocket_Opened(object sender, EventArgs e)
        {
            openedTime = DateTime.Now;
            capturing = true;
            waveIn.StartRecording();
        }

        private void WaveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            if (writer != null)
            {
                writer.Write(e.Buffer, 0, e.BytesRecorded);
            }
            if (playBuffer != null)
            {
                playBuffer.AddSamples(e.Buffer, 0, e.BytesRecorded);
            }
            for (int offset = 0; offset < e.BytesRecorded; offset += ConfigMy.CHUNCKED_SIZE)
            {
                websocket.Send(e.Buffer, offset, Math.Min(ConfigMy.CHUNCKED_SIZE, e.BytesRecorded - offset));
            }
            sent = sent.Add(TimeSpan.FromSeconds((double)e.BytesRecorded / waveFormat.AverageBytesPerSecond));
            TimeText = string.Format("{0:00}:{1:00}:{2:00}", (int)sent.TotalHours, sent.Minutes, sent.Seconds);
            // Unregistered streaming stops after 5 minutes, as in LYZXPage.
            if (!Settings.Default.isRegistered && sent.CompareTo(TimeSpan.FromMinutes(5)) > 0)
            {
                CurrentText = "-----------未注册版为您试转前5分钟---------";
                waveIn.StopRecording();
            }
        }

        /// <summary>
        /// The end of a run: the end mark is sent, the recording listed, and one trial run counted.
        /// </summary>
        private void WaveIn_RecordingStopped(object sender, StoppedEventArgs e)
        {
            if (websocket.State == WebSocketState.Open)
            {
                websocket.Send("{\"end\": true}");
            }
            else
            {
                websocket.Close();
            }
            string recorded = Release();
            post(() =>
            {
                if (recorded != null)
                {
                    Recordings.Add(new VoiceFileInfo { Path = recorded, Name = Path.GetFileName(recorded) });
                }
                Settings.Default.s2tNum++;
                Settings.Default.Save();
                Message = "转写结束";
                OnPropertyChanged("IsRunning");
            });
        }

        /// <summary>
        /// Disposes the capture, playback and writer of a run; returns the recording's file, or null.
        /// </summary>
        private string Release()
        {
            capturing = false;
            waveIn.Dispose();
            waveIn = null;
            if (waveOut != null)
            {
                waveOut.Dispose();
                waveOut = null;
                playBuffer = null;
            }
            string recorded = null;
            if (writer != null)
            {
                recorded = writer.Filename;
                writer.Dispose();
                writer = null;
            }
            return recorded;
        }

        private void Websocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Cn cn = IFlyWebSocketContent.getContent(e.Message);
            if (string.IsNullOrEmpty(cn.result))
            {
                return;
            }
            CurrentText = cn.result;
            // A final sentence (type 0) of a recording also goes to its subtitles, which 编辑 reads.
            if (IsRecord && cn.st != null && "0".Equals(cn.st.type))
            {
                File.AppendAllText(Path.Combine(AudioFolder, CurrentFileName) + "-字幕.srt", ++srtIndex + "\r\n"
                    + OperateSaveFile.getStrTime(int.Parse(cn.st.bg)) + " --> " + OperateSaveFile.getStrTime(int.Parse(cn.st.ed)) + "\r\n"
                    + cn.result.Replace("\r", "").Replace("\n", " ") + "\r\n\r\n", new UTF8Encoding(true));
            }
        }

        private void Websocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            OperateSaveFile.saveLog("Websocket_Error " + e.Exception.Message);
            Message = "连接出错：" + e.Exception.Message;
            Stop();
        }

        /// <summary>
        /// Time used is charged from the moment the socket opened until it closes.
        /// </summary>
        private void Websocket_Closed(object sender, EventArgs e)
        {
            if (openedTime != DateTime.MinValue)
            {
                RechargeCardTool.FillRechargeCardTime(Settings.Default.RegisterCode, DateTime.Now.Subtract(openedTime));
                openedTime = DateTime.MinValue;
            }
            Stop();
        }

        private void post(Action action)
        {
            if (context != null)
            {
                context.Post(s => action(), null);
            }
            else
            {
                action();
            }
        }
    }
}
