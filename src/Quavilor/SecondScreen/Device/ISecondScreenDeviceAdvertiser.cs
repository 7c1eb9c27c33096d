using Windows.Foundation;

namespace Quavilor.SecondScreen.Device
{
    public interface ISecondScreenDeviceAdvertiser
    {
        event TypedEventHandler<ISecondScreenDeviceAdvertiser, ConnectionRequestReceivedEventArgs> ConnectionRequestReceived;

        void Start();

        void Stop();
    }
}
