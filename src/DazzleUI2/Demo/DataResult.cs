/*
 * Holds one transcribed segment. Bg and Ed carry its begin and end times and Onebest its text,
 * which AudioFileTranslate.getResult fills from each detailed result; Speaker, Si and Nc are plain
 * backed fields. WordsResultList starts as an empty list, so readers get an empty list, not null,
 * until it is replaced.
 */
using System.Collections.Generic;

namespace DazzleUI2.Demo
{
    public class DataResult
    {
        private int bg;
        private int ed;
        private string onebest;
        private string speaker;
        private string nc;
        private string si;

        public int Bg
        {
            get { return bg; }
            set { bg = value; }
        }
        public int Ed
        {
            get { return ed; }
            set { ed = value; }
        }
        public string Onebest
        {
            get { return onebest; }
            set { onebest = value; }
        }
        public string Speaker
        {
            get { return speaker; }
            set { speaker = value; }
        }
        public string Si
        {
            get { return si; }
            set { si = value; }
        }
        public string Nc
        {
            get { return nc; }
            set { nc = value; }
        }

        internal List<Participle> WordsResultList 
        {

            get { return wordsResultList; }
            set { wordsResultList = value; }
        
        }
        private List<Participle> wordsResultList=new List<Participle>();

 
    }
}
