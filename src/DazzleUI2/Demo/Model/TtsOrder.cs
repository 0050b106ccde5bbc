/*
 * Order reply parsed from JSON; only its id is read, when the order is paid.
 */
namespace DazzleUI2.Demo.Model
{
    class TtsOrder
    {
        public int id { get; set; }
    }
}
