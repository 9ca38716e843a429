// Stand-in for the Windows display API: Windows.System.Display.DisplayRequest.
// Each active request is counted in [host] displayrequest of the state file.
using System;
using WindowsStub;

namespace Windows.System.Display
{
    public sealed class DisplayRequest
    {
        private int active;

        public void RequestActive()
        {
            lock (StateFile.Lock)
            {
                active++;
                StateFile.AddDisplayRequests(1);
            }
        }

        public void RequestRelease()
        {
            lock (StateFile.Lock)
            {
                if (active == 0)
                    throw new InvalidOperationException("This DisplayRequest has no active request to release.");
                active--;
                StateFile.AddDisplayRequests(-1);
            }
        }
    }
}
