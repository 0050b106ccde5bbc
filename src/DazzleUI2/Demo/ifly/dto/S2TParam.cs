/*
 * Carries the user's transcription options into prepare, which turns each one into an optional
 * request field. The defaults are Mandarin, modal words kept, no speaker separation, no keywords
 * and no participles, and with these no optional field is added.
 */
namespace DazzleUI2.Demo.ifly.dto
{
    public class S2TParam
    {
        /// <summary>
        /// 选择的语种
        /// </summary>
        private string selectedLanguage = "中文普通话";
        /// <summary>
        /// Compared as text in prepare: "英文" sends language "en", and any other value sends
        /// nothing.
        /// </summary>
        public string SelectedLanguage
        {
            get
            {
                return selectedLanguage;
            }
            set
            {
                selectedLanguage = value;
            }
        }

        /// <summary>
        /// 是否保留语气词
        /// </summary>
        private bool retentiveModalWords=true;
        /// <summary>
        /// Setting this false also turns on has_participle in prepare, even when HasParticiple is
        /// false.
        /// </summary>
        public bool RetentiveModalWords
        {
            get
            {
                return retentiveModalWords;
            }
            set
            {
                retentiveModalWords = value;
            }
        }

        /// <summary>
        /// 是否区分说话人
        /// </summary>
        private bool distinguishSpeaker = false;
        public bool DistinguishSpeaker
        {
            get
            {
                return distinguishSpeaker;
            }
            set
            {
                distinguishSpeaker = value;
            }
        }

        /// <summary>
        /// A null, empty or whitespace-only value sends no keywords field.
        /// </summary>
        private string keywords=string.Empty;
        public string Keywords
        {
            get
            {
                return keywords;
            }
            set
            {
                keywords = value;
            }
        }

        /// <summary>
        /// Is ORed with !RetentiveModalWords in prepare, so it only adds the field when modal words
        /// are kept.
        /// </summary>
        private bool hasParticiple = false;
        public bool HasParticiple
        {
            get
            {
                return hasParticiple;
            }
            set
            {
                hasParticiple = value;
            }
        }
    }
}
