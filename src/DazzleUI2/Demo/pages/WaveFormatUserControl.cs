/*
 * Shows an audio file as a waveform with a time ruler, a draggable position thumb and a
 * highlighted segment, and drives a MediaElement for playback. InitWaveFormat stores the file info
 * and starts DoInitWaveFormat on a background delegate. That method converts the audio once to a
 * cached 16 kHz mono WAV, samples about 1000 points from it, and queues each point to the UI
 * thread, where it is kept in _frames and appended to two polylines. A 100 ms DispatcherTimer then
 * moves the thumb to the playback position and raises TimeChanged, except while the user drags.
 * Canvas resizes rebuild the vertical scale and redraw the waveform, ruler and highlight from the
 * kept state.
 */
using DazzleUI2.Demo.util;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using WpfSplit;
using System.IO;
namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// WaveFormatUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class WaveFormatUserControl : UserControl
    {
        /// <summary>
        /// Raised with the current playback position on every timer tick while not dragging, and
        /// when a drag ends.
        /// </summary>
        public event EventHandler<TimeEventArgs> TimeChanged;
        /// <summary>
        /// 音频数据
        /// </summary>
        List<TimeWave> _frames = new List<TimeWave>();
        /// <summary>
        /// 上线
        /// </summary>
        Polyline topLine = new Polyline();
        /// <summary>
        /// 下线
        /// </summary>
        Polyline bottomLine = new Polyline();
        /// <summary>
        /// 刻度线
        /// </summary>
        List<TextBlock> scales = new List<TextBlock>();
        /// <summary>
        /// 语音文件信息
        /// </summary>
        VoiceFileInfo vfi;
        /// <summary>
        /// Y轴偏移量
        /// </summary>
        double yTranslate;
        /// <summary>
        /// Y轴伸缩系数
        /// </summary>
        double yScale;
        /// <summary>
        /// view width
        /// </summary>
        double width;

        /// <summary>
        /// Started only after the background analysis returns; ticks sync the thumb and position
        /// text to the media.
        /// </summary>
        DispatcherTimer timer;
        /// <summary>
        /// Segment set by play; ShowCurDr draws it again after each resize.
        /// </summary>
        DataResult curDr;

        /// <summary>
        /// Set by the drag handlers so timer ticks do not pull the thumb back under the user's
        /// pointer.
        /// </summary>
        bool isDragging;
        public WaveFormatUserControl()
        {
            InitializeComponent();
            // The top line traces the positive part of each sample and the bottom line the
            // negative part, mirrored about the canvas centre.
            topLine.Stroke = Brushes.Blue;
            bottomLine.Stroke = Brushes.Red;
            topLine.StrokeThickness = 1;
            bottomLine.StrokeThickness = 1;
            rectangle.Width = 0;
            canvasMain.Children.Add(topLine);
            canvasMain.Children.Add(bottomLine);
            // Twenty ruler labels are created once and only repositioned and relabelled by
            // showScale.
            for (int i = 0; i < 20; i++)
            {
                TextBlock tb = new TextBlock();
                tb.Width = 80;
                tb.Height = 30;
                tb.Text = "| ";
                tb.Margin = new Thickness(0, 0, 0, 10);
                tb.HorizontalAlignment = HorizontalAlignment.Left;
                tb.Foreground = Brushes.White;
                scales.Add(tb);
                canvasMain.Children.Add(scales.ElementAt(i));
            }

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += timer_Tick;

        }

        void timer_Tick(object sender, EventArgs e)
        {
            if (vfi == null)
            {
                return;
            }
            if (!isDragging)
            {
                // Maps playback time to a pixel: 30 s into a 120 s file on an 800 px canvas puts
                // the thumb at 200.
                double thumbLeft =
                    mediaElement.Position.TotalSeconds /
                    vfi.Len.TotalSeconds *
                    canvasMain.ActualWidth;
                Canvas.SetLeft(thumb1, thumbLeft);

                showPosition(null, null);
            }
        }

        private void fastBtn_Click(object sender, RoutedEventArgs e)
        {
            mediaElement.Position += TimeSpan.FromSeconds(10);
        }
        private void backBtn_Click(object sender, RoutedEventArgs e)
        {
            mediaElement.Position -= TimeSpan.FromSeconds(10);
        }
        /// <summary>
        /// Trim is needed because the pause branch writes " 播 放" with a leading space; "再次播放" is
        /// set by MediaEnded and compared as is.
        /// </summary>
        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            if (playTextBlock.Text.Trim() == "播 放")
            {
                mediaElement.Play();
                playTextBlock.Text = " 暂 停";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/Icon/suspend.png", UriKind.Relative));
                this.playImage.Source = bitmap;
            }
            else if (playTextBlock.Text == "再次播放")
            {
                mediaElement.Position = new TimeSpan(0, 0, 0);
                mediaElement.Play();
                playTextBlock.Text = " 暂 停";

                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/Icon/suspend.png", UriKind.Relative));
                this.playImage.Source = bitmap;
            }
            else
            {
                // Any other label, such as " 暂 停" written by play or the branches above, means
                // playback is running, so this pauses.
                mediaElement.Pause();
                playTextBlock.Text = " 播 放";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Skin/Icon/play.png", UriKind.Relative));
                this.playImage.Source = bitmap;
            }
        }

        /// <summary>
        /// 初始化波形显示
        /// </summary>
        /// <param name="vfi">音频信息</param>
        internal void InitWaveFormat(VoiceFileInfo vfi)
        {
            if (vfi == null)
            {
                return;
            }
            this.vfi = vfi;
            // Old points are cleared before the new load starts so the two files are not mixed on
            // screen.
            _frames.Clear();
            ClearAllPoints();
            // Drawn with the Len that came with vfi; DoInitWaveFormat replaces Len from the WAV
            // header.
            showScale();

            // The conversion and reading run off the UI thread; since DoInitWaveFormat catches its
            // own exceptions, the timer starts whether or not the load succeeds.
            Action action = () =>
            {
                DoInitWaveFormat();
                timer.Start();
            };
            action.BeginInvoke(null, null);
            mediaElement.Source = new Uri(vfi.Path);
        }

        internal void play(DataResult dr)
        {
            try
            {
                curDr = dr;
                ShowCurDr();

                // Bg is in milliseconds; the label is set to the pause text so the next
                // playBtn_Click pauses.
                mediaElement.Position = TimeSpan.FromMilliseconds(dr.Bg);
                playTextBlock.Text = " 暂 停";
                mediaElement.Play();
            }
            catch (Exception)
            {
            }
        }
        internal void fast()
        {
            fastBtn_Click(null, null);
        }
        internal void fastback()
        {
            backBtn_Click(null, null);
        }
        private void ShowCurDr()
        {
            if (curDr == null)
            {
                return;
            }
            // Example: Bg 30000, Ed 45000, Len 120 s and an 800 px canvas give x1 200 and x2 300,
            // so a 100 px wide band starting at 200.
            double x1 = curDr.Bg / 1000 / vfi.Len.TotalSeconds * canvasMain.ActualWidth;
            double x2 = curDr.Ed / 1000 / vfi.Len.TotalSeconds * canvasMain.ActualWidth;
            rectangle.Width = x2 - x1;
            rectangle.Height = canvasMain.ActualHeight;
            rectangle.Margin = new Thickness(x1, 0, 0, 0);
        }
        /// <summary>
        /// 初始化波形显示
        /// </summary>
        void DoInitWaveFormat()
        {
            try
            {
                string tempFile = string.Empty;
                // The cache file is the audio file name up to its last dot, the hash of the full
                // path and "temp.wav", in the relative temp folder: "C:\a\b.mp3" gives a name like
                // "temp\b1a2b3c4dtemp.wav", so files of the same name in different folders keep
                // their own cache. A name without a dot throws here, and the catch below ends the load.
                string fileName = vfi.Path.Substring(vfi.Path.LastIndexOf("\\") + 1);
                tempFile = string.Format("temp\\{0}{1:x}temp.wav", fileName.Substring(0, fileName.LastIndexOf('.')), vfi.Path.GetHashCode());
                if (!File.Exists(tempFile))//不存在则生成临时WAV，存在就不用再分析一次了，直接用之前的temp文件
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        msgTb.Text = "正在分析音频文件，大约需要1分钟时间，请稍后...";
                    }), System.Windows.Threading.DispatcherPriority.SystemIdle);
                    // Converted to 16000 Hz, 16-bit, mono; a later load of the same path reuses
                    // this file and skips conversion.
                    FFmpegUtil.Convert(vfi.Path, tempFile, 16000, 16, 1, false);
                }
                using (WaveFileReader reader = new NAudio.Wave.WaveFileReader(tempFile))
                {
                    // The length from the decoded WAV becomes the shared time base for the points,
                    // the ruler, the thumb and the highlight.
                    vfi.Len = reader.TotalTime;
                    long totalLength = reader.SampleCount;
                    float maxV = 0, minV = 0;
                    // About 1000 points are drawn however long the file is: 1,600,000 samples give
                    // a step of 1600; at 1000 samples or fewer every frame is drawn.
                    long step = 1;
                    if (totalLength > 1000)
                    {
                        step = totalLength / 1000;
                    }

                    float[] tempArray = reader.ReadNextSampleFrame();
                    Int32 i = 0;
                    while (tempArray != null && tempArray.Length != 0)
                    {
                        // Only the first channel value of the frame is used; clamping at zero
                        // sends a positive sample to the top line and a negative one to the bottom
                        // line, with 0 on the other.
                        maxV = Math.Max(0, tempArray[0]);
                        minV = Math.Min(0, tempArray[0]);
                        TimeWave tw = new TimeWave();
                        tw.MaxValue = maxV;
                        tw.MinValue = minV;
                        tw.TimeSpan = reader.CurrentTime;
                        // Each point is kept and drawn on the UI thread at idle priority, so the
                        // waveform appears bit by bit while the file is read, and a resize redraws
                        // only the points kept so far.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _frames.Add(tw);
                            showValue(tw);
                        }), System.Windows.Threading.DispatcherPriority.SystemIdle);

                        // Skips step frames before the next point; i counts frames read overall so
                        // the skipping stops at SampleCount, and the outer loop ends when a read
                        // returns null.
                        for (int j = 0; j < step && i < totalLength; i++, j++)
                        {
                            tempArray = reader.ReadNextSampleFrame();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void muteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (mediaElement.IsMuted)
            {
                mediaElement.IsMuted = false;
            }
            else
            {
                mediaElement.IsMuted = true;
            }
        }

        private void canvasMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Half the height is both the centre line and the amplitude scale, so samples from
                // -1 to 1 fill the canvas height.
                yTranslate = canvasMain.ActualHeight / 2;
                yScale = canvasMain.ActualHeight / 2;
                width = canvasMain.ActualWidth;
                thumb1.Height = canvasMain.ActualHeight;
                // Points are positioned from the canvas width, so a resize must redraw all of them
                // from _frames.
                showWave();
                showScale();
                ShowCurDr();
            }
            catch
            {
            }

        }
        /// <summary>
        /// 显示波形
        /// </summary>
        void showWave()
        {
            ClearAllPoints();
            if (_frames == null)
            {
                return;
            }
            foreach (var tw in _frames)
            {
                showValue(tw);
            }
        }
        /// <summary>
        /// 清除波形上的点位
        /// </summary>
        void ClearAllPoints()
        {
            topLine.Points.Clear();
            bottomLine.Points.Clear();
        }
        /// <summary>
        /// 显示一个点位
        /// </summary>
        /// <param name="tw">最大值、最小值、时间</param>
        void showValue(TimeWave tw)
        {
            // Time maps to x on the same scale as the thumb: 60 s of a 120 s file on 800 px lands
            // at 400.
            double xPosition = tw.TimeSpan.TotalSeconds / vfi.Len.TotalSeconds * canvasMain.ActualWidth;
            double yUP = SampleToYPosition(tw.MaxValue);
            double yDown = SampleToYPosition(tw.MinValue);
            topLine.Points.Add(new Point(xPosition, yUP));
            bottomLine.Points.Add(new Point(xPosition, yDown));
        }

        double SampleToYPosition(float value)
        {
            // Canvas y grows downward, so positive samples are subtracted to land above the centre.
            // With a 200 px canvas, yTranslate and yScale are both 100, and 0.5 maps to y 50.
            return yTranslate - value * yScale;
        }


        void showScale()
        {
            if (vfi == null)
            {
                return;
            }
            // The canvas is split into 20 equal ticks; only every third one (0, 3, ..., 18) gets a
            // time, so seven labels show and the rest keep "| ".
            double scalePixLen = canvasMain.ActualWidth / 20;
            double scaleTime = vfi.Len.TotalSeconds / 20;
            for (int i = 0; i < 20; i++)
            {
                scales.ElementAt(i).Margin = new Thickness(i * scalePixLen, canvasMain.ActualHeight - 15, 0, 0);
                if (i % 3 == 0)
                {
                    double time = scaleTime * i;
                    TimeSpan ts = TimeSpan.FromSeconds(time);
                    // With 120 s, scaleTime is 6 s: tick 3 reads "|0:18" and tick 12 (72 s, over
                    // 60) reads "|1:12" from the minute format.
                    scales.ElementAt(i).Text = "|" + ts.ToString(@"'0:'s");
                    if (time > 60)
                    {
                        scales.ElementAt(i).Text = "|" + ts.ToString(@"m':'s");
                    }
                    if (time > 60 * 60)
                    {
                        scales.ElementAt(i).Text = "|" + ts.ToString(@"h':'m':'s");
                    }
                }
            }
        }
        private void showPosition(object sender1, RoutedPropertyChangedEventArgs<double> e1)
        {
            TimeSpan ts = mediaElement.Position;
            // Shown as hours, minutes and seconds, e.g. 1 h 2 m 5 s becomes "1时2分5秒".
            msgTb.Text = ts.ToString(@"h'时'm'分's'秒'");
            TimeChanged(this, new TimeEventArgs(ts));
        }

        internal void playOrPause()
        {
            playBtn_Click(null, null);
        }
        private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // playBtn_Click checks for this exact text to restart from the start.
            playTextBlock.Text = "再次播放";
        }







        #region thumb
        private void DragDelta(object sender, DragDeltaEventArgs e)
        {
            isDragging = true;
            // A move that would put the thumb left of 0 or past the canvas width is dropped whole
            // rather than clamped.
            if (Canvas.GetLeft(thumb1) + e.HorizontalChange < 0)
            {
                return;
            }
            if (Canvas.GetLeft(thumb1) + e.HorizontalChange > canvasMain.ActualWidth)
            {
                return;
            }
            Canvas.SetLeft(thumb1, Canvas.GetLeft(thumb1) + e.HorizontalChange);
        }

        private void DragStarted(object sender, DragStartedEventArgs e)
        {
            thumb1.Background = Brushes.Black;
            isDragging = true;
        }

        private void DragCompleted(object sender, DragCompletedEventArgs e)
        {
            thumb1.Background = Brushes.Black;
            isDragging = false;
            double nowLeft = Canvas.GetLeft(thumb1);
            // The inverse of the tick mapping: a thumb at 200 px of 800 on a 120 s file seeks to
            // 30 s.
            mediaElement.Position = TimeSpan.FromSeconds((nowLeft / canvasMain.ActualWidth) * vfi.Len.TotalSeconds);
            showPosition(null, null);
        }
        #endregion
    }
}
