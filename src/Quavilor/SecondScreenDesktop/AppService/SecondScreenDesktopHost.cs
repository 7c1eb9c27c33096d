/*
 * Exposes the desktop-side operations of ISecondScreenDesktop as thin entry points that mostly log
 * the call and hand it to shared singletons. ProjectionDevice handles connection, device watchers,
 * MCF discovery and UIBC settings, and DisplayHelper handles display mode, scale, resolution and
 * position. Results go back to the caller through SecondScreenDesktopCallback.Current, as after a
 * status refresh or log collection. The host keeps no state beyond its single lazily created
 * instance. Several methods are async void, so the caller gets control back at the first await and
 * cannot observe completion or exceptions.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.System;
using Quavilor.SecondScreen.AppService;
using Quavilor.SecondScreen.Diagnostics;
using Quavilor.SecondScreen.Display;
using Quavilor.SecondScreen.MCF;
using Quavilor.SecondScreen.Network.WiFi;
using Quavilor.SecondScreen.Projection;
using Quavilor.SecondScreen.Usb;
using Quavilor.SecondScreen.UserProcess;
using Quavilor.SecondScreen.Message;
using Quavilor.SecondScreen;

namespace Quavilor.SecondScreenDesktop.AppService
{
    public sealed class SecondScreenDesktopHost : ISecondScreenDesktop
    {
        /// <summary>
        /// Backing field for Current; it stays null until Current is first read.
        /// </summary>
        private static SecondScreenDesktopHost current;
        public static SecondScreenDesktopHost Current
        {
            get
            {
                if (current != null)
                {
                    return current;
                }
                // The first read creates the instance and stores it, and every later read returns
                // that same object.
                return current = new SecondScreenDesktopHost();
            }
        }

        public void Disconnect()
        {
            Log.Write("(+)", nameof(Disconnect));
            ProjectionDevice.Current.Disconnect(false);
        }

        public void ShowProjectPanel()
        {
            Log.Write("(+)", nameof(ShowProjectPanel));
            DisplayHelper.LaunchDisplaySwitch();
        }

        public void StartDeviceWatcher()
        {
            Log.Write("(+)", nameof(StartDeviceWatcher));
            ProjectionDevice.Current.StartMiracastDeviceWatcher();
        }

        public void StopDeviceWatcher()
        {
            Log.Write("(+)", nameof(StopDeviceWatcher));
            ProjectionDevice.Current.StopMiracastDeviceWatcher();
        }

        public void StartSecondScreen(string id, string name, int deviceType, bool isExclusiveRun)
        {
            Log.Write("(+)", nameof(StartSecondScreen));
            ProjectionDevice.Current.StartSecondScreen(id, name, deviceType, isExclusiveRun);
        }
        
        /// <summary>
        /// Reports current status.
        /// DO NOT REMOVE IT.
        /// </summary>
        public void UpdateCurrentStatus()
        {
            Log.Write("(+)", nameof(UpdateCurrentStatus));
            
            // The report runs on the thread pool after a 50 ms delay, so this method returns at
            // once and every result arrives later as callbacks. The hotspot state is sent first,
            // then the connection state, the wallpaper settings, the TCP state and the MCC flag.
            Task.Run(async () =>
            {
                await Task.Delay(50);
                SecondScreenDesktopCallback.Current.OnMobileHotspotStateChanged(ProjectionDevice.Current.IsMobileHotspotOn);

                // Three cases on SecondScreenState: Connected only re-announces the connection.
                // Connecting first refreshes the display settings and then announces progress. Any
                // other state also refreshes the display settings but is reported as disconnected.
                if (ProjectionDevice.Current.SecondScreenState == ConnectionState.Connected)
                {
                    ProjectionDevice.Current.UpdateConnected();
                }
                else if (ProjectionDevice.Current.SecondScreenState == ConnectionState.Connecting)
                {
                    ProjectionDevice.Current.OnDisplaySettingsChanged();
                    ProjectionDevice.Current.UpdateConnecting();
                }
                else
                {
                    ProjectionDevice.Current.OnDisplaySettingsChanged();
                    SecondScreenDesktopCallback.Current.OnDisconnected();
                }
                
                WallpaperService.Current.UpdateWallpaperSettings();
                // Exactly one of the two TCP callbacks is raised, so the receiver always learns
                // the current TCP state rather than only changes.
                if (ScreenSaver.Current.IsTcpConnected)
                {
                    SecondScreenDesktopCallback.Current.OnTcpConnected();
                }
                else
                {
                    SecondScreenDesktopCallback.Current.OnTcpDisconnected();
                }
                SecondScreenDesktopCallback.Current.OnMccStatusUpdated(ScreenSaver.Current.IsMcc);
            });
        }

        public void StartMcfDiscovery()
        {
            Log.Write("(+)", nameof(StartMcfDiscovery));
            ProjectionDevice.Current.StartMcfDiscovery();
        }

        public void StopMcfDiscovery()
        {
            Log.Write("(+)", nameof(StopMcfDiscovery));
            ProjectionDevice.Current.StopMcfDiscovery();
        }

        public void UpdateUibcSettings()
        {
            Log.Write("(+)", nameof(UpdateUibcSettings));
            ProjectionDevice.Current.UpdateUibcSettings();
        }

        public void UpdateLocalBluetoothLmpVersion()
        {
            Log.Write("(+)", nameof(UpdateLocalBluetoothLmpVersion));
            ProjectionDevice.Current.UpdateLocalBluetoothLmpVersion();
        }

        public void ChangeDisplayMode(int displayMode)
        {
            Log.Write("(+)", nameof(ChangeDisplayMode));
            // The int is cast straight to DisplayMode, so the caller's numbers must match the
            // enum's values.
            DisplayHelper.ChangeDisplayMode((DisplayMode)displayMode);
        }

        public void ChangeScale(int scale)
        {
            Log.Write("(+)", nameof(ChangeScale));
            // ChangeScale returns a rate, which is stored through SecondScreenService together
            // with the second screen's target adapter id (low and high parts) and target id. The
            // saved value is therefore tied to that one display target.
            int rate = DisplayHelper.ChangeScale(scale);
            SecondScreenService.Current.ChangeScaleRegistry(
                DisplayHelper.SecondScreenTargetAdapterIdLowPart, 
                DisplayHelper.SecondScreenTargetAdapterIdHighPart,
                DisplayHelper.SecondScreenTargetId,
                rate);
        }

        public void ChangeResolution(int width, int height)
        {
            Log.Write("(+)", nameof(ChangeResolution));
            // The width and height become a Size for DisplayHelper.
            DisplayHelper.ChangeResolution(new Size(width, height));
        }

        public void RegisterUibcWatcher(int intervalSecond)
        {
            Log.Write("(+)", nameof(RegisterUibcWatcher));
            ProjectionDevice.Current.RegisterUibcSettingWatcher(intervalSecond);
        }

        public void DeregisterUibcWatcher()
        {
            Log.Write("(+)", nameof(DeregisterUibcWatcher));
            ProjectionDevice.Current.DeregisterUibcSettingWatcher();
        }

        public async void LaunchSecondScreen()
        {
            Log.Write("(+)", nameof(LaunchSecondScreen));
            // Windows matched under "SecondScreen" are collected first; if any exist, one is
            // brought to the front and no second instance is launched through the URI scheme.
            var window = new WindowExtension("SecondScreen");
            if (0 < window.WindowHandles.Count)
            {
                window.SetForegroundWindow();
                return;
            }
            
            await Launcher.LaunchUriAsync(new Uri("sec-secondscreen:"));
        }

        public void TurnOffMobileHotspot()
        {
            MobileHotspot.TurnOffMobileHotspot();
        }

        public bool IsUsbDriverInstalled()
        {
            // Returns the installer's own answer unchanged.
            if (!new UsbDriverInstaller().IsUsbDriverInstalled())
            {
                return false;
            }

            return true;
        }

        public void InstallUsbDriver()
        {
            UsbDriverInstaller usbDriverInstaller = new UsbDriverInstaller();
            // The driver files are copied before installation is requested, and both calls use the
            // same installer instance.
            usbDriverInstaller.CopyUsbDriver();
            usbDriverInstaller.InstallUsbDriver();
        }

        public void ChangePosition(int monitorNumber, int x, int y)
        {
            Log.Write("(+)", nameof(ChangePosition));
            // The monitor number and the coordinates go to DisplayHelper, and the change is
            // completed by a separate ConfirmPosition call.
            DisplayHelper.ChangePosition(monitorNumber, new Point(x, y));
        }

        public void ConfirmPosition()
        {
            Log.Write("(+)", nameof(ConfirmPosition));
            DisplayHelper.ConfirmPosition();
        }

        public bool IsDesktopAppInstalled(string displayName)
        {
            // The answer comes from the IsInstalled flag of the entry FindDesktopApp returns for
            // this display name.
            return InstalledDesktopApp.FindDesktopApp(displayName).IsInstalled;
        }

        public async void LaunchUri(string uriString)
        {
            Log.Write("(+)", nameof(LaunchUri));
            // Launcher returns false, without throwing, when nothing handles the URI, so the
            // result is only logged; a string that is no absolute URI is not launched and logs false.
            bool isSuccess = Uri.TryCreate(uriString, UriKind.Absolute, out Uri uri) && await Launcher.LaunchUriAsync(uri);
            Log.Write("isSuccess = " + isSuccess, nameof(LaunchUri));
        }

        public void RequestIpc(int type, string data)
        {
            Log.Write("(+)", nameof(RequestIpc));
            // The type code and data string go to NearbyDevicesService unchanged, and no reply is
            // returned from here.
            NearbyDevicesService.Current.Process(type, data);
        }

        public async void CollectLogs()
        {
            Log.Write("(+)", nameof(CollectLogs));
            // OnLogsCollected is raised only after CollectLogsAsync completes, so if collection
            // throws, no callback is sent.
            await SecondScreenService.Current.CollectLogsAsync();
            SecondScreenDesktopCallback.Current.OnLogsCollected();
        }

        public void StartLogging()
        {
        }

        public bool IsLogging()
        {
            return false;
        }

        public void StartMcfAdvertisement()
        {
            McfManager.Current.StartAdvertisement();
        }
    }
}
