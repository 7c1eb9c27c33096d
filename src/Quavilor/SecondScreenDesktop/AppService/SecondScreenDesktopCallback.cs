using Quavilor.SecondScreen.AppService;

namespace Quavilor.SecondScreenDesktop.AppService
{
    /// <summary>
    /// Reports state to the companion app: each member sends its own name and its value over the
    /// app-service channel.
    /// </summary>
    public sealed class SecondScreenDesktopCallback
    {
        public static SecondScreenDesktopCallback Current { get; } = new SecondScreenDesktopCallback();

        public void OnMobileHotspotStateChanged(bool isOn) => Send(nameof(OnMobileHotspotStateChanged), isOn);

        public void OnConnected() => Send(nameof(OnConnected));

        public void OnConnecting() => Send(nameof(OnConnecting));

        public void OnDisconnected() => Send(nameof(OnDisconnected));

        public void OnTcpConnected() => Send(nameof(OnTcpConnected));

        public void OnTcpDisconnected() => Send(nameof(OnTcpDisconnected));

        public void OnMccStatusUpdated(bool isMcc) => Send(nameof(OnMccStatusUpdated), isMcc);

        public void OnLogsCollected() => Send(nameof(OnLogsCollected));

        public void OnMultiControlStatusChanged(int connectionState) => Send(nameof(OnMultiControlStatusChanged), connectionState);

        public void OnUsbDevicesChanged(string devices) => Send(nameof(OnUsbDevicesChanged), devices);

        private static void Send(string method, object value = null)
        {
            AppCommunication.Current.Send(method, value);
        }
    }
}
