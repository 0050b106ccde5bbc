// Stand-in for iFly's iFlyDotNet speech recognizer, a wrapper of iFly's native, device-level
// engine that this project does not rebuild. Only the members the program names: the event
// argument types of its handlers.
using System;

namespace iFlyDotNet
{
    public class iFlyISR
    {
        public class DataArrivedEventArgs : EventArgs
        {
            public string result;
        }

        public class RecEpStatesEventArgs : EventArgs
        {
            public bool result;
        }
    }
}
