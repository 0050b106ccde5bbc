/*
 * Holds an encoder's display name, Guid and file extension; setters raise no change notifications.
 */
using System;
using DazzleUI2.Demo.pages.ViewModel;

namespace DazzleUI2.Demo.pages.MediaFoundationEncode
{
    class EncoderViewModel : ViewModelBase
    {
        public string Name { get; set; }
        public Guid Guid { get; set; }
        public string Extension { get; set; }
    }
}
