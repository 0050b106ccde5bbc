/*
 * Plain data holder of two settable string properties, type and endTime.
 */
namespace elteNia.model
{
    class Vip
    {
        public string type { get; set; }
        public string endTime { get; set; }
    }
}
