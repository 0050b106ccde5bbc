/*
 * Lets the user pick up to 100 media files, checks trial limits and the remaining paid time
 * reported by a remote service, then transcribes the files. chooseFile fills VoiceFiles with each
 * file's path, name and duration, and enables TranslateCommand only if every check passes.
 * translate then runs three passes over that same collection on a background thread: format
 * conversion, submission and result fetching. The two commands' IsEnabled flags are the shared
 * state that keeps these steps in order. The option properties only notify bound controls and are
 * read back only by save.
 */
using System;
using System.Collections.Generic;
using DazzleUI2.Demo.pages;
using DazzleUI2.Demo.pages.ViewModel;
using DazzleUI2.Demo.alibaba.api;
using NAudio.Wave;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using DazzleUI2.Demo.util;
using WpfSplit;
using DazzleUI2.Demo.Properties;
using System.Diagnostics;
using System.Windows;
using DazzleUI2.Demo.ifly;
using System.IO;
using System.Linq;

namespace DazzleUI2.Demo.Model
{
    class JSZXViewModel : ViewModelBase, IDisposable
    {
        public List<string> Languages { get; private set; }
        public ObservableCollection<VoiceFileInfo> VoiceFiles { get; set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand ChooseFileCommand { get; private set; }
        public DelegateCommand TranslateCommand { get; private set; }

        /// <summary>
        /// Starts on the first entry added to Languages, so the selector begins on a listed item;
        /// the setters below raise PropertyChanged only when the value actually changes.
        /// </summary>
        private string selectedLanguage = "中文普通话";
        public string SelectedLanguage
        {
            get { return selectedLanguage; }
            set
            {
                if (selectedLanguage != value)
                {
                    selectedLanguage = value;
                    OnPropertyChanged("SelectedLanguage");
                }
            }
        }
        private bool distinguishSpeaker;
        public bool DistinguishSpeaker
        {
            get { return distinguishSpeaker; }
            set
            {
                if (distinguishSpeaker != value)
                {
                    distinguishSpeaker = value;
                    OnPropertyChanged("DistinguishSpeaker");
                }
            }
        }
        private bool retentiveModalWords = true;
        public bool RetentiveModalWords
        {
            get { return retentiveModalWords; }
            set
            {
                if (retentiveModalWords != value)
                {
                    retentiveModalWords = value;
                    OnPropertyChanged("RetentiveModalWords");
                }
            }
        }
        private string keywords = string.Empty;
        public string Keywords
        {
            get { return keywords; }
            set
            {
                if (keywords != value)
                {
                    keywords = value;
                    OnPropertyChanged("Keywords");
                }
            }
        }

        /// <summary>
        /// Summed duration of the chosen files; after the time check it is cut to one fifth, e.g.
        /// 10 minutes of audio leaves 2 minutes here.
        /// </summary>
        TimeSpan _needTS = TimeSpan.Zero;

        /// <summary>
        /// Every command starts enabled, the DelegateCommand default; Languages is a fixed list of
        /// four display names.
        /// </summary>
        public JSZXViewModel()
        {
            SaveCommand = new DelegateCommand(save);
            ChooseFileCommand = new DelegateCommand(chooseFile);
            TranslateCommand = new DelegateCommand(translate);
            Languages = new List<string>();
            Languages.Add("中文普通话");
            Languages.Add("英语");
            Languages.Add("日语");
            Languages.Add("韩语");
            VoiceFiles = new ObservableCollection<VoiceFileInfo>();
        }

        /// <summary>
        /// Reset to zero and Init by a successful chooseFile; translate sets _status back to
        /// LoadingFile before work starts.
        /// </summary>
        TimeSpan _PassedTS = TimeSpan.Zero;
        S2TStatus _status = S2TStatus.LoadingFile;

        private void translate()
        {
            // These guards run before the commands are disabled, so a rejected call leaves the UI
            // as it was, except that exceeding the trial count also empties the list.
            if(VoiceFiles.Count<1)
            {
                MessageBox.Show("请选择需要转写的文件");
                return;
            }
            if (!Settings.Default.isRegistered&&VoiceFiles.Count() > 1)
            {
                MessageBox.Show("未注册版一次只能选择一个文件");
                return;
            }
            // Unregistered use is blocked once the stored count exceeds 6; nothing in this class
            // increments it.
            if (!Settings.Default.isRegistered && Settings.Default.s2tNum > 6)
            {
                VoiceFiles.Clear();
                MessageBox.Show("未注册版最多只能试用7次");
                return;
            }

            // Disabling ChooseFileCommand keeps chooseFile from clearing VoiceFiles while the
            // background passes enumerate it, and disabling TranslateCommand stops bound controls
            // from starting overlapping work.
            ChooseFileCommand.IsEnabled = false;
            TranslateCommand.IsEnabled = false;
            _status = S2TStatus.LoadingFile;

            // Runs on a thread-pool thread. The order matters: every conversion finishes before
            // any submission, and every submission before any result fetch. When it ends, both
            // commands are enabled again on the UI thread and an error is shown.
            Action work = () =>
            {
                TransferFormat();
                SendS2t();
                GetResult();
            };
            work.BeginInvoke(ar => Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ChooseFileCommand.IsEnabled = true;
                TranslateCommand.IsEnabled = true;
                try
                {
                    // EndInvoke rethrows here, on the UI thread, any exception from the passes; an
                    // exception also skips the rest of its pass and every later pass.
                    work.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("转写失败：" + ex.Message);
                }
            })), null);
        }

        /// <summary>
        /// 获取转写文本
        /// </summary>
        private void GetResult()
        {
            foreach (VoiceFileInfo vfi in VoiceFiles)
            {
                // Called once per file, in list order, only after every file has been submitted.
                LfasrSDKUtil.GetS2TResult(vfi);
            }
        }

        /// <summary>
        /// 开始转写
        /// </summary>
        private void SendS2t()
        {
            foreach (VoiceFileInfo vfi in VoiceFiles)
            {
                // Files are submitted one at a time in list order; the second argument is always
                // null here.
                LfasrSDKUtil.SendS2T(vfi, null);
            }
        }

        /// <summary>
        /// 如果需要转格式就转格式
        /// </summary>
        private void TransferFormat()
        {
            foreach (VoiceFileInfo vfi in VoiceFiles)
            {
                // Resetting to the original path first stops a conversion from an earlier run from
                // carrying over; only unsupported files get a new tempPath.
                vfi.tempPath = vfi.Path;
                if (notSupported(vfi))
                {
                    DoTransferFormat(vfi);
                }
            }
        }

        private bool notSupported(VoiceFileInfo vfi)
        {
            // Lower-casing makes the check case-insensitive: "Talk.MP3" passes through unchanged,
            // while "talk.mov" or a file with no extension returns true and is converted.
            string path = vfi.Path.ToLower();
            if (path.EndsWith(".wav")
                        || path.EndsWith(".flac")
                        || path.EndsWith(".mp3")
                        || path.EndsWith(".opus")
                        || path.EndsWith(".m4a")
                        )
            {
                return false;
            }
            return true;
        }

        private void DoTransferFormat(VoiceFileInfo vfi)
        {
            // Resolved against the working directory, e.g. "talk.mov" first in the list becomes
            // "temp\talktemp0.mp3".
            vfi.tempPath = string.Format("temp\\{0}temp{1}.mp3", Path.GetFileNameWithoutExtension(vfi.Name), VoiceFiles.IndexOf(vfi));
            // The list index in the temp name keeps two sources with the same base name, such as
            // talk.mov and talk.avi, from writing to the same mp3.
            FFmpegUtil.Convert(vfi.Path, vfi.tempPath, 16000, 16, 1, false);
        }

        private void chooseFile()
        {
            try
            {
                string[] paths = CommonTools.chooseFile(null);
                // A null result leaves the current list and command states untouched.
                if (paths == null)
                {
                    return;
                }
                // These rejections happen before VoiceFiles is cleared, so the previous selection
                // stays listed while TranslateCommand is disabled.
                if (!Settings.Default.isRegistered && paths.Count() > 1)
                {
                    TranslateCommand.IsEnabled = false;
                    MessageBox.Show("未注册版一次只能选择一个文件");
                    return;
                }

                if (!Settings.Default.isRegistered && Settings.Default.s2tNum > 6)
                {
                    
                    TranslateCommand.IsEnabled = false;
                    MessageBox.Show("未注册版最多只能试用7次");
                    return;
                }
                // Applies to registered users too; exactly 100 files is still allowed.
                if(paths.Count()>100)
                {
                    TranslateCommand.IsEnabled = false;
                    MessageBox.Show("每次最多选择100个文件");
                    return;
                }
                // Disabled while files are probed; every exit below re-enables it.
                ChooseFileCommand.IsEnabled = false;
                VoiceFiles.Clear();
                _needTS = TimeSpan.Zero;
                foreach (var p in paths)
                {
                    VoiceFileInfo vfi = new VoiceFileInfo();
                    vfi.Path = p;
                    vfi.Status = "新添加";
                    vfi.Len = FFmpegUtil.GetVideoDuration(p);
                    // Takes the text after the last backslash; with no backslash LastIndexOf gives
                    // -1, so the whole path becomes the name.
                    vfi.Name = vfi.Path.Substring(vfi.Path.LastIndexOf("\\") + 1);
                    vfi.tempPath = vfi.Path;
                    vfi.tempLen = vfi.Len;
                    VoiceFiles.Add(vfi);
                    // Durations are summed, e.g. files of 3:00 and 7:00 give 10:00 to compare with
                    // the remaining time.
                    _needTS = _needTS.Add(vfi.Len);
                }
                // When time is short, the new files stay listed but cannot be translated until
                // another choice succeeds.
                if (!IsHaveEnoughTime(_needTS))
                {
                    ChooseFileCommand.IsEnabled = true;
                    TranslateCommand.IsEnabled = false;
                    MessageBox.Show("剩余时长不足，请先充值");
                    return;
                }
                // The cast drops fractions, so 600.8 total seconds stores 600.
                _seconds = (int)_needTS.TotalSeconds;
                _needTS = TimeSpan.FromSeconds(_needTS.TotalSeconds / 5);
                _status = S2TStatus.Init;
                _PassedTS = TimeSpan.Zero;
                ChooseFileCommand.IsEnabled = true;
                TranslateCommand.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // Any probe or service failure lands here; VoiceFiles may already be cleared and
                // partly filled, and TranslateCommand stays disabled.
                ChooseFileCommand.IsEnabled = true;
                TranslateCommand.IsEnabled = false;
                MessageBox.Show($"Not a supported input file ({ex.Message})");
                try
                {
                    // Opening the help page is best effort; any failure to open it is ignored.
                    Process.Start("https://www.vendor.example/notsupport.html");
                }
                catch (Exception) { }
            }

        }

        public void save()
        {
            // Shows the four options run together, e.g. "TrueFalse" followed by the keywords and
            // the language; nothing is stored.
            MessageBox.Show(RetentiveModalWords.ToString() + DistinguishSpeaker.ToString() + Keywords + SelectedLanguage);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// 判断剩余时长是否小与需要的时长
        /// </summary>
        /// <param name="time">需要的时长</param>
        /// <returns>true 足够</returns>
        private bool IsHaveEnoughTime(TimeSpan time)
        {
            // Any failure, including a missing field or a non-numeric value, is written to the
            // console and treated as not enough time.
            try
            {
                string url = "/xfYun/getTime";
                Dictionary<string, string> p = new Dictionary<string, string>();
                p.Add("registerCode", Settings.Default.RegisterCode);
                string result = ApiUtil.get(url, p);
                int b = result.IndexOf("seconds");
                int c = result.IndexOf("secretKey");
                // For reply text shaped like "seconds":120,"secretKey", b+9 skips the seven-letter
                // key plus quote and colon, and c-b-11 drops the comma and quote before secretKey,
                // leaving 120.
                TimeSpan mNeedTime = TimeSpan.FromSeconds(int.Parse(result.Substring(b + 9, c - b - 11)));
                if (time.CompareTo(mNeedTime) > 0)
                {
                    // Fails only when the need is strictly greater than the remaining time; equal
                    // durations count as enough.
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

        int _seconds;
    }
}
