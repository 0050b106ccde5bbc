/*
 * Holds an account's usage and balance figures parsed from JSON; PersonPage reads
 * artificialSeconds as the remaining time.
 */
namespace DazzleUI2.Demo.Model
{
    class SysUserBill
    {
        public string userId { get; set; }

        public int machineSeconds { get; set; }
        public int seconds { get; set; }
        public int artificialSeconds { get; set; }
        public int words { get; set; }
        public int tryTimes { get; set; }

    }
}
