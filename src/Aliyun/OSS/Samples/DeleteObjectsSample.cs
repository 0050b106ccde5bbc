namespace Aliyun.OSS.Samples
{
    /// <summary>
    /// 转写完成后删除上传到 OSS 的音频。
    /// </summary>
    class DeleteObjectsSample
    {
        public static void DeleteObject(string key)
        {
            // Uses the same shared client and bucket that PutObjectSample uploaded with.
            PutObjectSample.client.DeleteObject(PutObjectSample.BUCKET, key);
        }
    }
}
