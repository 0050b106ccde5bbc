/*
 * Pairs an St value with a result string, both freely settable.
 */
using Newtonsoft.Json.Linq;

namespace DazzleUI2.Demo.Model
{
    class Cn
    {
        public St st { get; set; }
        public string result { get; set; }

    }
}
