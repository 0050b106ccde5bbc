using Newtonsoft.Json.Linq;
using DazzleUI2.Demo.pages.JSZX;

namespace DazzleUI2.Demo.Model
{
    /// <summary>
    /// Plain data holder with no change notification or validation.
    /// </summary>
    class Cn
    {
        public St st { get; set; }
        public string result { get; set; }

    }
}
