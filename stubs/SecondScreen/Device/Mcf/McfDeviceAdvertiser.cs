// Stand-in for the multi-control advertiser: no device asks to connect here.
using Quavilor.SecondScreen.Diagnostics;
using Windows.Foundation;

namespace Quavilor.SecondScreen.Device.Mcf
{
    public class McfDeviceAdvertiser : ISecondScreenDeviceAdvertiser
    {
        public event TypedEventHandler<ISecondScreenDeviceAdvertiser, ConnectionRequestReceivedEventArgs> ConnectionRequestReceived;

        public static McfDeviceAdvertiser Create() => new McfDeviceAdvertiser();

        public void Start() => Log.Write("(+)");

        public void Stop() => Log.Write("(+)");
    }
}
