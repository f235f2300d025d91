/*
 * Event argument types that carry a command parameter; the derived type adds a cancel flag.
 */
using System;

namespace Shared.MvvmHelper
{
    public class CommandEventArgs : EventArgs
    {
        public object Parameter { get; set; }
    }

    public class CancelCommandEventArgs : CommandEventArgs
    {
        public bool Cancel { get; set; }
    }
}
