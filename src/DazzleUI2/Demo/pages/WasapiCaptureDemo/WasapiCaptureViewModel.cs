using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using DazzleUI2.Demo.pages.ViewModel;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using UIShell.WpfShellPlugin;

namespace DazzleUI2.Demo.pages.WasapiCaptureDemo
{
    /// <summary>
    /// 会议录音: records the chosen capture device with WASAPI into a WAV file named by date and
    /// time in the recordings folder, and lists the files recorded there.
    /// </summary>
    class WasapiCaptureViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared by every instance. Record creates the folder when it is missing.
        /// </summary>
        public static readonly string RecordingsFolder = Path.Combine(Path.GetTempPath(), "SelbeVexAudio", "Recordings");

        /// <summary>
        /// Captured on the UI thread, so the recordings list is only changed there.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext;
        private WasapiCapture capture;
        private WaveFileWriter writer;
        private string currentFileName;

        public List<MMDevice> CaptureDevices { get; private set; }
        public ObservableCollection<string> Recordings { get; private set; }
        public DelegateCommand RecordCommand { get; private set; }
        public DelegateCommand StopCommand { get; private set; }

        private MMDevice selectedDevice;
        public MMDevice SelectedDevice
        {
            get { return selectedDevice; }
            set
            {
                if (selectedDevice != value)
                {
                    selectedDevice = value;
                    OnPropertyChanged("SelectedDevice");
                }
            }
        }

        private string message = "";
        public string Message
        {
            get { return message; }
            set
            {
                if (message != value)
                {
                    message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        public WasapiCaptureViewModel()
        {
            // Must be constructed on the UI thread. Otherwise this is null and RecordingStopped
            // updates run on the capture thread.
            synchronizationContext = SynchronizationContext.Current;
            RecordCommand = new DelegateCommand(Record);
            StopCommand = new DelegateCommand(Stop);
            // Stop is enabled only while a recording runs.
            StopCommand.IsEnabled = false;
            Recordings = new ObservableCollection<string>();
            CaptureDevices = new List<MMDevice>();
            try
            {
                // Only active capture endpoints are listed. Any failure here leaves the list empty
                // and shows the no-device message.
                CaptureDevices = new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToList();
                SelectedDevice = CaptureDevices.FirstOrDefault();
                if (Directory.Exists(RecordingsFolder))
                {
                    // Sorting by path is chronological for files made here, because names embed
                    // yyyy-MM-dd HH-mm-ss.
                    foreach (string file in Directory.GetFiles(RecordingsFolder, "*.wav").OrderBy(f => f))
                    {
                        Recordings.Add(file);
                    }
                }
            }
            catch (Exception e)
            {
                OperateSaveFile.saveLog(e.Message);
                Message = "没有找到录音设备";
            }
        }

        private void Record()
        {
            if (SelectedDevice == null)
            {
                Message = "请选择录音设备";
                return;
            }
            try
            {
                Directory.CreateDirectory(RecordingsFolder);
                // The name has one-second resolution.
                currentFileName = Path.Combine(RecordingsFolder, string.Format("会议录音 {0:yyyy-MM-dd HH-mm-ss}.wav", DateTime.Now));
                capture = new WasapiCapture(SelectedDevice);
                // The file takes the device's own format, so no conversion happens while
                // recording.
                writer = new WaveFileWriter(currentFileName, capture.WaveFormat);
                // Handlers are attached before StartRecording so no buffer is missed.
                capture.DataAvailable += Capture_DataAvailable;
                capture.RecordingStopped += Capture_RecordingStopped;
                capture.StartRecording();
                // The buttons switch only after a successful start. On failure, Cleanup releases
                // whatever was created.
                RecordCommand.IsEnabled = false;
                StopCommand.IsEnabled = true;
                Message = "录音中...";
            }
            catch (Exception e)
            {
                OperateSaveFile.saveLog(e.Message);
                Message = "录音失败：" + e.Message;
                Cleanup();
            }
        }

        private void Stop()
        {
            if (capture != null)
            {
                // The file is closed in Capture_RecordingStopped, not here, so buffers still
                // arriving get written.
                capture.StopRecording();
            }
        }

        private void Capture_DataAvailable(object sender, WaveInEventArgs e)
        {
            // writer is null once Cleanup has run.
            if (writer != null)
            {
                writer.Write(e.Buffer, 0, e.BytesRecorded);
            }
        }

        /// <summary>
        /// Raised after the last DataAvailable, so the file can be closed here.
        /// </summary>
        private void Capture_RecordingStopped(object sender, StoppedEventArgs e)
        {
            // Copied so the posted action lists this recording's name.
            string fileName = currentFileName;
            // Disposing the writer finalizes the WAV header before the file is listed.
            Cleanup();
            Action done = () =>
            {
                Recordings.Add(fileName);
                RecordCommand.IsEnabled = true;
                StopCommand.IsEnabled = false;
                Message = e.Exception == null ? "录音已保存" : "录音出错：" + e.Exception.Message;
            };
            // Recordings and the commands are bound to the UI, so they are changed on the captured
            // context.
            if (synchronizationContext != null)
            {
                synchronizationContext.Post(s => done(), null);
            }
            else
            {
                done();
            }
        }

        private void Cleanup()
        {
            // The writer is closed before the capture is disposed. Both fields are nulled so
            // Cleanup can run twice.
            if (writer != null)
            {
                writer.Dispose();
                writer = null;
            }
            if (capture != null)
            {
                capture.Dispose();
                capture = null;
            }
        }
    }
}
