// Stand-in for the TCP link to the tablet: no tablet connects here, so each call is only logged.
using System;
using System.Threading.Tasks;
using Quavilor.SecondScreen.Diagnostics;
using Quavilor.SecondScreen.Input;
using Quavilor.SecondScreenDesktop.AppService;

namespace Quavilor.SecondScreen
{
    public class ScreenSaver
    {
        public static ScreenSaver Current { get; } = new ScreenSaver();

        public SecondScreenDesktopCallback DesktopCallback { get; set; }

        public bool IsTcpConnected => false;

        public bool IsMcc => false;

        public int CurrentDisplayOrientation => 0;

        public event EventHandler<bool> ScreenSaverStarted;

        public event EventHandler<bool> ScreenSaverStopping;

        public Task ListenTcp()
        {
            Log.Write("(+)");
            return Task.CompletedTask;
        }

        public Task StopListenTcpAsync()
        {
            Log.Write("(+)");
            return Task.CompletedTask;
        }

        public void AllowScreenOff() => Log.Write("(+)");

        public void PreventScreenOff() => Log.Write("(+)");

        public void SendCursor(MouseCursorType cursorType) => Log.Write("cursorType = " + cursorType);

        public void EnableAutoRotation() => Log.Write("(+)");

        public void DisableAutoRotation() => Log.Write("(+)");

        public void NotifyRotationDegree(int degree) => Log.Write("degree = " + degree);

        public void StopToastNotificationTimer() => Log.Write("(+)");

        public void DisconnectTabletWiFi() => Log.Write("(+)");
    }
}
