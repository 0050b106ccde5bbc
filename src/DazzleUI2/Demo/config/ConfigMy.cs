/*
 * Holds credentials, endpoints and a chunk size as public static mutable fields that any code may
 * read or reassign.
 */
namespace DazzleUI2.Demo.config
{
    class ConfigMy
    {

        //讯飞
         public static string APPID = "YOUR_XFYUN_APPID";
         public static string SECRET_KEY = "YOUR_XFYUN_SECRET_KEY";
         public static string HOST = "rtasr.xfyun.cn/v1/ws";
         public static string BASE_URL = "ws://" + HOST;
         public static string ORIGIN = "http://" + HOST;

        /// <summary>
        /// 40 * 32 = 1280.
        /// </summary>
        public static int CHUNCKED_SIZE = 40 * 32;


        public static string ocr_x_appid = "YOUR_OCR_APPID";
        public static string ocr_api_key = "YOUR_OCR_API_KEY";

        public static string baidu_clientId = "YOUR_BAIDU_CLIENT_ID";
        public static string baidu_clientSecret = "YOUR_BAIDU_CLIENT_SECRET";
    }
}
