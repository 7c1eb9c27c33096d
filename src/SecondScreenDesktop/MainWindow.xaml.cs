/*
 * A hidden WPF window that coordinates a desktop-side helper with a companion app and nearby
 * devices. OnInitialized wires everything up: a TCP listener on ScreenSaver, an app-service
 * channel, projection and session events, a window-procedure hook, settings-change notifications,
 * and the MCF advertiser. Later events either rebuild or tear down that state: display power,
 * session switches, Bluetooth changes found by debouncing WM_DEVICECHANGE, and settings keys
 * arriving through ApplicationData.DataChanged. SignedInStatus and IsUsbEnabled are cached from
 * SecondScreenSettings and refreshed only by Current_DataChanged, and every MCF and USB path
 * checks them. An incoming connection request turns on Wi-Fi, hands off to ProjectionDevice and
 * shows a popup, which closes when ProjectionDevice reports Connected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Quavilor.SecondScreen.AppService;
using Quavilor.SecondScreen.Device;
using Quavilor.SecondScreen.Device.Mcf;
using Quavilor.SecondScreen.Diagnostics;
using Quavilor.SecondScreen.Display;
using Quavilor.SecondScreen.Projection;
using Quavilor.SecondScreen.Data;
using Quavilor.SecondScreen.Input;
using Quavilor.SecondScreen.Message;
using Quavilor.SecondScreen.MCF;
using Quavilor.SecondScreen.Settings;
using Quavilor.SecondScreen.Usb;
using Windows.ApplicationModel.AppService;
using Windows.Devices.Radios;
using Microsoft.Win32;
using Quavilor.SecondScreenDesktop;
using Quavilor.SecondScreenDesktop.AppService;
using Quavilor.SecondScreen.Analytics;
using Quavilor.SecondScreen.Network.WiFi;
using Windows.UI.Notifications;
using Quavilor.SecondScreen;

namespace SecondScreenDesktop
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// RestartAppService looks up running processes by this name and reconnects the channel
        /// only if at least one is found.
        /// </summary>
        private const String SecondScreenProcessName = "SecondScreen";
        /// <summary>
        /// Passed with the service name to AppCommunication.CreateChannel to identify the app that
        /// hosts the app service.
        /// </summary>
        private const String SecondScreenPackageName = "QUAVILORELECTRONICSCoLtd.SecondScreen_wyx1vj98g3asy";

        /// <summary>
        /// Custom window message handled in WndProc: wParam carries a ConnectionState value and
        /// lParam an MCF id as an integer, with 0 meaning no specific id.
        /// </summary>
        private const int WM_SECONDSCREEN = 0x058B;
        /// <summary>
        /// Standard WM_DEVICECHANGE event types read from wParam; either one starts the debounce
        /// timer and all others are ignored.
        /// </summary>
        private const int DBT_DEVNODES_CHANGED = 0x0007;
        private const int DBT_DEVICEARRIVAL = 0x8000;

        private AppCommunication appCommunication;
        private ISecondScreenDeviceAdvertiser mcfDeviceAdvertiser;
        private ISecondScreenDeviceWatcher localPcDeviceWatcher;
        private ISecondScreenDeviceWatcher lastConnectedDeviceWatcher;
        private Radio bluetoothRadio;
        /// <summary>
        /// Holds at most one pending debounce timer; StartDeviceChangedTimer discards any earlier
        /// one before creating a new timer.
        /// </summary>
        private DispatcherTimer deviceChangedTimer;
        /// <summary>
        /// Set when USB is disabled while a USB projection is still connected, so
        /// SecondScreenUsb.CloseUsb is deferred to Current_Disconnected instead of cutting the live
        /// session.
        /// </summary>
        private bool needToCloseUsbWhenDisconnected;
        private MouseCursorListener mouseCursorListener;

        public String CurrentMcfId { get; private set; }
        public SecondScreenDevice CurrentDevice { get; private set; }
        public Window ConnectingPopup { get; private set; }

        /// <summary>
        /// Read from settings once at construction; only the "IsUsbEnabled" branch of
        /// Current_DataChanged refreshes it.
        /// </summary>
        public bool IsUsbEnabled { get; private set; } = SecondScreenSettings.IsUsbEnabled;

        public bool SignedInStatus { get; private set; } = SecondScreenSettings.SignedInStatus;

        /// <summary>
        /// Last observed Bluetooth state; the timer tick compares against it so
        /// OnBluetoothRadioChanged runs only on an actual on/off transition.
        /// </summary>
        public bool IsBluetoothOn { get; private set; }

        /// <summary>
        /// MTP device count from the previous UpdateConfigFile scan; it starts at 0, so the first
        /// scan that finds any device uploads the config file.
        /// </summary>
        public int CurrentMtpDeviceCount { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// async void, so the awaits let the dispatcher run other work between steps. The order
        /// matters: ListenTcp completes first, CreateAppService must precede ConnectAppService, and
        /// AddHook comes after the projection and session handlers are attached.
        /// </summary>
        protected override async void OnInitialized(EventArgs e)
        {
            Log.Write("(+)");

            // The window stays invisible for its whole life; AddHook later forces an HWND with
            // EnsureHandle, so messages still arrive without the window being shown.
            Hide();

            base.OnInitialized(e);

            ScreenSaver.Current.ScreenSaverStarted += Current_ScreenSaverStarted;
            ScreenSaver.Current.ScreenSaverStopping += Current_ScreenSaverStopping;

            await ScreenSaver.Current.ListenTcp();

            CreateAppService();
            await ConnectAppService();

            ProjectionDevice.Current.Init();
            ProjectionDevice.Current.Connected += Current_Connected;
            ProjectionDevice.Current.Disconnected += Current_Disconnected;

            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;

            SecondScreenDesktopHost.Current.UpdateCurrentStatus();

            IsBluetoothOn = Quavilor.SecondScreenDesktop.Radios.BluetoothRadio.IsBluetoothOn();

            AddHook();

            // A failure to subscribe to roaming-data changes is only logged, so startup continues
            // without settings-driven updates.
            try
            {
                Windows.Storage.ApplicationData.Current.DataChanged += Current_DataChanged;
            }
            catch (Exception ex)
            {
                Log.Write("Exception : " + ex.Message);
            }

            DisplayStateNotification.DisplayStateChanged += DisplayStateNotification_DisplayStateChanged;
            WiFiInterface.Current.WiFiRadioStateChanged += Current_WiFiRadioStateChanged;

            SecondScreenAnalytics.Initialize();

            if (IsUsbEnabled)
            {
                UpdateConfigFile();
            }

            // The same comparison RestartAppService uses: the wallpaper event is registered only
            // when the last recorded launch is newer than the last recorded suspend.
            if (SecondScreenSettings.LaunchTicks > SecondScreenSettings.SuspendingTicks)
            {
                WallpaperService.Current.RegisterWallpaperSettingsChangedEvent();
            }

            // This is a no-op for signed-out users; it runs again when SignedInStatus later
            // becomes true.
            InitializeMcf();
        }

        private void DisplayStateNotification_DisplayStateChanged(object sender, bool isDisplayOn)
        {
            Log.Write("(+) isDisplayOn = " + isDisplayOn);

            HandleDisplayStateChanged(isDisplayOn);
        }

        /// <summary>
        /// Display on rebuilds the app-service channel and MCF. Display off tears things down in
        /// the reverse order: MCF first, then USB (only when enabled), then the channel.
        /// </summary>
        internal void HandleDisplayStateChanged(bool isDisplayOn)
        {
            if (isDisplayOn)
            {
                RestartAppService();
                InitializeMcf();
            }
            else
            {
                DeinitializeMcf();

                if (IsUsbEnabled)
                {
                    SecondScreenUsb.CloseUsb();
                }

                appCommunication?.StopAppService();
            }
        }

        /// <summary>
        /// async void with its own try/catch, so failures are logged rather than raised. It
        /// reconnects only when a matching process exists and LaunchTicks is greater than
        /// SuspendingTicks.
        /// </summary>
        private async void RestartAppService()
        {
            Log.Write("(+)");

            try
            {
                var processes = Process.GetProcessesByName(SecondScreenProcessName);

                if (processes == null)
                {
                    return;
                }

                if (!processes.Any())
                {
                    return;
                }

                if (SecondScreenSettings.LaunchTicks <= SecondScreenSettings.SuspendingTicks)
                {
                    return;
                }

                Log.Write("Second Screen is running.");

                await ConnectAppService();
            }
            catch (Exception ex)
            {
                Log.Write("Exception : " + ex.Message);
            }
        }

        /// <summary>
        /// The advertiser starts only after McfManager.Initialize has completed, because the await
        /// keeps that order.
        /// </summary>
        private async void InitializeMcf()
        {
            if (!SignedInStatus)
            {
                return;
            }

            await McfManager.Current.Initialize();
            StartMcfAdvertiser();
        }

        private void DeinitializeMcf()
        {
            // Teardown is skipped only when the user is signed out and the manager is also
            // uninitialized. After signing out of an initialized session, SignedInStatus is false
            // but IsInitialized is true, so deinitialization still runs.
            if (!SignedInStatus && !McfManager.Current.IsInitialized)
            {
                return;
            }

            StopMcfAdvertiser();
            McfManager.Current.Deinitialize();
        }

        private void AddHook()
        {
            Log.Write("(+)");

            try
            {
                var windowInteropHelper = new WindowInteropHelper(this);
                // EnsureHandle creates the native handle even though the window was hidden before
                // it was ever shown; without it HwndSource would have no window to hook.
                var hwndSource = HwndSource.FromHwnd(windowInteropHelper.EnsureHandle());
                Log.Write("AddHook");
                hwndSource.AddHook(WndProc);
            }
            catch (Exception ex)
            {
                Log.Write("Exception : " + ex.Message);
            }
        }

        /// <summary>
        /// It always returns IntPtr.Zero and never sets handled, so WPF and any other hooks still
        /// process every message, including the two acted on here.
        /// </summary>
        internal IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SECONDSCREEN)
            {
                Log.Write($"WM_SECONDSCREEN - wParam = {wParam.ToInt32()}, lParam = {lParam.ToInt32()}");
                OnMultiControlStateChanged(wParam, lParam);
            }
            else if (msg == WindowMessage.WM_DEVICECHANGE)
            {
                OnDeviceChanged(wParam, lParam);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// For ActiveConnected, lParam 0 is answered with the current state and the selected id. An
        /// id equal to the selected one gets the current state, and any other id gets
        /// InactiveConnected. For example, with selected id "5" and lParam 7, the reply is
        /// InactiveConnected for "7". Other states are stored and forwarded only for the selected
        /// id. Ids are compared as decimal strings.
        /// </summary>
        private void OnMultiControlStateChanged(IntPtr wParam, IntPtr lParam)
        {
            var connectionState = (ConnectionState)(wParam.ToInt32());
            var mcfId = lParam.ToInt32().ToString();
            if (connectionState == ConnectionState.ActiveConnected)
            {
                if (lParam.ToInt32() == 0)
                {
                    MultiControlMessage.SendConnectionState(ProjectionDevice.Current.SecondScreenState, ProjectionDevice.Current.SelectedMcfDeviceId);
                }
                else if (mcfId == ProjectionDevice.Current.SelectedMcfDeviceId)
                {
                    MultiControlMessage.SendConnectionState(ProjectionDevice.Current.SecondScreenState, mcfId);
                }
                else
                {
                    MultiControlMessage.SendConnectionState(ConnectionState.InactiveConnected, mcfId);
                }
            }
            else
            {
                if (mcfId != ProjectionDevice.Current.SelectedMcfDeviceId)
                {
                    return;
                }

                ProjectionDevice.Current.MultiControlState = connectionState;
                SecondScreenDesktopCallback.Current.OnMultiControlStatusChanged((int)connectionState);
            }
        }

        private void OnDeviceChanged(IntPtr wParam, IntPtr lParam)
        {
            var eventType = wParam.ToInt32();

            Log.Write($"WM_DEVICECHANGE = 0x{eventType.ToString("X4")}, IsUsbEnabled = {IsUsbEnabled}");

            // Both inner branches start the same timer, so it runs when USB is enabled or the user
            // is signed in, and is skipped only when neither holds.
            if (eventType == DBT_DEVNODES_CHANGED || eventType == DBT_DEVICEARRIVAL)
            {
                if (IsUsbEnabled)
                {
                    StartDeviceChangedTimer();
                }
                else if (SignedInStatus)
                {
                    StartDeviceChangedTimer();
                }
            }
        }

        /// <summary>
        /// Debounces bursts of device notifications: each call restarts a 200 ms wait, so five
        /// events 50 ms apart lead to a single tick about 200 ms after the last one.
        /// </summary>
        private void StartDeviceChangedTimer()
        {
            if (deviceChangedTimer != null)
            {
                deviceChangedTimer.Stop();
                deviceChangedTimer = null;
            }

            deviceChangedTimer = new DispatcherTimer();
            deviceChangedTimer.Interval = TimeSpan.FromMilliseconds(200);
            deviceChangedTimer.Tick += (_, __) =>
            {
                Log.Write("Time out");
                // Stopping and clearing the field first makes the timer one-shot and lets the next
                // device event create a fresh one.
                deviceChangedTimer.Stop();
                deviceChangedTimer = null;

                if (IsUsbEnabled)
                {
                    UpdateConfigFile();
                }

                // USB refresh above runs for any user, but Bluetooth polling, and the MCF init or
                // teardown it triggers, runs only for signed-in users.
                if (!SignedInStatus)
                {
                    return;
                }

                var isOn = Quavilor.SecondScreenDesktop.Radios.BluetoothRadio.IsBluetoothOn();

                if (isOn != IsBluetoothOn)
                {
                    IsBluetoothOn = isOn;
                    OnBluetoothRadioChanged(isOn);
                }
            };

            deviceChangedTimer.Start();
        }

        /// <summary>
        /// Runs synchronously on the UI thread through Dispatcher.Invoke. It uploads only when the
        /// device count grows and notifies when the count changes or forceUpdate is set. Going from
        /// 1 to 2 devices uploads and notifies, from 2 to 1 only notifies, and from 1 to 1 with
        /// forceUpdate only notifies.
        /// </summary>
        private void UpdateConfigFile(bool forceUpdate = false)
        {
            Log.Write("(+)");

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                var usbMtp = new UsbMtp();
                var devices = usbMtp.GetUsbDevices();

                if (devices.Count > CurrentMtpDeviceCount)
                {
                    usbMtp.UploadConfigFile(IsUsbEnabled);
                }

                if (devices.Count != CurrentMtpDeviceCount || forceUpdate)
                {
                    SecondScreenDesktopCallback.Current.OnUsbDevicesChanged(JsonDataSerializer.Serialize(devices));
                }
                // Stored after both comparisons, so the next scan is compared against this one.
                CurrentMtpDeviceCount = devices.Count;
            }));
        }

        private void Current_WiFiRadioStateChanged(object sender, bool isOn)
        {
            Log.Write("(+) isOn = " + isOn);

            // Like InitializeMcf, the advertiser starts only for signed-in users.
            if (isOn && SignedInStatus)
            {
                StartMcfAdvertiser();
            }
        }

        /// <summary>
        /// Turning Bluetooth on still goes through InitializeMcf's sign-in check; turning it off
        /// always attempts DeinitializeMcf.
        /// </summary>
        private void OnBluetoothRadioChanged(bool isOn)
        {
            Log.Write("(+) isOn = " + isOn);

            if (isOn)
            {
                InitializeMcf();
            }
            else
            {
                DeinitializeMcf();
            }
        }

        /// <summary>
        /// Marshals to the UI thread. The screen-off prevention depends on the OS-version check,
        /// while the cursor listener starts only for PC-link sessions.
        /// </summary>
        private void Current_ScreenSaverStarted(object sender, bool isPcLink)
        {
            Log.Write("(+)");
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                PreventScreenOff();

                if (isPcLink)
                {
                    StartMouseCursorListener();
                }
            }));
        }

        internal void PreventScreenOff()
        {
            if (IsAllowScreenOffSupportedOsVersion())
            {
                ScreenSaver.Current.PreventScreenOff();
            }
        }

        /// <summary>
        /// Stopping always stops the cursor listener whatever isPcLink is; StopMouseCursorListener
        /// does nothing if none was started.
        /// </summary>
        private void Current_ScreenSaverStopping(object sender, bool isPcLink)
        {
            Log.Write("(+)");

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                AllowScreenOff();
                StopMouseCursorListener();
            }));
        }

        internal void AllowScreenOff()
        {
            if (IsAllowScreenOffSupportedOsVersion())
            {
                ScreenSaver.Current.AllowScreenOff();
            }
        }

        /// <summary>
        /// Parses DeviceFamilyVersion as a packed 64-bit value, laid out as in IsWindows10, and
        /// uses a strict greater-than, so a version exactly equal to the constant returns false.
        /// </summary>
        private bool IsAllowScreenOffSupportedOsVersion()
        {
            var current = ulong.Parse(Windows.System.Profile.AnalyticsInfo.VersionInfo.DeviceFamilyVersion);
            var supported = 0x000A0000585D0000;
            Log.Write($"currentVersion = {current}, supportedVersion = {supported}");

            if (current > (ulong)supported)
            {
                return true;
            }

            return false;
        }

        private void StartMouseCursorListener()
        {
            Log.Write("(+)");

            mouseCursorListener = new MouseCursorListener();
            mouseCursorListener.MouseCursorChanged += MouseCursorListener_MouseCursorChanged;
            mouseCursorListener.Start();
        }

        private void StopMouseCursorListener()
        {
            Log.Write("(+)");

            // The null check lets this run even when no listener was started, because
            // Current_ScreenSaverStopping calls it unconditionally.
            if (mouseCursorListener != null)
            {
                mouseCursorListener.MouseCursorChanged -= MouseCursorListener_MouseCursorChanged;
                mouseCursorListener.Stop();
                mouseCursorListener = null;
            }
        }

        private void MouseCursorListener_MouseCursorChanged(object sender, MouseCursorType cursorType)
        {
            Log.Write("(+)");

            ScreenSaver.Current.SendCursor(cursorType);
        }

        /// <summary>
        /// The session-switch handler is detached first so a switch during shutdown cannot restart
        /// services. The TCP listener is stopped and awaited before the app-service channel closes.
        /// </summary>
        protected override async void OnClosed(EventArgs e)
        {
            Log.Write("(+)");

            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            await ScreenSaver.Current.StopListenTcpAsync();
            appCommunication?.StopAppService();

            base.OnClosed(e);
        }

        /// <summary>
        /// async void. ConsoleConnect rebuilds the channel, TCP listener and advertiser in that
        /// order, ConsoleDisconnect stops the listener and channel, unlock only restarts the
        /// advertiser, and every other reason is ignored.
        /// </summary>
        internal async void SystemEvents_SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            Log.Write("(+) Reason = " + e.Reason);

            switch (e.Reason)
            {
                case SessionSwitchReason.ConsoleConnect:
                    await ConnectAppService();
                    await ScreenSaver.Current.ListenTcp();
                    StartMcfAdvertiser();
                    break;
                case SessionSwitchReason.ConsoleDisconnect:
                    await ScreenSaver.Current.StopListenTcpAsync();
                    appCommunication?.StopAppService();
                    break;
                case SessionSwitchReason.SessionUnlock:
                    StartMcfAdvertiser();
                    break;
            }
        }

        /// <summary>
        /// Callbacks and handlers are attached before ConnectAppService runs, so the host instance
        /// and desktop callback are in place from the first connection.
        /// </summary>
        private void CreateAppService()
        {
            Log.Write("(+)");

            appCommunication = AppCommunication.CreateChannel("quavilor.secondscreendesktop", SecondScreenPackageName);
            appCommunication.AddCallbackInstance(SecondScreenDesktopHost.Current);

            ScreenSaver.Current.DesktopCallback = SecondScreenDesktopCallback.Current;
            ProjectionDevice.Current.DesktopCallback = SecondScreenDesktopCallback.Current;
            NearbyDevicesService.Current.DesktopCallback = SecondScreenDesktopCallback.Current;
            WallpaperService.Current.DesktopCallback = SecondScreenDesktopCallback.Current;
            appCommunication.CommunicationFailed += AppCommunication_CommunicationFailed;
            appCommunication.ChannelClosed += AppCommunication_ChannelClosed;
        }

        private async Task ConnectAppService()
        {
            // A channel that already reports Success is left alone, which makes repeated calls
            // from launch, unlock and display-on harmless.
            if (appCommunication?.AppServiceStatus == AppServiceResponseStatus.Success)
            {
                return;
            }
            await appCommunication?.ConnectAppServiceAsync();
        }

        internal void AppCommunication_CommunicationFailed(object sender, EventArgs e)
        {
            Log.Write("(+)");
        }

        internal void AppCommunication_ChannelClosed(object sender, AppServiceClosedEventArgs e)
        {
            Log.Write("(+)");
        }

        /// <summary>
        /// The key comes from SecondScreenSettings.DataChangedKey or from args cast to string; the
        /// first match in this fixed order wins. If DataChangedKey is "LaunchTicks" while args is
        /// "SignedInStatus", only ProcessAppLaunch runs.
        /// </summary>
        internal void Current_DataChanged(Windows.Storage.ApplicationData sender, object args)
        {
            Log.Write("(+) DataChangedKey = " + SecondScreenSettings.DataChangedKey + ", arg = " + (string)args);

            try
            {
                if (SecondScreenSettings.DataChangedKey == "LaunchTicks"
                    || (string)args == "LaunchTicks")
                {
                    ProcessAppLaunch();
                }
                else if (SecondScreenSettings.DataChangedKey == "SuspendingTicks"
                    || (string)args == "SuspendingTicks")
                {
                    ProcessAppSuspending();
                }
                else if (SecondScreenSettings.DataChangedKey == "IsRotationEnabled"
                    || (string)args == "IsRotationEnabled")
                {
                    ProcessRotationEnabled();
                }
                else if (SecondScreenSettings.DataChangedKey == "ToastNotificationArgument"
                    || (string)args == "ToastNotificationArgument")
                {
                    ProcessToastNotification();
                }
                else if (SecondScreenSettings.DataChangedKey == "SignedInStatus"
                    || (string)args == "SignedInStatus")
                {
                    // The local copy and ProjectionDevice's copy are both updated before MCF
                    // changes, so InitializeMcf and DeinitializeMcf see the new value.
                    SignedInStatus = SecondScreenSettings.SignedInStatus;
                    ProjectionDevice.Current.SignedInStatus = SignedInStatus;

                    if (SignedInStatus)
                    {
                        InitializeMcf();
                    }
                    else
                    {
                        DeinitializeMcf();
                    }
                }
                else if (SecondScreenSettings.DataChangedKey == "IsUsbEnabled"
                    || (string)args == "IsUsbEnabled")
                {
                    // The new flag is applied first so UpdateConfigFile uploads with it. Enabling
                    // clears any deferred close and copies the driver, disabling during a USB
                    // connection defers the close to Current_Disconnected, and otherwise USB
                    // closes at once.
                    IsUsbEnabled = SecondScreenSettings.IsUsbEnabled;

                    UpdateConfigFile();

                    if (IsUsbEnabled)
                    {
                        needToCloseUsbWhenDisconnected = false;
                        new UsbDriverInstaller().CopyUsbDriver();
                    }
                    else if (ProjectionDevice.Current.IsUsbConnected)
                    {
                        needToCloseUsbWhenDisconnected = true;
                    }
                    else
                    {
                        SecondScreenUsb.CloseUsb();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write("Exception : " + ex.Message);
            }
        }

        /// <summary>
        /// forceUpdate makes UpdateConfigFile send the device list to the newly launched app even
        /// if the MTP count has not changed since the last scan.
        /// </summary>
        private async void ProcessAppLaunch()
        {
            Log.Write("(+)");

            await ConnectAppService();
            WallpaperService.Current.RegisterWallpaperSettingsChangedEvent();

            if (IsUsbEnabled)
            {
                UpdateConfigFile(forceUpdate: true);
            }
        }

        /// <summary>
        /// Stops the watcher, discovery, channel and wallpaper event the companion app uses while
        /// launched; ProcessAppLaunch reconnects the channel and re-registers the wallpaper event.
        /// </summary>
        private void ProcessAppSuspending()
        {
            Log.Write("(+)");

            ProjectionDevice.Current.DeregisterUibcSettingWatcher();
            ProjectionDevice.Current.StopMcfDiscovery();
            appCommunication?.StopAppService();
            WallpaperService.Current.DeregisterWallpaperSettingsChangedEvent();
        }

        /// <summary>
        /// Nothing happens without a TCP connection. Enabling rotation also pushes the current
        /// orientation so the remote side starts from the right angle.
        /// </summary>
        private void ProcessRotationEnabled()
        {
            if (!ScreenSaver.Current.IsTcpConnected)
            {
                return;
            }

            if (SecondScreenSettings.IsRotationEnabled)
            {
                ScreenSaver.Current.EnableAutoRotation();
                ScreenSaver.Current.NotifyRotationDegree(ScreenSaver.Current.CurrentDisplayOrientation);
            }
            else
            {
                ScreenSaver.Current.DisableAutoRotation();
            }
        }

        private void ProcessToastNotification()
        {
            // Only this one argument value is acted on; any other toast argument is ignored.
            if (SecondScreenSettings.ToastNotificationArgument == "disconnectTabletWiFi")
            {
                DisconnectTabletWiFi();
            }
        }

        private void DisconnectTabletWiFi()
        {
            ScreenSaver.Current.StopToastNotificationTimer();
            ScreenSaver.Current.DisconnectTabletWiFi();
            SecondScreenDesktopCallback.Current.OnMccStatusUpdated(false);
            // Clears the whole toast history of this app, not only the notification that carried
            // the argument.
            ToastNotificationManager.History.Clear();
        }

        /// <summary>
        /// Stopping first keeps at most one advertiser alive. Removing the handler before adding it
        /// keeps the handler attached only once.
        /// </summary>
        public void StartMcfAdvertiser()
        {
            Log.Write("(+)");

            StopMcfAdvertiser();

            mcfDeviceAdvertiser = McfDeviceAdvertiser.Create();
            mcfDeviceAdvertiser.ConnectionRequestReceived -= McfDeviceAdvertiser_ConnectionRequestReceived;
            mcfDeviceAdvertiser.ConnectionRequestReceived += McfDeviceAdvertiser_ConnectionRequestReceived;
            mcfDeviceAdvertiser.Start();
        }

        public void StopMcfAdvertiser()
        {
            Log.Write("(+)");

            // The null guard makes repeated stops, and stops before any start, harmless.
            if (mcfDeviceAdvertiser == null)
            {
                return;
            }

            mcfDeviceAdvertiser.ConnectionRequestReceived -= McfDeviceAdvertiser_ConnectionRequestReceived;
            mcfDeviceAdvertiser.Stop();
            mcfDeviceAdvertiser = null;
        }

        /// <summary>
        /// Builds below 22000 get the update popup and the request is dropped. Otherwise it records
        /// the id and device, asks for radio access, turns on Wi-Fi only if access is Allowed, and
        /// continues with the connection even when access is denied.
        /// </summary>
        internal async void McfDeviceAdvertiser_ConnectionRequestReceived(ISecondScreenDeviceAdvertiser sender, ConnectionRequestReceivedEventArgs args)
        {
            Log.Write("(+)");

            if (IsWindows10())
            {
                ShowUpdateWindows11Popup();
                return;
            }

            CurrentMcfId = args.McfId;
            CurrentDevice = args.Device;

            var status = await Radio.RequestAccessAsync();
            if (status == RadioAccessStatus.Allowed)
            {
                if (!WiFiInterface.Current.IsWiFiOn())
                {
                    WiFiInterface.Current.TurnOnWiFi();
                }
            }

            ProjectionDevice.Current.ProcessLocalPcConnection(CurrentMcfId, CurrentDevice);
            ShowLocalPcConnectingPopup();
        }

        private bool IsWindows10()
        {
            // DeviceFamilyVersion packs four 16-bit fields, from high to low: major, minor, build,
            // revision. For example, (10<<48)|(0<<32)|(22000<<16)|1 formats as "10.0.22000.1".
            var version = ulong.Parse(Windows.System.Profile.AnalyticsInfo.VersionInfo.DeviceFamilyVersion);
            var osVersion = $"{(version & 0xFFFF000000000000L) >> 48}.{(version & 0x0000FFFF00000000L) >> 32}.{(version & 0x00000000FFFF0000L) >> 16}.{version & 0x000000000000FFFFL}";
            Log.Write("OS Version : " + osVersion);
            // The build is the third 16-bit field; with build 22000 the check below fails and the
            // method returns false.
            var build = (ulong.Parse(Windows.System.Profile.AnalyticsInfo.VersionInfo.DeviceFamilyVersion) & 0x00000000FFFF0000L) >> 16;
            Log.Write("build = " + build);
            if (build < 22000)
            {
                //Windows 10
                return true;
            }

            return false;
        }

        private void ShowUpdateWindows11Popup()
        {
            Log.Write("(+)");

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                var popup = new UpdateWindows11Popup();
                popup.Show();
            }));
        }

        private void ShowLocalPcConnectingPopup()
        {
            Log.Write("(+)");

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The popup is kept in ConnectingPopup so Current_Connected can close it when
                // ProjectionDevice reports the connection.
                ConnectingPopup = new LocalPcConnectingPopup();
                ConnectingPopup.Show();
            }));
        }

        /// <summary>
        /// Any Connected event closes the popup regardless of id, connection type or displays; the
        /// null-conditional covers connections made without a popup ever being shown.
        /// </summary>
        private void Current_Connected(string id, SecondScreenConnectionType connectionType, List<DisplayMonitorInfo> displays)
        {
            Log.Write("(+)");

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                ConnectingPopup?.Close();
            }));
        }

        private void Current_Disconnected(object sender, EventArgs e)
        {
            Log.Write("(+) needToCloseUsbWhenDisconnected = " + needToCloseUsbWhenDisconnected);

            // Resetting the flag before closing makes the deferred close run once, for the first
            // disconnect after USB was disabled mid-session.
            if (needToCloseUsbWhenDisconnected)
            {
                needToCloseUsbWhenDisconnected = false;
                SecondScreenUsb.CloseUsb();
            }
        }
    }
}
