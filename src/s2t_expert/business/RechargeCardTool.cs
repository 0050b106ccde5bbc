/*
 * Draws a recharge card for real-time recognition and later reports usage against it.
 * getRechargeCardByS2T remembers the card id in the static tempId, and FillRechargeCardTime sends
 * the elapsed whole seconds to addS2TLog under that id. It must follow a successful fetch;
 * otherwise the previous id, or the initial empty string, is reported.
 */
using System;
using Newtonsoft.Json;
using DazzleUI2.Demo.ViewModel;
using DazzleUI2.Demo.config;

namespace s2t_expert.business
{
    class RechargeCardTool
    {
        static String tempId = String.Empty;

        public static RechargeCard getRechargeCardByS2T(String registerCode, int seconds)
        {
            try
            {
                String result = Util.OperateHttpWeb.getRechargeCardByS2T(registerCode, seconds,"Real_time_ASR");
                // A reply containing "fail" anywhere, or one that throws while parsing, yields
                // null and leaves tempId unchanged.
                if (result.IndexOf("fail") == -1)
                {
                    RechargeCard rechargeCard = JsonConvert.DeserializeObject<RechargeCard>(result);
                    tempId = rechargeCard.id;
                    return rechargeCard;
                }
            }
            catch (Exception e)
            {
                UIShell.WpfShellPlugin.OperateSaveFile.saveLog(e.Message);
            }
            return null;
        }

        internal static void FillRechargeCardTime(string registerCode, TimeSpan timeSpan)
        {
            try
            {
                // The cast truncates, so a span of 59.9 seconds is reported as 59.
                int seconds = (int)timeSpan.TotalSeconds;
                String localOpenid = null;
                Util.OperateHttpWeb.addS2TLog(tempId, null, null, null, seconds, "Real_time_ASR",localOpenid);
            }
            catch (Exception e)
            {
                UIShell.WpfShellPlugin.OperateSaveFile.saveLog(e.Message);
            }
        }
    }
}
