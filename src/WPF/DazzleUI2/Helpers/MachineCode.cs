/*
 * Builds a machine fingerprint. The MAC addresses of Ethernet and Wi-Fi adapters whose
 * descriptions mention neither Virtual nor VPN are joined with the processor count and hashed with
 * MD5. The first 8 bytes of the hash are returned as 16 uppercase hex digits.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace WPF.DazzleUI2.Helpers
{
    /// <summary>
    /// 机器码：由本机硬件（物理有线、无线网卡地址，处理器数）算出，每次调用都相同。
    /// </summary>
    class MachineCode
    {
        public static string GetMachineCodeString()
        {
            // Sorting makes the result independent of adapter enumeration order; adding or
            // removing a matching adapter still changes it.
            string macs = string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet || n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                .Where(n => n.Description.IndexOf("Virtual", StringComparison.OrdinalIgnoreCase) < 0 && n.Description.IndexOf("VPN", StringComparison.OrdinalIgnoreCase) < 0)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(m => m.Length > 0)
                .OrderBy(m => m, StringComparer.Ordinal));
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(macs + "|" + Environment.ProcessorCount));
                return BitConverter.ToString(hash, 0, 8).Replace("-", "");
            }
        }
    }
}
