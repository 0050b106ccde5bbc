// Stand-in for the Aliyun OSS SDK's client (the SDK is not served by any registry here).
// Object storage is outside the program: this replacement keeps each object as the file
// StorageRoot/bucket/key, and its presigned URI names bucket, key and expiry so that a
// stand-in server can find the object. Only the members the program calls.
using System;
using System.IO;

namespace Aliyun.OSS
{
    public class OssClient
    {
        /// <summary>
        /// The local folder that holds the objects.
        /// </summary>
        public static string StorageRoot = Path.Combine(Path.GetTempPath(), "oss-standin");

        private readonly Uri endpoint;
        private readonly string accessKeyId;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            this.endpoint = new Uri(endpoint);
            this.accessKeyId = accessKeyId;
        }

        public void PutObject(string bucketName, string key, string fileToUpload)
        {
            string target = ObjectPath(bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(fileToUpload, target, true);
        }

        public Uri GeneratePresignedUri(string bucketName, string key, DateTime expiration)
        {
            long expires = (long)(expiration.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            return new Uri(endpoint.Scheme + "://" + bucketName + "." + endpoint.Host + "/" + Uri.EscapeDataString(key)
                + "?Expires=" + expires + "&OSSAccessKeyId=" + Uri.EscapeDataString(accessKeyId) + "&Signature=standin");
        }

        public void DeleteObject(string bucketName, string key)
        {
            string target = ObjectPath(bucketName, key);
            if (File.Exists(target))
            {
                File.Delete(target);
            }
        }

        private static string ObjectPath(string bucketName, string key)
        {
            return Path.Combine(StorageRoot, bucketName, key);
        }
    }
}
