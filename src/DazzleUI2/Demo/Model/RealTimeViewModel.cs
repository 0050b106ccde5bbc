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
    /// and exposes the text of the current sentence. A run lasts from Start until both the capture
    /// and the socket have ended; the socket ends after the {"end": true} that follows the capture.
    /// </summary>
    class RealTimeViewModel : ViewModelBase
    {
        /// <summary>
        /// Seconds asked of the recharge card for a real-time run, whose length is not known
        /// beforehand.
        /// </summary>
        private const int CARD_SECONDS = 60;

        /// <summary>
        /// %TEMP%\SelbeVexAudio: the recordings go here, and RealTimePage.save2Doc writes the
        /// transcript beside them.
        /// </summary>
        public static readonly string AudioFolder = Path.Combine(Path.GetTempPath(), "SelbeVexAudio");

        private readonly SynchronizationContext synchronizationContext;
        private readonly object locker = new object();
        private readonly WaveFormat waveFormat = new WaveFormat(16000, 16, 1);

        private WaveInEvent waveIn;
        private WebSocket websocket;
        private WaveFileWriter writer;
        private WaveOutEvent waveOut;
        private BufferedWaveProvider playBuffer;
        /// <summary>
        /// Audio captured but not yet sent: it waits for the socket to open and for a full chunk.
        /// </summary>
        private readonly List<byte> pending = new List<byte>();
        private Timer closeTimer;

        private bool running;
        private bool stopping;
        private bool socketOpened;
        private bool endSent;
        private bool registered;
        private DateTime startTime;
        private DateTime openedTime;
        private string recordPath;
        private int srtIndex;

        public List<string> CaptureDevices { get; private set; }
        public ObservableCollection<VoiceFileInfo> Recordings { get; private set; }

        private int selectedDeviceIndex = -1;
        public int SelectedDeviceIndex
        {
            get { return selectedDeviceIndex; }
            set
            {
                if (selectedDeviceIndex != value)
                {
                    selectedDeviceIndex = value;
                    OnPropertyChanged("SelectedDeviceIndex");
                }
            }
        }

        private bool playSound;
        /// <summary>
        /// Plays back what is captured while a run is on.
        /// </summary>
        public bool PlaySound
        {
            get { return playSound; }
            set
            {
                if (playSound != value)
                {
                    playSound = value;
                    OnPropertyChanged("PlaySound");
                }
            }
        }

        private bool isRecord;
        /// <summary>
        /// Read at Start: the run's audio is also written to AudioFolder\CurrentFileName.
        /// </summary>
        public bool IsRecord
        {
            get { return isRecord; }
            set
            {
                if (isRecord != value)
                {
                    isRecord = value;
                    OnPropertyChanged("IsRecord");
                }
            }
        }

        private string currentFileName;
        /// <summary>
        /// The .wav name of the current run, e.g. "SelbeVexAudio 2024-05-01 13-05-09.wav"; the
        /// page saves the transcript under the same name with ".doc".
        /// </summary>
        public string CurrentFileName
        {
            get { return currentFileName; }
            private set
            {
                if (currentFileName != value)
                {
                    currentFileName = value;
                    OnPropertyChanged("CurrentFileName");
                }
            }
        }

        private string timeText = "00:00:00";
        public string TimeText
        {
            get { return timeText; }
            private set
            {
                if (timeText != value)
                {
                    timeText = value;
                    OnPropertyChanged("TimeText");
                }
            }
        }

        private string currentText = "";
        /// <summary>
        /// The recognised text of the current sentence; it grows while the sentence is spoken.
        /// </summary>
        public string CurrentText
        {
            get { return currentText; }
            private set
            {
                if (currentText != value)
                {
                    currentText = value;
                    OnPropertyChanged("CurrentText");
                }
            }
        }

        private string message = "";
        public string Message
        {
            get { return message; }
            private set
            {
                if (message != value)
                {
                    message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        public bool IsRunning
        {
            get { lock (locker) { return running; } }
        }

        public RealTimeViewModel()
        {
            synchronizationContext = SynchronizationContext.Current;
            Recordings = new ObservableCollection<VoiceFileInfo>();
            CaptureDevices = new List<string>();
            try
            {
                Directory.CreateDirectory(AudioFolder);
                for (int n = 0; n < WaveIn.DeviceCount; n++)
                {
                    CaptureDevices.Add(WaveIn.GetCapabilities(n).ProductName);
                }
                if (CaptureDevices.Count > 0)
                {
                    SelectedDeviceIndex = 0;
                }
            }
            catch (Exception e)
            {
                OperateSaveFile.saveLog(e.Message);
            }
        }

        /// <summary>
        /// Starts a run. Returns false, with the reason in Message, when nothing was started.
        /// </summary>
        public bool Start()
        {
            lock (locker)
            {
                if (running)
                {
                    return false;
                }
            }
            if (CaptureDevices.Count == 0)
            {
                Message = "没有可用的录音设备";
                return false;
            }
            // The credentials come from the recharge card. Without a card nothing is started.
            RechargeCard rechargeCard = RechargeCardTool.getRechargeCardByS2T(Settings.Default.RegisterCode, CARD_SECONDS);
            if (rechargeCard == null)
            {
                Message = "服务器繁忙";
                return false;
            }
            string appId;
            string secretKey;
            try
            {
                appId = AESUtil.AesDecrypt(rechargeCard.appId, AESUtil.AESPW);
                secretKey = AESUtil.AesDecrypt(rechargeCard.secretKey, AESUtil.AESPW);
            }
            catch (Exception e)
            {
                OperateSaveFile.saveLog(e.Message);
                Message = "服务器繁忙";
                return false;
            }

            lock (locker)
            {
                try
                {
                    Directory.CreateDirectory(AudioFolder);
                    registered = Settings.Default.isRegistered;
                    socketOpened = false;
                    endSent = false;
                    stopping = false;
                    srtIndex = 0;
                    pending.Clear();
                    CurrentFileName = string.Format("SelbeVexAudio {0:yyyy-MM-dd HH-mm-ss}.wav", DateTime.Now);
                    CurrentText = "";
                    TimeText = "00:00:00";

                    waveIn = new WaveInEvent();
                    waveIn.DeviceNumber = SelectedDeviceIndex < 0 ? 0 : SelectedDeviceIndex;
                    waveIn.WaveFormat = waveFormat;
                    // 40 ms of this format is one ConfigMy.CHUNCKED_SIZE chunk (1280 bytes).
                    waveIn.BufferMilliseconds = 40;
                    waveIn.DataAvailable += WaveIn_DataAvailable;
                    waveIn.RecordingStopped += WaveIn_RecordingStopped;

                    recordPath = null;
                    if (IsRecord)
                    {
                        recordPath = Path.Combine(AudioFolder, CurrentFileName);
                        writer = new WaveFileWriter(recordPath, waveFormat);
                    }
                    startPlayback();

                    string url = ConfigMy.BASE_URL + IFlyAuthorizationUtil.getHandShakeParams(appId, secretKey);
                    websocket = new WebSocket(url);
                    websocket.Opened += Websocket_Opened;
                    websocket.Error += Websocket_Error;
                    websocket.Closed += Websocket_Closed;
                    websocket.MessageReceived += Websocket_MessageReceived;

                    running = true;
                    startTime = DateTime.Now;
                    waveIn.StartRecording();
                    websocket.Open();
                }
                catch (Exception e)
                {
                    OperateSaveFile.saveLog(e.Message);
                    running = false;
                    disposeCapture();
                    if (websocket != null)
                    {
                        WebSocket ws = websocket;
                        websocket = null;
                        try { ws.Close(); } catch { }
                    }
                    Message = "启动失败：" + e.Message;
                    return false;
                }
            }
            Message = "转写中...";
            OnPropertyChanged("IsRunning");
            return true;
        }

        /// <summary>
        /// Stops the capture; the rest of the audio and the end mark are then sent, and the run
        /// ends when the service closes the socket.
        /// </summary>
        public void Stop()
        {
            lock (locker)
            {
                stopCapture();
            }
        }

        private void stopCapture()
        {
            if (waveIn != null && !stopping)
            {
                stopping = true;
                waveIn.StopRecording();
            }
        }

        private void startPlayback()
        {
            try
            {
                playBuffer = new BufferedWaveProvider(waveFormat);
                playBuffer.DiscardOnBufferOverflow = true;
                waveOut = new WaveOutEvent();
                waveOut.Init(playBuffer);
                waveOut.Play();
            }
            catch (Exception e)
            {
                // No output device: the run goes on without monitoring.
                OperateSaveFile.saveLog(e.Message);
                if (waveOut != null)
                {
                    waveOut.Dispose();
                }
                waveOut = null;
                playBuffer = null;
            }
        }

        private void WaveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            bool overTrial = false;
            lock (locker)
            {
                if (sender != waveIn)
                {
                    return;
                }
                if (writer != null)
                {
                    writer.Write(e.Buffer, 0, e.BytesRecorded);
                }
                if (PlaySound && playBuffer != null)
                {
                    playBuffer.AddSamples(e.Buffer, 0, e.BytesRecorded);
                }
                for (int i = 0; i < e.BytesRecorded; i++)
                {
                    pending.Add(e.Buffer[i]);
                }
                sendPending(false);

                TimeSpan elapsed = DateTime.Now.Subtract(startTime);
                TimeText = string.Format("{0:00}:{1:00}:{2:00}", (int)elapsed.TotalHours, elapsed.Minutes, elapsed.Seconds);
                // Unregistered use transcribes the first 5 minutes, as the file pages do.
                if (!registered && !stopping && elapsed.CompareTo(TimeSpan.FromMinutes(5)) > 0)
                {
                    overTrial = true;
                    stopCapture();
                }
            }
            if (overTrial)
            {
                CurrentText = "-----------未注册版为您试转前5分钟---------";
            }
        }

        /// <summary>
        /// Raised after the last DataAvailable: the file is closed, the rest of the audio and the
        /// end mark are sent (or, if the socket is still connecting, sent when it opens).
        /// </summary>
        private void WaveIn_RecordingStopped(object sender, StoppedEventArgs e)
        {
            VoiceFileInfo recorded = null;
            lock (locker)
            {
                if (sender != waveIn)
                {
                    return;
                }
                if (writer != null)
                {
                    recorded = new VoiceFileInfo();
                    recorded.Path = recordPath;
                    recorded.Name = Path.GetFileName(recordPath);
                }
                disposeCapture();
                if (socketOpened && websocket != null)
                {
                    sendEnd();
                }
            }
            if (e.Exception != null)
            {
                OperateSaveFile.saveLog(e.Exception.Message);
                Message = "录音出错：" + e.Exception.Message;
            }
            if (recorded != null)
            {
                post(() => Recordings.Add(recorded));
            }
            checkFinished();
        }

        private void Websocket_Opened(object sender, EventArgs e)
        {
            lock (locker)
            {
                if (sender != websocket)
                {
                    return;
                }
                socketOpened = true;
                openedTime = DateTime.Now;
                sendPending(false);
                // The capture may have ended while the socket was connecting.
                if (waveIn == null)
                {
                    sendEnd();
                }
            }
        }

        private void Websocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                if (sender != websocket)
                {
                    return;
                }
                if (e.Message.IndexOf("\"action\":\"error\"") > -1)
                {
                    OperateSaveFile.saveLog(e.Message);
                    Message = "转写出错：" + e.Message;
                    return;
                }
                Cn cn = IFlyWebSocketContent.getContent(e.Message);
                if (string.IsNullOrEmpty(cn.result))
                {
                    return;
                }
                CurrentText = cn.result;
                // Type "0" is the final text of a sentence: with a recording it also goes into
                // the recording's subtitle file, which the edit window reads.
                if (cn.st != null && "0".Equals(cn.st.type))
                {
                    appendSrt(cn);
                }
            }
            catch (Exception ex)
            {
                OperateSaveFile.saveLog(ex.Message);
            }
        }

        private void Websocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            if (sender != websocket)
            {
                return;
            }
            OperateSaveFile.saveLog("Websocket_Error " + (e.Exception == null ? "" : e.Exception.Message));
            Message = "连接出错：" + (e.Exception == null ? "" : e.Exception.Message);
            bool opened;
            lock (locker)
            {
                opened = socketOpened;
            }
            if (opened)
            {
                // Closed follows the close and ends the run.
                closeSocket();
            }
            else
            {
                socketEnded(sender);
            }
        }

        private void Websocket_Closed(object sender, EventArgs e)
        {
            socketEnded(sender);
        }

        /// <summary>
        /// Once per socket: the capture is stopped if still on, and the time since the socket
        /// opened is charged to the recharge card.
        /// </summary>
        private void socketEnded(object sender)
        {
            bool charge;
            TimeSpan used;
            lock (locker)
            {
                if (sender == null || sender != websocket)
                {
                    return;
                }
                websocket = null;
                if (closeTimer != null)
                {
                    closeTimer.Dispose();
                    closeTimer = null;
                }
                charge = socketOpened;
                used = DateTime.Now.Subtract(openedTime);
                stopCapture();
            }
            if (charge)
            {
                RechargeCardTool.FillRechargeCardTime(Settings.Default.RegisterCode, used);
            }
            checkFinished();
        }

        /// <summary>
        /// Sends the pending audio in ConfigMy.CHUNCKED_SIZE pieces; all=true sends the last,
        /// shorter piece too. Called under the lock.
        /// </summary>
        private void sendPending(bool all)
        {
            if (websocket == null || !socketOpened || endSent || websocket.State != WebSocketState.Open)
            {
                return;
            }
            int size = ConfigMy.CHUNCKED_SIZE;
            while (pending.Count >= size || (all && pending.Count > 0))
            {
                int count = Math.Min(size, pending.Count);
                byte[] chunk = pending.GetRange(0, count).ToArray();
                pending.RemoveRange(0, count);
                websocket.Send(chunk, 0, count);
            }
        }

        /// <summary>
        /// Tells the service that no more audio follows. If it does not close the socket within
        /// 10 seconds, the socket is closed here. Called under the lock.
        /// </summary>
        private void sendEnd()
        {
            if (endSent || websocket == null)
            {
                return;
            }
            try
            {
                sendPending(true);
                websocket.Send("{\"end\": true}");
            }
            catch (Exception e)
            {
                OperateSaveFile.saveLog(e.Message);
            }
            endSent = true;
            closeTimer = new Timer(s => closeSocket(), null, 10000, Timeout.Infinite);
        }

        private void closeSocket()
        {
            WebSocket ws;
            lock (locker)
            {
                ws = websocket;
            }
            if (ws == null)
            {
                return;
            }
            try
            {
                ws.Close();
            }
            catch (Exception e)
            {
                OperateSaveFile.saveLog(e.Message);
                socketEnded(ws);
            }
        }

        /// <summary>
        /// Called under the lock.
        /// </summary>
        private void disposeCapture()
        {
            if (waveIn != null)
            {
                waveIn.DataAvailable -= WaveIn_DataAvailable;
                waveIn.RecordingStopped -= WaveIn_RecordingStopped;
                waveIn.Dispose();
                waveIn = null;
            }
            if (writer != null)
            {
                writer.Dispose();
                writer = null;
            }
            if (waveOut != null)
            {
                waveOut.Stop();
                waveOut.Dispose();
                waveOut = null;
            }
            playBuffer = null;
        }

        /// <summary>
        /// The run is over when both the capture and the socket have ended. A run whose socket
        /// opened counts as one trial run (s2tNum), as the other pages count a finished run.
        /// </summary>
        private void checkFinished()
        {
            bool counted;
            lock (locker)
            {
                if (!running || waveIn != null || websocket != null)
                {
                    return;
                }
                running = false;
                counted = socketOpened;
            }
            post(() =>
            {
                if (counted)
                {
                    Settings.Default.s2tNum++;
                    Settings.Default.Save();
                }
                if ("转写中...".Equals(Message))
                {
                    Message = "转写结束";
                }
                OnPropertyChanged("IsRunning");
            });
        }

        /// <summary>
        /// One subtitle block per final sentence, in the form EditWindow reads:
        /// index, "bg --> ed" in milliseconds, the text on one line, a blank line.
        /// </summary>
        private void appendSrt(Cn cn)
        {
            string path;
            int index;
            lock (locker)
            {
                if (recordPath == null)
                {
                    return;
                }
                path = recordPath + "-字幕.srt";
                index = ++srtIndex;
            }
            int bg;
            int ed;
            if (!int.TryParse(cn.st.bg, out bg) || !int.TryParse(cn.st.ed, out ed))
            {
                return;
            }
            string text = cn.result.Replace("\r", "").Replace("\n", "");
            File.AppendAllText(path, index + "\r\n" + bg + " --> " + ed + "\r\n" + text + "\r\n\r\n", new UTF8Encoding(true));
        }

        private void post(Action action)
        {
            if (synchronizationContext != null)
            {
                synchronizationContext.Post(s => action(), null);
            }
            else
            {
                action();
            }
        }
    }
}
