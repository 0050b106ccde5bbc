/*
 * Builds the query string for an iFlytek handshake: appid, the timestamp ts, and signa, which is
 * EncryptUtil.HmacSHA1Encrypt applied to the MD5 of appId followed by ts, with secretKey. On any
 * exception it logs the message and returns an empty string rather than null.
 */
using System;
using System.Text;
using aliyun_api_gateway_sdk.Util;
using DazzleUI2.Demo.ifly.util;
using System.Web;

namespace s2t_expert.business
{
    internal class IFlyAuthorizationUtil
    {
        /**
     * 握手参数
     * @param appId
     * @param secretKey
     * @return
     */
        public static String getHandShakeParams(String appId, String secretKey)
        {
            String ts = aliyun_api_gateway_sdk.Util.DateUtil.ConvertDateTimeInt(DateTime.Now, true);
            String signa = "";
            try
            {
                // The same ts goes into both the signed text and the query, so the server can
                // recompute signa from the parameters it receives.
                signa = EncryptUtil.HmacSHA1Encrypt(EncryptUtil.MD5(appId + ts), secretKey);
                // Only signa is URL-encoded, as UTF-8, because a signature string may hold
                // characters reserved in a query; appId and ts go in as they are.
                return "?appid=" + appId + "&ts=" + ts + "&signa=" + HttpUtility.UrlEncode(signa,Encoding.UTF8);
            }
            catch (Exception e)
            {
                UIShell.WpfShellPlugin.OperateSaveFile.saveLog(e.Message);               
            }
            return "";
        }
    }
}
