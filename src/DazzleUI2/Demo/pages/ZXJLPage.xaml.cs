/*
 * Lists transcription history from logs//history.log, where each line holds "@#&"-separated
 * fields, and sums transcription durations by type. readLog rebuilds the bound collection and
 * summary text on page load and on search. The buttons act on the selected row: open the audio,
 * its folder, or its result document, fetching and saving the result first when the document is
 * absent. Results come either from the manual transcription service or from the iFlytek SDK, and
 * ForResult sorts the returned text into failure, still running or a transcript to save. delBtn
 * removes a row and rewrites the log from the remaining rows' raw lines; deleteBtn only removes it
 * from the list.
 */
using DazzleUI2.Demo.util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// ZXJLPage.xaml 的交互逻辑
    /// </summary>
    public partial class ZXJLPage : Page
    {
        /// <summary>
        /// Bound to the grid; each item keeps its raw log line in lineData so the log can be
        /// rewritten.
        /// </summary>
        ObservableCollection<VoiceFileInfo> _li = new ObservableCollection<VoiceFileInfo>();
        public ZXJLPage()
        {
            InitializeComponent();
            // Loads the history as soon as the page is created.
            searchBtn_Click(null, null);
        }
        private void readLog()
        {
            // Without the log file the list and totals are left untouched.
            if (File.Exists("logs//history.log"))
            {
                _li.Clear();
                TimeSpan onlineTimeSpan = TimeSpan.Zero;
                TimeSpan otherTimeSpan = TimeSpan.Zero;
                // The whole log is read and closed first, so a bad line leaves no file open.
                foreach (string line in File.ReadAllLines("logs//history.log", Encoding.UTF8))
                {
                    string[] vals = line.Split(new string[] { "@#&" }, StringSplitOptions.None);
                    // Lines with fewer than three fields are skipped.
                    if (vals.Length > 2)
                    {
                        VoiceFileInfo vfi = new VoiceFileInfo();
                        vfi.Taskid = vals[0];
                        vfi.Path = vals[1];
                        vfi.Name = vals[2];
                        // Kept so delBtn can find the row and write it back unchanged.
                        vfi.lineData = line;
                        // A line with a type field is expected to carry at least seven fields,
                        // read as type, operate time, appid and secret key.
                        if (vals.Length > 3)
                        {
                            vfi.type = vals[3];
                            if ("在线转写".Equals(vals[3]))
                            {
                                // The third field serves both as Name and as the duration, e.g.
                                // "00:05:30" adds 5 min 30 s to the online total.
                                onlineTimeSpan = onlineTimeSpan.Add(TimeSpan.Parse(vals[2]));
                            }
                            else
                            {
                                otherTimeSpan = otherTimeSpan.Add(TimeSpan.Parse(vals[2]));
                            }

                            vfi.operateTime = vals[4];
                            vfi.appid = vals[5];
                            vfi.secret_key = vals[6];
                            if (vals.Length > 7)
                            {
                                vfi.LfasrType =vals[7];
                            }
                            // Only lines with at least eleven fields carry the three transcription
                            // options, parsed from "True"/"False" text; older lines leave s2TParam
                            // null.
                            if (vals.Length > 10)
                            {
                                DazzleUI2.Demo.ifly.dto.S2TParam s2TParam = new DazzleUI2.Demo.ifly.dto.S2TParam();
                                s2TParam.RetentiveModalWords = Boolean.Parse(vals[8]);
                                s2TParam.DistinguishSpeaker = Boolean.Parse(vals[9]);
                                s2TParam.HasParticiple = Boolean.Parse(vals[10]);
                                vfi.s2TParam = s2TParam;
                            }
                        }
                        _li.Add(vfi);
                    }
                }
                if (_li.Count > 0)
                {
                    playBtn.Visibility = Visibility.Visible;
                    openBtn.Visibility = Visibility.Visible;
                }
                // The overall total is the online sum plus every other type.
                msgTB.Text = "总计转写时长：" + onlineTimeSpan.Add(otherTimeSpan).ToString() + "\r\n在线转写时长：" + onlineTimeSpan.ToString() + "\r\n其他转写时长：" + otherTimeSpan.ToString();
                dataGrid.ItemsSource = _li;
            }

        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
            if (vfi == null)
            {
                MessageBox.Show("请先选中一行");
                return;
            }
            try
            {
                System.Diagnostics.Process.Start(vfi.Path);
            }
            catch
            {
                MessageBox.Show("播放失败，可能文件已被删除");
            }
        }

        private void stopBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deleteBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
            if (vfi == null)
            {
                MessageBox.Show("请先选中一行");
                return;
            }
            // Only the in-memory list changes; the log is not rewritten, so the next search brings
            // the row back.
            _li.Remove(vfi);
        }

        private void searchBtn_Click(object sender, RoutedEventArgs e)
        {
            readLog();
        }

        private void openBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
            if (vfi == null)
            {
                MessageBox.Show("请先选中一行");
                return;
            }
            // Opens the folder, taken as the path up to its last backslash.
            System.Diagnostics.Process.Start(vfi.Path.Substring(0, vfi.Path.LastIndexOf("\\")));
        }

        private void openDocBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    MessageBox.Show("请先选择与那个语音文件对应的转写结果");
                    return;
                }
                // The document is expected next to the audio file, named after the full audio
                // path.
                string filePath = vfi.Path + "-文稿-转写结果.doc";
                if (File.Exists(filePath))
                {
                    System.Diagnostics.Process.Start(filePath);
                }
                else
                {

                    get2TextStatus(vfi);//有可能原来转写已经成功了，但是没保存转写结果,再次获取一下
                    // Opened even when the fetch did not save a document; the resulting exception
                    // is shown as a message.
                    System.Diagnostics.Process.Start(filePath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 获取转写结果
        /// </summary>
        /// <param name="vfi">语音文件信息</param>
        void get2TextStatus(util.VoiceFileInfo vfi)
        {
            // 人工精转的任务号是订单的 objectKey1，结果向服务器查询，完成后下载文稿，同 PersonPage。
            if ("人工精转".Equals(vfi.type))
            {
                Dictionary<string, string> parmMap = new Dictionary<string, string>();
                parmMap.Add("id", vfi.Taskid);
                Model.TaskTransfer taskTransfer = Newtonsoft.Json.JsonConvert.DeserializeObject<Model.TaskTransfer>(alibaba.api.ApiUtil.post("/taskTransferController/selectByObectKey1", parmMap));
                if ("完成".Equals(taskTransfer.status))
                {
                    vfi.Status = "转写完成";
                    PersonPage.saveResult(vfi, taskTransfer);
                }
                else
                {
                    MessageBox.Show("处理中，请稍后");
                }
                return;
            }
            // All other types go to the iFlytek SDK, whose reply ForResult classifies.
            string result = ifly.LfasrSDKUtil.GetS2TResult(vfi);
            ForResult(vfi, result);
        }
        /// <summary>
        /// 讯飞转写返回后
        /// </summary>
        /// <param name="vfi">语音文件信息</param>
        /// <param name="data">API返回结果</param>
        void ForResult(util.VoiceFileInfo vfi, string data)
        {
            // An empty reply changes nothing.
            if (string.IsNullOrWhiteSpace(data))
            {
                return;
            }
            // Replies are sorted by prefix: "fail..." marks the record failed, "progressing..."
            // only informs, and any other text is taken as the finished transcript.
            if (data.StartsWith("fail"))
            {
                MessageBox.Show(data);
                vfi.Status = "转写失败";
                return;
            }
            else if (data.StartsWith("progressing"))
            {
                MessageBox.Show("处理中，请稍后");
            }
            else//成功
            {
                vfi.Status = "转写完成";
                saveResult(vfi, data);
            }
        }
        /// <summary>
        /// 保存转写结果
        /// </summary>
        /// <param name="vfi">语音文件信息</param>
        /// <param name="data">转写结果</param>
        void saveResult(util.VoiceFileInfo vfi, string data)
        {
            if (vfi.s2TParam != null)
            {
                // The alternative writer is chosen when filler words are dropped or segmentation
                // is on; every other record, including ones without options, uses the writer that
                // takes the registration setting.
                if (vfi.s2TParam.RetentiveModalWords == false || vfi.s2TParam.HasParticiple == true)// 去除语气词
                {
                    UIShell.WpfShellPlugin.OperateSaveFile.saveResult20(data, vfi);
                }
                else
                {
                    UIShell.WpfShellPlugin.OperateSaveFile.saveResult(data, vfi, Properties.Settings.Default.isRegistered);
                }
            }
            else
            {
                UIShell.WpfShellPlugin.OperateSaveFile.saveResult(data, vfi, Properties.Settings.Default.isRegistered);
            }
        }

        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
            if (vfi == null)
            {
                MessageBox.Show("请先选择编辑的语音文件");
                return;
            }
            EditWindow editWindow = new EditWindow(vfi);
            // Modal, so the page waits until the edit window closes.
            editWindow.ShowDialog();
        }

        private void delBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo selected = dataGrid.SelectedItem as VoiceFileInfo;
                if (selected == null)
                {
                    MessageBox.Show("请先选中一行");
                    return;
                }
                // Matches by raw line; with duplicate lines only the first is removed, and the
                // break is needed because the collection cannot change while enumerated.
                foreach (VoiceFileInfo vfi in _li)
                {
                    if (vfi.lineData.Equals(selected.lineData))
                    {
                        _li.Remove(vfi);
                        break;
                    }
                }

                // The log is rewritten from the remaining rows' raw lines, then re-read so the
                // totals are recomputed. FileMode.Truncate needs an existing file; any exception
                // is shown.
                FileStream fs = new FileStream("logs//history.log", FileMode.Truncate);
                StreamWriter sw = new StreamWriter(fs);
                foreach (VoiceFileInfo vfi in _li)
                {
                    sw.WriteLine(vfi.lineData);
                }
                sw.Flush();
                sw.Close();
                fs.Close();
                // Re-reading rebuilds the list and recalculates the totals from the rewritten log.
                readLog();
            }
            catch (Exception ex)
            {
                MessageBox.Show("删除失败：" + ex.Message);
            }
        }
    }
}
