/*
 * Drives a live speech-to-text session through RealTimeViewModel, shows its text in a rich text
 * box and, optionally, in a subtitles window, and saves the result when the session stops. Start
 * first passes a licence check that reads the app settings and, for registered installs, makes an
 * online verification call; only then does it start the view model. Text-box changes feed the rich
 * text box paragraph by paragraph and forward the same text to the subtitles window. Stop hands
 * the save to a background thread, which reads the text back through the dispatcher and writes a
 * .txt and a .doc. The list buttons act on the selected VoiceFileInfo, and they find its .doc by
 * swapping the audio file's extension, which matches how save2Doc names its output.
 */
using DazzleUI2.Demo.Model;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.window;
using iFlyDotNet;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// RealTimePage.xaml 的交互逻辑
    /// </summary>
    public partial class RealTimePage : Page
    {
        private ObservableCollection<VoiceFileInfo> _li = new ObservableCollection<VoiceFileInfo>();
        private Status _status;

        private iFlyISR isr;  //声明一个语音识别的对象 
        private int t = 0;
        
        /// <summary>
        /// Acts as the page's DataContext and holds the run state (IsRunning) and the
        /// CurrentFileName that the save uses.
        /// </summary>
        private RealTimeViewModel rtvm;

        /// <summary>
        /// Stays null while subtitles are switched off, and ShowSubtitles relies on that to do
        /// nothing.
        /// </summary>
        private SubtitlesWindow subtitlesWindow;

        public RealTimePage()
        {
            InitializeComponent();

            rtvm = new RealTimeViewModel();
            this.DataContext = rtvm;
        }

        /// <summary>
        /// Returns false to block a start: an unregistered install over the trial count, a failed
        /// online verification, or a registered code for the online edition.
        /// </summary>
        private bool IsHasRight()
        {
            // Only counts above 6 are refused, so s2tNum 6 still passes and 7 is blocked; the
            // count is not changed here.
            if (!Properties.Settings.Default.isRegistered && Properties.Settings.Default.s2tNum > 6)
            {
                if (MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel).Equals(MessageBoxResult.OK))
                {
                    MainWindow window = Window.GetWindow(this) as MainWindow;
                    window.Register();
                }
                return false;
            }
            else
            {
                if (Properties.Settings.Default.isRegistered)
                {
                    // A registered install makes this HTTP call on every start attempt, and a
                    // reply without "success" blocks the start.
                    string result = Util.OperateHttpWeb.Verification(Properties.Settings.Default.RegisterCode);
                    if (result.IndexOf("success") == -1)
                    {
                        MessageBox.Show("您已经退出登录，请重新注册");
                        return false;
                    }
                    if (result.IndexOf("S2T在线") > 0)
                    {
                        MessageBox.Show("在线版只能使用在线转写功能");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Drops empty and "？" results, then appends the rest on the UI thread at idle priority; a
        /// "。" result also ends the line.
        /// </summary>
        private void Asr_DataAvailable(object sender, iFlyISR.DataArrivedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.result)) return;
            if ("？".Equals(e.result)) return;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                resultRun.Text += (e.result);
                if ("。".Equals(e.result)) resultRun.Text += "\r\n";
                this.richTextBox.ScrollToEnd();
            }), DispatcherPriority.SystemIdle);
            return;

        }
        private void Rec_DataAvailable(object sender, iFlyISR.DataArrivedEventArgs e)
        {
            Console.WriteLine(e.result + "mmm");
        }
        private void Voice_control(object sender, iFlyISR.RecEpStatesEventArgs e)
        {
            Console.WriteLine(e.result == true ? "Voicetrue" : "Voicefalse");
        }
        private void Isr_ISREnd(object sender, EventArgs e)
        {
            Console.WriteLine(e.ToString() + "end");
        }

        /// <summary>
        /// Writes the rich text box content to a .txt and a .doc of the same base name in
        /// %TEMP%\SelbeVexAudio. This runs on a background thread, so the text is read back through
        /// Dispatcher.Invoke.
        /// </summary>
        private void save2Doc(string docName)
        {
            try
            {
                // The template is read before anything else, so a missing template fails into the
                // outer catch before either file is written.
                string templeteContent = File.ReadAllText("docTemplate.xml");

                if (string.IsNullOrEmpty(docName))
                {
                    // With no name given, a timestamped name is used, e.g. "SelbeVexAudio
                    // 2024-05-01 13-05-09.doc".
                    docName = string.Format("SelbeVexAudio {0:yyy-MM-dd HH-mm-ss}.doc", DateTime.Now);
                }
                else
                {
                    // Only the last extension is replaced, so "rec.wav" becomes "rec.doc"; a name
                    // with no dot makes Substring throw, and the outer catch reports it.
                    int index = docName.LastIndexOf(".");
                    docName = docName.Substring(0, index) + ".doc";
                }

                // Invoke blocks this worker thread until the UI thread returns the document text,
                // because a TextRange must be read on the thread that owns the rich text box.
                string resultContent = (string)this.Dispatcher.Invoke(new Func<string>(() =>
                    new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text));
                //写入txt
                string dir = RealTimeViewModel.AudioFolder;
                string path = Path.Combine(dir, docName);

                // Replace changes every ".doc" in the name, so "rec.doc" gives "rec.txt".
                FileStream fsTxt = new FileStream(Path.Combine(dir, docName.Replace(".doc", ".txt")), FileMode.Create);
                StreamWriter swTxt = new StreamWriter(fsTxt);
                swTxt.Write(resultContent);
                swTxt.Flush();
                swTxt.Close();
                fsTxt.Close();

                try
                {
                    WordUtil.WordWrite(path, resultContent);
                }
                catch
                {
                    // If the Word writer throws, the .doc path receives the template text with its
                    // placeholders filled in: the result text, a fixed title, and empty second
                    // title and detail.
                    FileStream fs = new FileStream(path, FileMode.Create);
                    StreamWriter sw = new StreamWriter(fs);
                    string content = templeteContent.Replace("${resultContent}", resultContent)
                            .Replace("${titleone}", "转写结果").Replace("${titletwo}", "").Replace("${resultDetail}", "");

                    sw.Write(content);
                    sw.Flush();
                    sw.Close();
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("出错了" + ex.Message);
            }
        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceFileInfo fileInfo = (VoiceFileInfo)listView.SelectedItem;
            if (fileInfo == null)
            {
                MessageBox.Show("请先选择播放的语音文件");
                return;
            }
            System.Diagnostics.Process.Start(fileInfo.Path);
        }

        private void openDocBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceFileInfo fileInfo = (VoiceFileInfo)listView.SelectedItem;
            if (fileInfo == null)
            {
                MessageBox.Show("请先选择与那个语音文件对应的转写结果");
                return;
            }
            // "C:\a\rec.wav" maps to "C:\a\rec.doc", which is the name save2Doc gives a run named
            // after that audio file.
            string docPath = fileInfo.Path.Substring(0, fileInfo.Path.LastIndexOf(".")) + ".doc";
            if (System.IO.File.Exists(docPath))
            {
                System.Diagnostics.Process.Start(docPath);
            }
            else
            {
                MessageBox.Show("不存在该语音文件对应的转写结果");
            }
        }

        private void openFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            if (listView.HasItems)
            {
                // The folder is taken from the first list item, so it opens the folder of that
                // file whatever is selected.
                VoiceFileInfo fileInfo = (VoiceFileInfo)listView.Items.GetItemAt(0);
                FileInfo info = new FileInfo(fileInfo.Path);
                System.Diagnostics.Process.Start(info.DirectoryName);
            }
            else
            {
                MessageBox.Show("没有转写文件");
            }
        }

        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceFileInfo fileInfo = (VoiceFileInfo)listView.SelectedItem;
            if (fileInfo == null)
            {
                MessageBox.Show("请先选择编辑的语音文件");
                return;

            }

            EditWindow editWindow = new EditWindow(fileInfo);
            editWindow.ShowDialog();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The text box carries the growing recognition text, so each change either extends
                // the last paragraph or starts a new one.
                string tempContent = (sender as TextBox).Text;
                if (string.IsNullOrWhiteSpace(tempContent))
                {
                    return;
                }

                //字幕
                try
                {
                    // Subtitle errors are swallowed so that they cannot stop the document update
                    // below.
                    ShowSubtitles(tempContent);
                }
                catch
                {
                }

                if (richTextBox.Document.Blocks.LastBlock == null)
                {
                    Paragraph paragraph = new Paragraph();
                    paragraph.Inlines.Clear();
                    paragraph.Inlines.Add(new Run(tempContent));
                    this.richTextBox.Document.Blocks.Add(paragraph);
                    return;
                }

                // If the last block is not a Paragraph, this is null and the next line throws into
                // the outer catch, so the change is dropped.
                Paragraph lastParagraph = richTextBox.Document.Blocks.LastBlock as Paragraph;
                TextRange range = new TextRange(lastParagraph.ContentStart, lastParagraph.ContentEnd);
                string rawContent = range.Text;

                // When the new text extends the old, for example "你好" followed by "你好世界", the
                // paragraph is rewritten in place; text such as "再见" does not start with the old
                // text, so it opens a new paragraph.
                if (tempContent.StartsWith(rawContent))
                {
                    lastParagraph.Inlines.Clear();
                    lastParagraph.Inlines.Add(new Run(tempContent));
                }
                else
                {
                    Paragraph paragraph = new Paragraph();
                    paragraph.Inlines.Clear();
                    paragraph.Inlines.Add(new Run(tempContent));
                    this.richTextBox.Document.Blocks.Add(paragraph);
                }
            }
            catch
            {

            }
        }

        private void ShowSubtitles(string text)
        {
            if (subtitlesWindow == null) return;
            subtitlesWindow.ShowContent(text);
        }

        /// <summary>
        /// Starts the view model only when IsHasRight() lets this run go ahead; a started run
        /// clears the text of the previous one.
        /// </summary>
        private void startBtn_Click(object sender, RoutedEventArgs e)
        {
            // A running session ignores the click before the licence check runs, so no prompt or
            // verification call is made.
            if (rtvm.IsRunning)
            {
                return;
            }
            if (!IsHasRight())
            {
                return;
            }
            if (rtvm.Start())
            {
                richTextBox.Document.Blocks.Clear();
            }
        }

        private void stopBtn_Click(object sender, RoutedEventArgs e)
        {
            rtvm.Stop();
            // The delegate runs on a pool thread, so the five-second wait does not block the UI;
            // the file name and the text are read only after the wait.
            Action action = new Action(() =>
            {
                Thread.Sleep(5000);
                save2Doc(rtvm.CurrentFileName);
            });

            action.BeginInvoke(null, null);
        }

        private void ShowSubtitlesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each check creates a new window, and unchecking closes the current one; a null
                // window on uncheck throws into the empty catch.
                if ((sender as CheckBox).IsChecked == true)
                {
                    subtitlesWindow = new SubtitlesWindow();
                    subtitlesWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                    subtitlesWindow.Show();
                }
                else
                {
                    subtitlesWindow.Close();
                    subtitlesWindow = null;
                }
            }
            catch
            {
            }
        }
    }
}
