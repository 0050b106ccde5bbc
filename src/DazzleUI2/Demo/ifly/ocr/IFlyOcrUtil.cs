/*
 * Gets OCR credentials from the backend and turns an OCR JSON reply into plain text. Both methods
 * report failure by returning null instead of throwing.
 */
using DazzleUI2.Demo.config;
using DazzleUI2.Demo.ifly.ocr.model;
using DazzleUI2.Demo.Properties;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using UIShell;
using UIShell.WpfShellPlugin;

namespace DazzleUI2.Demo.ifly.ocr
{
    class IFlyOcrUtil
    {
        /// <summary>
        /// Returns null when the reply contains "fail" anywhere or when the call or parsing throws
        /// (the error is logged). The Request methods then keep their configured credentials.
        /// </summary>
        public static RechargeCard getRechargeCard4Ocr(int seconds, string type)
        {
            try
            {
                string m = Util.OperateHttpWeb.getRechargeCard4Ocr(Settings.Default.RegisterCode, seconds, type);
                if (m.IndexOf("fail") == -1)
                {
                    return JsonConvert.DeserializeObject<RechargeCard>(m);
                }
            }
            catch (Exception e)
            {
                OperateSaveFile.saveLog(e.Message);
            }
            return null;
        }

        /// <summary>
        /// Parses the reply, then parses the string form of its data field again. Only blocks of
        /// type "text" are read. Words are joined with no separator, and each line ends with two
        /// CRLFs. Example: line one with words "ab" and "cd" and line two with "ef" gives
        /// "abcd\r\n\r\nef\r\n\r\n". Only dataStr is filled. Any missing key or wrong type returns
        /// null, and text gathered so far is lost.
        /// </summary>
        public static Data parse(string ocrStr)
        {
            try
            {
                var data = new Data();
                string str = string.Empty;
                JObject jsonObj = JObject.Parse(JObject.Parse(ocrStr).GetValue("data").ToString());
                JArray blocks = (JArray)jsonObj.GetValue("block");
                for (int i = 0; i < blocks.Count(); i++)
                {
                    JObject block = (JObject)blocks.ElementAt(i);
                    string type = block.GetValue("type").ToString();
                    if ("text".Equals(type))
                    {  // 只处理文字的数据,不包括表格
                        JArray lines = (JArray)block.GetValue("line");
                        for (int j = 0; j < lines.Count(); j++)
                        {
                            JObject line = (JObject)lines.ElementAt(j);
                            JArray words = (JArray)line.GetValue("word");
                            for (int k = 0; k < words.Count(); k++)
                            {
                                JObject word = (JObject)words.ElementAt(k);
                                string content = word.GetValue("content").ToString();
                                str += content;
                            }
                            str += "\r\n\r\n";
                        }
                    }
                }
                data.dataStr = str;
                return data;
            }
            catch
            {
            }
            return null;
        }
    }
}
