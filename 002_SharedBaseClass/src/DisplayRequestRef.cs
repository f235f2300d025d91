/*
 * Counts RequestActive calls so that each RequestRelease undoes exactly one of them. Releases
 * beyond the count are ignored rather than passed to the DisplayRequest. The lock keeps the count
 * and the request in step across threads.
 */
using System;
using Windows.System.Display;

namespace Shared.BaseClass
{
    public class DisplayRequestRef
    {
        private readonly object _lock;

        private DisplayRequest _displayRequest;
        private uint _ref;

        public DisplayRequestRef()
        {
            _displayRequest = new DisplayRequest();
            this._lock = new object();
        }
        public DisplayRequest DisplayRequest
        {
            get { return _displayRequest; }
            private set { _displayRequest = value; }
        }

        public void RequestActive()
        {
            try
            {
                lock (_lock)
                {
                    _displayRequest.RequestActive();
                    // The count goes up only after the request succeeds, so a request that throws
                    // leaves the count unchanged.
                    _ref++;
                }
            }
            catch (Exception)
            {
            }
        }

        public void RequestRelease()
        {
            try
            {
                lock (_lock)
                {
                    if (_ref == 0)
                    {
                        return;
                    }
                    // The count drops before the release, so it still drops if the release then
                    // throws and the exception is swallowed.
                    _ref--;
                    _displayRequest.RequestRelease();
                }
            }
            catch (Exception)
            {     
            }
        }
    }
}
