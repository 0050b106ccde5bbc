/*
 * Four AAC payload framings, implicitly numbered 0 (RawData) to 3 (LoasLatm).
 */
namespace DazzleUI2.Demo.pages.MediaFoundationEncode
{
    enum AacPayloadType
    {
        RawData,
        Adts,
        Adif,
        LoasLatm
    }
}
