using System;

namespace Quavilor.SecondScreen.Device
{
    public class ConnectionRequestReceivedEventArgs : EventArgs
    {
        public string McfId { get; init; }

        public SecondScreenDevice Device { get; init; }
    }
}
