/*
 * Runs a transcription editor for one audio file: a left panel of subtitle sentences read from the
 * file's "-字幕.srt" companion, a right rich-text editor whose draft is kept as XAML in a relative
 * "temp" folder, and a waveform control that plays the audio. On load the draft is read first,
 * then the sentences, and only then is the waveform's TimeChanged event subscribed. Playback
 * position events and Alt shortcuts both move _curIndex, which must stay the same index into _li
 * and into the panel's sentence controls. A 15-second DispatcherTimer rewrites the draft, while
 * Save also rebuilds the srt from the edited sentence controls.
 */
using DazzleUI2.Demo.pages;
using DazzleUI2.Demo.util;
using DemoRichText.Model;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using UIShell.WpfShellPlugin;

namespace DazzleUI2.Demo
{
    /// <summary>
    /// EditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditWindow : Window
    {
        /// <summary>
        /// Audio file being edited; its Path gives the window title, the srt name and the draft
        /// name.
        /// </summary>
        private VoiceFileInfo vfi;

        /// <summary>
        /// Sentences parsed from the srt, in file order; null when no srt exists, which TimeChanged
        /// checks and the shortcut handler relies on its catch for.
        /// </summary>
        private List<DataResult> _li;
        /// <summary>
        /// Starts at 0, so before any playback event the first sentence counts as current;
        /// FlagContent and the Alt shortcuts use it as an index into both _li and the sentence
        /// controls.
        /// </summary>
        private int _curIndex;//当前句子的索引 new
        /// <summary>
        /// While set, TimeChanged replays the current sentence whenever the playback position
        /// leaves it instead of moving on; Alt+R sets it and Alt+W clears it.
        /// </summary>
        private bool _isRepeat;//是否重复播放当前句子 new
        /// <summary>
        /// Last playback position reported by the waveform control, kept so Alt+T can insert it
        /// into the editor.
        /// </summary>
        private TimeSpan _ts = new TimeSpan(0, 0, 0);

        /// <summary>
        /// Set to null once stopped, and Window_Closed takes null to mean the draft must not be
        /// saved on close.
        /// </summary>
        private DispatcherTimer saveDataTimer = new DispatcherTimer();

        public EditWindow(VoiceFileInfo vfi)
        {
            InitializeComponent();

            this.vfi = vfi;
            this.Title = vfi.Path;

            saveDataTimer.Tick += new EventHandler(timeCycle);
            // DispatcherTimer ticks run on the UI thread, so an autosave never runs at the same
            // time as an editor handler.
            saveDataTimer.Interval = new TimeSpan(0, 0, 0, 15);
            saveDataTimer.Start();
        }

        private void timeCycle(object sender, EventArgs e)
        {
            save2File();
        }



        /// <summary>
        /// Any exception from loading the draft, parsing the srt or setting up the waveform ends up
        /// in one message box, and the steps after the failing one are skipped.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitContent();
                InitWaveFormat();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitContent()
        {
            // The draft loads first, so a missing or malformed subtitle file does not leave the
            // editor empty for the autosave to write over the draft.
            ShowContentRight();
            // Null means no srt was found; the user has already been told, so the sentence panel
            // stays empty.
            _li = ReadDataResult();
            if (_li != null)
            {
                ShowContent();
            }
        }

        /// <summary>
        /// 修正右侧文本框
        /// </summary>
        private void ShowContentRight()
        {
            try
            {
                //获取路径
                string path = Path.Combine(new string[] {"temp" + vfi.Path.Substring(vfi.Path.LastIndexOf("\\"))});
                // Drops the last four characters, a dot and a three-letter extension, so
                // temp\a.mp3 becomes temp\a.xaml; save2File builds the same name.
                path = path.Substring(0, path.Length - 4) + ".xaml";
                if (string.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException();
                }

                if (!File.Exists(path))
                {
                    throw new FileNotFoundException();
                }

                //设置格式
                using (FileStream fs = File.OpenRead(path))
                {
                    // The range spans the whole document, so loading replaces all editor content
                    // with the draft.
                    TextRange range = new TextRange(Editor.Document.ContentStart, Editor.Document.ContentEnd);
                    string dataFormat = DataFormats.Text;
                    string ext = Path.GetExtension(path);
                    // 如果后缀名为xaml，格式为DataFormats.Xaml
                    if (string.Compare(ext, ".xaml", true) == 0)
                    {
                        dataFormat = DataFormats.Xaml;
                    }
                    else if (string.Compare(ext, ".temp", true) == 0)
                    {
                        dataFormat = DataFormats.Rtf;
                    }

                    // 执行文本读取
                    range.Load(fs, dataFormat);
                }
            }
            catch (Exception ex)
            {
                // A missing draft only reaches the console, so the editor simply opens empty. A
                // draft that cannot be read stops the autosave, so it is not written over.
                Console.WriteLine(ex.Message);
                if (!(ex is FileNotFoundException))
                {
                    saveDataTimer.Stop();
                    saveDataTimer = null;
                    MessageBox.Show("草稿读取失败，已停止自动保存：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 读取文件，获取句子列表
        /// </summary>
        /// <returns></returns>
        private List<DataResult> ReadDataResult()
        {
            //查看对于路径下是否存在相应的内容,不存在就报错
            string fileName = vfi.Path + "-字幕.srt";
            // The srt sits next to the audio and is named by appending "-字幕.srt" to the full audio
            // path, extension included.
            if (!File.Exists(fileName))
            {
                MessageBox.Show("没有可编辑的文档，该音频似乎尚未转写");
                return null;
            }
            List<DataResult> li = new List<DataResult>();

            // Each entry is read as exactly four lines: index, time line, one line of text, blank
            // separator. A file that ends in the middle of an entry passes a null time line to
            // ParseDataResult, which throws and is reported by Window_Loaded.
            using (StreamReader sr = new StreamReader(new FileStream(fileName, FileMode.Open)))
            {
                string index = sr.ReadLine();
                while (index != null)
                {
                    // The arguments are evaluated left to right, so the three ReadLine calls take
                    // the time line, text and separator in that order.
                    DataResult dataResult = ParseDataResult(index, sr.ReadLine(), sr.ReadLine(), sr.ReadLine());
                    li.Add(dataResult);
                    index = sr.ReadLine();
                }
            }
            return li;
        }


        /// <summary>
        /// 序列化文本内容
        /// </summary>
        /// <param name="v"></param>
        /// <param name="timeLine"></param>
        /// <returns></returns>
        private DataResult ParseDataResult(string index, string timeLine, string text, string blankLine)
        {
            DataResult dataResult = new DataResult();

            //00:00:09,720 --> 00:00:24,840
            int j = timeLine.IndexOf("-->");
            string start = timeLine.Substring(0, j).Trim();
            // Both clock form and a plain millisecond count are accepted. "00:01:05,250" becomes
            // 250 + (0*3600 + 1*60 + 5)*1000 = 65250 ms; "9720" is taken as 9720 ms.
            if (start.IndexOf(":") > -1)
            {
                string[] arr = start.Split(',');
                // A clock time with no comma part is not parsed, and Bg keeps the value DataResult
                // starts with.
                if (arr.Length > 1)
                {
                    int bg = int.Parse(arr[1]);
                    string[] arr2 = arr[0].Split(':');
                    bg += (int.Parse(arr2[0]) * 60 * 60 + int.Parse(arr2[1]) * 60 + int.Parse(arr2[2])) * 1000;
                    dataResult.Bg = bg;
                }
            }
            else
            {
                dataResult.Bg = int.Parse(start);
            }
            // Skips the three characters of "-->" and parses the end time the same way as the
            // start.
            string end = timeLine.Substring(j + 3).Trim();
            if (end.IndexOf(":") > -1)
            {
                string[] arr = end.Split(',');
                if (arr.Length > 1)
                {
                    int ed = int.Parse(arr[1]);
                    string[] arr2 = arr[0].Split(':');
                    ed += (int.Parse(arr2[0]) * 60 * 60 + int.Parse(arr2[1]) * 60 + int.Parse(arr2[2])) * 1000;
                    dataResult.Ed = ed;
                }
            }
            else
            {
                dataResult.Ed = int.Parse(end);
            }
            // blankLine is the blank separator line and is not stored.
            dataResult.Onebest = text;
            return dataResult;
        }

        private void ShowContent()
        {
            // Sentences with empty text get a control too, so control i is sentence i. The spacers
            // are TextBlocks, so OfType<DataResultUserControl>() still counts only sentence controls.
            for (int i = 0; i < _li.Count; i++)
            {
                if (_li.ElementAt(i) != null)
                {
                    TextBlock blockTop = new TextBlock();
                    blockTop.Height = 5;
                    OldTxtStackPanel.Children.Add(blockTop);

                    // The control gets the window, the panel and its index i, and the window's
                    // play and export2R methods are internal or public.
                    DataResultUserControl dataResultUc = new DataResultUserControl(this,OldTxtStackPanel, _li.ElementAt(i), i);
                    OldTxtStackPanel.Children.Add(dataResultUc);

                    TextBlock blockBottom = new TextBlock();
                    blockBottom.Height = 5;
                    OldTxtStackPanel.Children.Add(blockBottom);
                }
            }
        }

        private void InitWaveFormat()
        {
            // Subscribing only after the sentences are loaded keeps TimeChanged from running
            // before the list is ready; it still checks for a null or empty list.
            waveFormatUserControl.InitWaveFormat(vfi);
            waveFormatUserControl.TimeChanged += WaveFormatUserControl_TimeChanged;
        }

        private void WaveFormatUserControl_TimeChanged(object sender, TimeEventArgs e)
        {
            // With no sentences there is nothing to highlight, but the position is not stored
            // either, so Alt+T then inserts the last stored time.
            if (_li == null || _li.Count == 0)
            {
                return;
            }
            this._ts = e.TimeSpan;

            // Truncated to whole milliseconds to compare with the sentences' Bg and Ed.
            int ms = (int)_ts.TotalMilliseconds;
            int lastIndex = _curIndex;//原来的句子

            //从正放播检查是否在当前句子之内 new
            DataResult dataResult = _li.ElementAt(_curIndex);
            // The bounds are strict: with sentences 0-1000 and 1000-2000, a position of exactly
            // 1000 lies in neither and the highlight stays where it is.
            if (dataResult.Bg < ms && dataResult.Ed > ms)
            {
                return;
            }

            //如果是复读的话 重新复读  new
            if (_isRepeat)
            {
                waveFormatUserControl.play(_li.ElementAt(_curIndex));
                return;
            }
            //检查是否在后一句之内 new
            if (_li.Count > _curIndex + 1)
            {
                DataResult dr = _li.ElementAt(_curIndex + 1);
                if (dr.Bg < ms && dr.Ed > ms)
                {
                    _curIndex++;
                    this.FlagContent(lastIndex);
                    return;
                }
            }

            //检查是否在前一句之内 new
            if (_curIndex - 1 >= 0)
            {
                DataResult dr = _li.ElementAt(_curIndex - 1);
                if (dr.Bg < ms && dr.Ed > ms)
                {
                    _curIndex--;
                    this.FlagContent(lastIndex);
                    return;
                }
            }

            //换句子咯
            for (int i = 0; i < _li.Count; i++)
            {
                DataResult dr = _li.ElementAt(i);
                if (dr.Bg < ms && dr.Ed > ms)
                {
                    _curIndex = i;//将当前播放句子的 索引值记录下 new
                    this.FlagContent(lastIndex);
                    return;
                }
            }
        }

        /// <summary>
        /// Takes the previously current index, resets that control's background, highlights the
        /// control at _curIndex and scrolls it into view. Any exception, such as an index past the
        /// control count, is swallowed, so a failed highlight never interrupts playback or a
        /// shortcut.
        /// </summary>
        private void FlagContent(int lastIndex)
        {
            try
            {
                //修改当前句子的样式
                OldTxtStackPanel.Children.OfType<DataResultUserControl>().ElementAt(lastIndex).border.Background = Brushes.WhiteSmoke;//暂时没有别的颜色，就用白烟色显示非选中
                DataResultUserControl dataResultUc = OldTxtStackPanel.Children.OfType<DataResultUserControl>().ElementAt(_curIndex);

                double a = MyScrollViewer.VerticalOffset;
                Point p = new Point(0, a);
                // Adding the current VerticalOffset to the control's position relative to the
                // viewer gives its offset within the scrolled content.
                Point s = dataResultUc.TransformToVisual(MyScrollViewer).Transform(p);

                //确定当前滑条的位置
                MyScrollViewer.ScrollToVerticalOffset(s.Y - 50);
                dataResultUc.border.Background = Brushes.Yellow;
            }
            catch (Exception)
            {
            }
        }


        private void OldTxtStackPanel_KeyDown(object sender, KeyEventArgs e)//这个方法没用
        {
        }

        private void all2RightBtn_Click(object sender, RoutedEventArgs e)
        {
            // Appends the edited text of every sentence in panel order, with no separator between
            // sentences.
            foreach (DataResultUserControl dataResultUc in OldTxtStackPanel.Children.OfType<DataResultUserControl>())
            {
                Editor.AppendText(dataResultUc.textBox.Text);
            }
        }

        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The draft is written before the srt, so a failed draft save leaves the srt
                // untouched; both failures end in the same message box.
                save2File();

                //保存SRT文件的内容
                saveSrt2File();

                MessageBox.Show("保存成功");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 保存SRT文件的内容
        /// </summary>
        private void saveSrt2File()
        {
            // The edited sentence controls are the source here, not _li, so the rewritten srt
            // holds the user's changes.
            List<DataResultUserControl> datas = OldTxtStackPanel.Children.OfType<DataResultUserControl>().ToList();


            string srt = string.Empty;

            // Entries are renumbered from 1 on each save instead of reusing the numbers read from
            // the file.
            int si = 1;
            foreach (DataResultUserControl dataResultUserControl in datas)
            {
                DataResult dr = dataResultUserControl.getDataResult();
                srt += si + "\r\n";
                srt += "" + OperateSaveFile.getStrTime(dr.Bg) + " --> " + OperateSaveFile.getStrTime(dr.Ed) + "\r\n";
                char[] marks = { ',', '，', '.', '。', '!', '！', '、' };
                // Leading and trailing commas, full stops, exclamation marks and enumeration
                // commas, in both ASCII and full-width forms, are trimmed; the text inside is
                // kept.
                srt += dr.Onebest.TrimStart(marks).TrimEnd(marks) + "\r\n\r\n";
                si++;
            }
            string fileName = vfi.Path + "-字幕.srt";
            // Passing true makes the writer emit a UTF-8 byte order mark at the start of the file.
            UTF8Encoding utf8 = new UTF8Encoding(true);
            // FileMode.Truncate needs the file to exist and throws otherwise, so Save only
            // rewrites an srt that is already there.
            using (FileStream fss = new FileStream(fileName, FileMode.Truncate)) //创建写入文件
            using (StreamWriter sw = new StreamWriter(fss, utf8))
            {
                sw.Write(srt); //开始写入值
                sw.Flush();
                sw.Close();
                fss.Close();
            }
        }

        private void save2File()
        {
            //获取路径
            string path = Path.Combine(new string[] {"temp" + vfi.Path.Substring(vfi.Path.LastIndexOf("\\"))});
            path = path.Substring(0, path.Length - 4) + ".xaml";

            // File.Create replaces any earlier draft, and the ".xaml" ending picks the XAML format
            // below.
            using (FileStream fs = File.Create(path))
            {
                TextRange range = new TextRange(Editor.Document.ContentStart, Editor.Document.ContentEnd);
                string dataFormat = DataFormats.Text;
                string ext = Path.GetExtension(path);
                // 如果后缀名为xaml，格式为DataFormats.Xaml
                if (string.Compare(ext, ".xaml", true) == 0)
                {
                    dataFormat = DataFormats.Xaml;
                }
                else if (string.Compare(ext, ".rtf", true) == 0)
                {
                    dataFormat = DataFormats.Rtf;
                }

                //// 执行文本保存
                range.Save(fs, dataFormat);
            }
        }

        private void exportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Personal is the user's Documents folder, used as the dialog's starting place.
            string myDocPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            SaveFileDialog ofd = new SaveFileDialog();
            ofd.InitialDirectory = myDocPath;
            ofd.Filter = "doc文档|*.doc|docx文档|*.docx";
            // ShowDialog returns a nullable bool that is false or true here, so the cast does not
            // fail on a cancelled dialog.
            if ((bool)ofd.ShowDialog())
            {
                try
                {
                    using (FileStream fs = File.Create(ofd.FileName))
                    {
                        TextRange range = new TextRange(Editor.Document.ContentStart, Editor.Document.ContentEnd);
                        string dataFormat = DataFormats.Text;
                        // The content is written as RTF, but a .docx name gets a Word document of
                        // the text, a paragraph a line.
                        dataFormat = DataFormats.Rtf;
                        if (string.Compare(Path.GetExtension(ofd.FileName), ".docx", true) == 0)
                        {
                            var doc = new NPOI.XWPF.UserModel.XWPFDocument();
                            // FlowDocument text separates paragraphs with "\r\n", so each editor
                            // paragraph becomes one Word paragraph and formatting is dropped.
                            foreach (string line in range.Text.Split(new[] { "\r\n" }, StringSplitOptions.None))
                                doc.CreateParagraph().CreateRun().SetText(line);
                            doc.Write(fs);
                        }
                        else
                            //// 执行文本保存
                            range.Save(fs, dataFormat);
                    }
                    MessageBox.Show("保存成功");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }


        }

        /// <summary>
        /// Lets a sentence control start playback of its own sentence through the window's waveform
        /// control.
        /// </summary>
        internal void play(DataResult dr)
        {
            waveFormatUserControl.play(dr);
        }

        public void export2R(DataResult dr, int cur)
        {
            // With a valid index the control's current data is used, so text edited in the left
            // panel is what gets appended; -1 falls back to the passed sentence.
            if (cur > -1)
            {
                var dataResult = OldTxtStackPanel.Children.OfType<DataResultUserControl>().ToList()[cur].getDataResult();
                Editor.AppendText(dataResult.Onebest);
            }
            else
                Editor.AppendText(dr.Onebest);
        }

        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter runs the search, so typing does not recolour the list on every key.
            if (e.Key != Key.Return)
                return;

            var word = SearchBox.Text;
            // Every sentence is first reset to WhiteSmoke and then coloured if it contains the
            // word, so old matches are cleared; this also clears the yellow current-sentence
            // highlight. An empty search word matches every sentence.
            foreach (DataResultUserControl dataResultUc in OldTxtStackPanel.Children.OfType<DataResultUserControl>())
            {
                (dataResultUc.textBox.Parent as Border).Background = Brushes.WhiteSmoke;
                if (dataResultUc.textBox.Text.IndexOf(word) > -1)
                {
                    (dataResultUc.textBox.Parent as Border).Background = Brushes.YellowGreen;
                }
            }
        }

        private void Editor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Every block below is checked on its own against keys held at that moment, not e.Key, so
        /// holding Alt with two letters runs both actions. A null _li or any other exception is
        /// swallowed, so a failed shortcut does nothing.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    //播放暂停
                    if (e.KeyboardDevice.IsKeyDown(Key.Q))
                    {
                        waveFormatUserControl.playOrPause();
                    }
                }

                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    //播放句子1遍
                    if (e.KeyboardDevice.IsKeyDown(Key.W))
                    {
                        _isRepeat = false;
                        // Playing sets the position, so TimeChanged moves the highlight; with
                        // repeat cleared, the sentence plays once.
                        if (_curIndex > -1 && _curIndex < _li.Count())
                            waveFormatUserControl.play(_li.ElementAt(_curIndex));
                    }
                }
                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    //播放句子无限遍
                    if (e.KeyboardDevice.IsKeyDown(Key.R))
                    {
                        _isRepeat = true;
                        if (_curIndex > -1 && _curIndex < _li.Count())
                            waveFormatUserControl.play(_li.ElementAt(_curIndex));
                    }
                }
                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    //上一句
                    if (e.KeyboardDevice.IsKeyDown(Key.D))
                    {
                        // Alt+D and Alt+F step by one without wrapping, play the new sentence and
                        // move the highlight themselves; the repeat setting is kept.
                        if (_curIndex > 0)
                        {
                            var lastIndex = _curIndex;
                            _curIndex--;
                            waveFormatUserControl.play(_li.ElementAt(_curIndex));
                            FlagContent(lastIndex);
                        }
                    }
                }

                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    //下一句
                    if (e.KeyboardDevice.IsKeyDown(Key.F))
                    {
                        if (_curIndex < _li.Count - 1)
                        {
                            var lastIndex = _curIndex;
                            _curIndex++;
                            waveFormatUserControl.play(_li.ElementAt(_curIndex));
                            FlagContent(lastIndex);
                        }
                    }
                }

                //快进
                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.Z))
                    {
                        waveFormatUserControl.fast();
                    }
                }
                //快退
                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.X))
                    {
                        waveFormatUserControl.fastback();
                    }
                }
                //将选中的句子同步到右侧
                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.V))
                    {
                        // Copies the current sentence's edited text to the editor at the end,
                        // through export2R.
                        if (_curIndex > -1 && _curIndex < _li.Count())
                        {
                            export2R(_li.ElementAt(_curIndex), _curIndex);
                        }
                    }
                }

                //插入当前播放器时间
                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.T))
                    {
                        // Fields are not zero-padded: 65.25 s becomes "0:1:5.250：", followed by a
                        // full-width colon.
                        string str = string.Format("{0}:{1}:{2}.{3}：", _ts.Hours, _ts.Minutes, _ts.Seconds, _ts.Milliseconds);
                        Editor.Focus();
                        // The text goes in at the caret rather than at the end, after focus is
                        // moved to the editor.
                        Editor.CaretPosition.InsertTextInRun(str);
                    }
                }
                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.A))
                    {
                        Editor.Focus();
                        Editor.CaretPosition.InsertTextInRun("A：");
                    }
                }

                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.B))
                    {
                        Editor.Focus();
                        Editor.CaretPosition.InsertTextInRun("B：");
                    }
                }
                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.S))
                    {
                        // Null sender and arguments are passed because neither handler reads them.
                        saveBtn_Click(null, null);
                    }
                }
                if ((e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt)))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.E))
                    {
                        exportBtn_Click(null, null);
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Lists the Alt shortcuts handled in Window_PreviewKeyDown; its text has to be changed
            // by hand when a shortcut changes.
            MessageBox.Show("Alt+Q：播放、暂停\n\r" +
            "Alt+V：拷贝当前句到右侧\n\r" +

            "Alt+W：重听当前句\n\r" +
            "Alt+R：重复当前句\n\r" +
            "Alt+D：上一句\n\r" +
            "Alt+F：下一句\n\r" +

            "Alt+Z：快进\n\r" +
            "Alt+X：快退\n\r" +
            "Alt+T：插入时间\n\r" +
            "Alt+A：插入说话人A\n\r" +
            "Alt+B：插入说话人B\n\r" +
            "Alt+S：保存\n\r" +
            "Alt+E：导出", "快捷键使用说明");
        }


        /// <summary>
        /// 设置字体大小
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The check skips selection events raised before the combo box field is set.
            if (comBtnFontSize != null)
            {
                FontSize fontSize = (FontSize)e.AddedItems[0];
                // The size travels to the format object through the editor's Tag, which SetFormat
                // is given along with the editor.
                Editor.Tag = fontSize.Size;
                var format = RichFormatFactory.CreateRichFormat(BTNType.FontSize);
                format.SetFormat(Editor);
            }
        }
        private void btnBold_Click(object sender, RoutedEventArgs e)
        {
            BTNType type;
            // The button's Tag must hold the name of a BTNType value; a tag that does not parse
            // does nothing.
            if (Enum.TryParse(((Button)sender).Tag.ToString(), out type))
            {
                var format = RichFormatFactory.CreateRichFormat(type);
                format.SetFormat(Editor);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (this.saveDataTimer != null)
            {
                // The timer is stopped before the last save so that no tick writes after the
                // window is gone. With no timer (an unreadable draft), closing does not save.
                this.saveDataTimer.Stop();
                this.saveDataTimer = null;
                save2File();
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog prntDlg = new PrintDialog();

            //when you click print
            if (prntDlg.ShowDialog() == true)
            {             
                // The editor's FlowDocument is printed through its paginator, so the printed pages
                // follow the document's own layout.
                prntDlg.PrintDocument(((IDocumentPaginatorSource)this.Editor.Document).DocumentPaginator, "printing as paginator");
            }           
        }
    }
    /// <summary>
    /// Combo box item. Name is what the list displays, and Size is the size applied to the
    /// editor.
    /// </summary>
    public class FontSize
    {
        public string Name { get; set; }
        public double Size { get; set; }
    }

}
