/*
 * Reads and writes one string value at a root key plus sub-key path. Reading gives "" for a
 * missing key or value, and writing without permission is silently dropped.
 */
using Microsoft.Win32;
using System;
using System.Security;

namespace TagReceiver.Util
{
    /// <summary>
    /// 读写注册表中的一个值。
    /// </summary>
    class RegistryHelper
    {
        /// <summary>
        /// 不存在时返回 ""。
        /// </summary>
        public string GetRegistryData(RegistryKey root, string subKey, string name)
        {
            // OpenSubKey opens read-only and gives null for an absent sub-key, which the next line
            // turns into "".
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                object value = key == null ? null : key.GetValue(name);
                return value == null ? "" : value.ToString();
            }
        }

        /// <summary>
        /// 没有写权限（未以管理员身份运行时的 HKLM）时不写，值不缓存。
        /// </summary>
        public void SetRegistryData(RegistryKey root, string subKey, string name, string value)
        {
            try
            {
                using (RegistryKey key = root.CreateSubKey(subKey))
                {
                    key.SetValue(name, value);
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (SecurityException)
            {
            }
        }
    }
}
