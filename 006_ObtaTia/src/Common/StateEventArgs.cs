using System;
using System.Collections.Generic;

namespace ObtaTia.Common
{
    /// <summary>
    /// The navigation parameter and the state kept for a page (null on a new navigation).
    /// </summary>
    public class LoadStateEventArgs : EventArgs
    {
        public LoadStateEventArgs(object navigationParameter, Dictionary<string, object> pageState)
        {
            NavigationParameter = navigationParameter;
            PageState = pageState;
        }

        public object NavigationParameter { get; private set; }
        public Dictionary<string, object> PageState { get; private set; }
    }

    /// <summary>
    /// The empty dictionary a page fills with the state to keep.
    /// </summary>
    public class SaveStateEventArgs : EventArgs
    {
        public SaveStateEventArgs(Dictionary<string, object> pageState)
        {
            PageState = pageState;
        }

        public Dictionary<string, object> PageState { get; private set; }
    }
}
