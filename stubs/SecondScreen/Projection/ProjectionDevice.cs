// Stand-in for the Miracast and USB projection to the tablet: connects at once, and logs the rest.
using System;
using System.Collections.Generic;
using Quavilor.SecondScreen.Device;
using Quavilor.SecondScreen.Diagnostics;
using Quavilor.SecondScreen.Display;
using Quavilor.SecondScreenDesktop.AppService;

namespace Quavilor.SecondScreen.Projection
{
    public class ProjectionDevice
    {
        public static ProjectionDevice Current { get; } = new ProjectionDevice();

        public SecondScreenDesktopCallback DesktopCallback { get; set; }

        public ConnectionState SecondScreenState { get; private set; } = ConnectionState.Disconnected;

        public ConnectionState MultiControlState { get; set; }

        public bool SignedInStatus { get; set; }

        public string SelectedMcfDeviceId { get; private set; }

        public bool IsUsbConnected { get; private set; }

        public bool IsMobileHotspotOn => false;

        public event Action<string, SecondScreenConnectionType, List<DisplayMonitorInfo>> Connected;

        public event EventHandler Disconnected;

        public void StartSecondScreen(string id, string name, int deviceType, bool isExclusiveRun)
        {
            var connectionType = (SecondScreenConnectionType)deviceType;
            Log.Write($"id = {id}, name = {name}, type = {connectionType}, isExclusiveRun = {isExclusiveRun}");
            SecondScreenState = ConnectionState.Connected;
            IsUsbConnected = connectionType == SecondScreenConnectionType.Usb;
            Connected?.Invoke(id, connectionType, new List<DisplayMonitorInfo>());
            UpdateConnected();
        }

        public void Disconnect(bool isForced)
        {
            Log.Write($"isForced = {isForced}, state = {SecondScreenState}");
            if (SecondScreenState == ConnectionState.Disconnected)
            {
                return;
            }

            SecondScreenState = ConnectionState.Disconnected;
            IsUsbConnected = false;
            Disconnected?.Invoke(this, EventArgs.Empty);
            DesktopCallback.OnDisconnected();
        }

        public void ProcessLocalPcConnection(string mcfId, SecondScreenDevice device)
        {
            Log.Write("mcfId = " + mcfId);
            SelectedMcfDeviceId = mcfId;
            SecondScreenState = ConnectionState.Connecting;
            UpdateConnecting();
        }

        public void UpdateConnected() => DesktopCallback.OnConnected();

        public void UpdateConnecting() => DesktopCallback.OnConnecting();

        public void Init() => Log.Write("(+)");

        public void OnDisplaySettingsChanged() => Log.Write("(+)");

        public void StartMiracastDeviceWatcher() => Log.Write("(+)");

        public void StopMiracastDeviceWatcher() => Log.Write("(+)");

        public void StartMcfDiscovery() => Log.Write("(+)");

        public void StopMcfDiscovery() => Log.Write("(+)");

        public void UpdateUibcSettings() => Log.Write("(+)");

        public void UpdateLocalBluetoothLmpVersion() => Log.Write("(+)");

        public void RegisterUibcSettingWatcher(int intervalSecond) => Log.Write("intervalSecond = " + intervalSecond);

        public void DeregisterUibcSettingWatcher() => Log.Write("(+)");
    }
}
