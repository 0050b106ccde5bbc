/*
 * Holds one audio file's length, name, path and status text as settable properties over private
 * fields, with no checks and defaults of null strings and a zero TimeSpan.
 */
using DazzleUI2.Demo.util;
using System;

namespace WpfSplit
{
    class WaveFileInfo
    {
        private TimeSpan len;
        private string name;
        private string path;
        private string status;

        public TimeSpan Len
        {
            get { return len; }
            set { len = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public string Status
        {
            get { return status; }
            set { status = value; }
        }
    }
}
