using Microsoft.Win32;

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
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                object value = key == null ? null : key.GetValue(name);
                return value == null ? "" : value.ToString();
            }
        }

        public void SetRegistryData(RegistryKey root, string subKey, string name, string value)
        {
            using (RegistryKey key = root.CreateSubKey(subKey))
            {
                key.SetValue(name, value);
            }
        }
    }
}
