/*
 * Produces the slice IDs sent with each upload, counting in base 26 over a to z.
 */
using System.Linq;

namespace DazzleUI2.Demo.ifly.util
{
    /// <summary>
    /// 分片ID生成器
    /// </summary>
    class SliceIdGenerator
    {
        /// <summary>
        /// '`' comes just before 'a', so the first call returns "aaaaaaaaaa".
        /// </summary>
        private static string INIT_STR = "aaaaaaaaa`";

        private int length;

        private char[] ch;

        public SliceIdGenerator()
        {
            length = INIT_STR.Length;
            ch = INIT_STR.ToArray<char>();
        }

        /// <summary>
        /// 生成下一个分片ID
        /// </summary>
        /// <returns></returns>
        public string getNextSliceId()
        {
            // Increments from the last character. A 'z' becomes 'a' and carries left. Example:
            // "aaaaaaaaaz" becomes "aaaaaaaaba".
            for (int i = 0, j = length - 1; i < length && j >= 0; j--, i++)
            {
                if (ch[j] != 'z')
                {
                    ch[j]++;
                    break;
                }
                else ch[j] = 'a';
            }
            return new string(ch);
        }
    }

}
