// Stand-in for IKVM's java.lang.StringBuffer (IKVM is not served by any registry here):
// only the members the program calls, over a StringBuilder.
using System.Text;

namespace java.lang
{
    public class StringBuffer
    {
        private readonly StringBuilder builder = new StringBuilder();

        public StringBuffer append(string str)
        {
            builder.Append(str);
            return this;
        }

        public string toString()
        {
            return builder.ToString();
        }
    }
}
