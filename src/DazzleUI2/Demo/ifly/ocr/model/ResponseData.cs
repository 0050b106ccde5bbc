/*
 * Shape of the OCR reply envelope: code, desc, sid and the Data payload.
 */
namespace DazzleUI2.Demo.ifly.ocr.model
{
    class ResponseData
    {
        public int code { get; set; }
        public string desc { get; set; }
        public string sid { get; set; }
        public Data data { get; set; }
    }
}
