/*
 * Progress payload decoded from ApiResultDto.data; a Status of 9 is what callers treat as
 * finished.
 */
namespace DazzleUI2.Demo.ifly.dto
{
    class ProgressStatus
    {
        private int status;
        public string desc { get; set; }

        public int Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }
    }
}
