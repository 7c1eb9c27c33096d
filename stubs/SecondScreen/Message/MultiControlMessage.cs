// Stand-in for the window message to the multi-control program: the message is only logged.
using Quavilor.SecondScreen.Diagnostics;
using Quavilor.SecondScreen.Projection;

namespace Quavilor.SecondScreen.Message
{
    public static class MultiControlMessage
    {
        public static void SendConnectionState(ConnectionState state, string mcfId) => Log.Write($"state = {state}, mcfId = {mcfId}");
    }
}
