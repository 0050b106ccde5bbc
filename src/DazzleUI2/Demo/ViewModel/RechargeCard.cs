namespace DazzleUI2.Demo.ViewModel
{
    /// <summary>
    /// 服务器返回的充值卡：转写服务的凭证。
    /// </summary>
    public class RechargeCard
    {
        public string id { get; set; }
        /// <summary>
        /// appId and secretKey arrive AES-encrypted; PutObjectSample decrypts them before use.
        /// </summary>
        public string appId { get; set; }
        public string secretKey { get; set; }
        public string ts { get; set; }
        public string signa { get; set; }
    }
}
