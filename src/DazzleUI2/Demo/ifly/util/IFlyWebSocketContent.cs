/*
 * Pulls the text out of one streaming recognition message. It follows data, then cn, then st,
 * parsing each nested value again from its string form. It copies bg, ed and type into an St and
 * appends every w found in rt, then ws, then cw order. Any parse failure is swallowed. The
 * returned Cn then holds the text gathered before the failure and may have no st.
 */
using DazzleUI2.Demo.Model;
using java.lang;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace DazzleUI2.Demo.ifly.util
{
    /// <summary>
    /// 这个是解析json格式的数据,讯飞返回的json格式的数据
    /// </summary>
    internal class IFlyWebSocketContent
    {
        public static Cn getContent(string message)
        {
            Cn cn = new Cn();
            StringBuffer res = new StringBuffer();
            try
            {
                // Each level is re-parsed from ToString(), so this works whether a level is a
                // nested object or a JSON string.
                JObject jsonObj = JObject.Parse(JObject.Parse(JObject.Parse(JObject.Parse(message).GetValue("data").ToString()).GetValue("cn").ToString()).GetValue("st").ToString());
                St st = new St();
                st.bg = jsonObj.GetValue("bg").ToString();
                st.ed = jsonObj.GetValue("ed").ToString();
                st.type = jsonObj.GetValue("type").ToString();
                cn.st = st;
                JArray rts = (JArray)jsonObj.GetValue("rt");
                for (int i = 0; i < rts.Count(); i++)
                {
                    JObject rt = (JObject)rts.ElementAt(i);
                    JArray wss = (JArray)rt.GetValue("ws");
                    for (int j = 0; j < wss.Count(); j++)
                    {
                        JObject ws = (JObject)wss.ElementAt(j);
                        JArray cws = (JArray)ws.GetValue("cw");
                        for (int k = 0; k < cws.Count(); k++)
                        {
                            JObject cw = (JObject)cws.ElementAt(k);
                            string w = cw.GetValue("w").ToString();
                            // Words are appended with no separator. Example: w values "he" and
                            // "llo" give "hello".
                            res.append(w);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            cn.result = res.toString();
            return cn;
        }
    }
}
