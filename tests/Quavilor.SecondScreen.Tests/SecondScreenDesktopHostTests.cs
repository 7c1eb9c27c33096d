using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Quavilor.SecondScreen.AppService;
using Quavilor.SecondScreen.Device;
using Quavilor.SecondScreen.Diagnostics;
using Quavilor.SecondScreen.Display;
using Quavilor.SecondScreen.Projection;
using Quavilor.SecondScreenDesktop.AppService;
using Xunit;

// The tests share the log and the host's singletons, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quavilor.SecondScreen.Tests
{
    public class SecondScreenDesktopHostTests
    {
        private const string Channel = "SecondScreen_Tests";
        private static readonly string LogPath = Path.Combine(Log.FolderPath, Channel + ".log");

        private readonly SecondScreenDesktopHost host = SecondScreenDesktopHost.Current;
        private int mark;

        public SecondScreenDesktopHostTests()
        {
            Log.Start(Channel, "Test");

            // Joined as MainWindow.CreateAppService and ConnectAppService join it.
            var appCommunication = AppCommunication.CreateChannel("quavilor.secondscreendesktop", "QUAVILORELECTRONICSCoLtd.SecondScreen_wyx1vj98g3asy");
            appCommunication.AddCallbackInstance(SecondScreenDesktopHost.Current);
            ScreenSaver.Current.DesktopCallback = SecondScreenDesktopCallback.Current;
            ProjectionDevice.Current.DesktopCallback = SecondScreenDesktopCallback.Current;
            NearbyDevicesService.Current.DesktopCallback = SecondScreenDesktopCallback.Current;
            WallpaperService.Current.DesktopCallback = SecondScreenDesktopCallback.Current;
            appCommunication.ConnectAppServiceAsync().Wait();

            mark = File.ReadAllLines(LogPath).Length;
        }

        /// <summary>
        /// The lines logged since the last call, as "caller : message".
        /// </summary>
        private List<string> Logged()
        {
            var lines = File.ReadAllLines(LogPath);
            var logged = lines.Skip(mark).Select(line => line.Substring(line.IndexOf("] ") + 2)).ToList();
            mark = lines.Length;
            return logged;
        }

        /// <summary>
        /// Waits for a line that a worker thread logs, then returns what Logged returns.
        /// </summary>
        private List<string> LoggedUntil(string last)
        {
            var start = mark;
            for (var i = 0; i < 100 && !File.ReadAllLines(LogPath).Skip(start).Any(line => line.EndsWith("] " + last)); i++)
            {
                Thread.Sleep(50);
            }
            return Logged();
        }

        [Fact]
        public void UpdateCurrentStatusReportsEachConnectionStateInTheHostsOrder()
        {
            host.UpdateCurrentStatus();
            Assert.Equal(new[]
            {
                "UpdateCurrentStatus : (+)",
                "Send : OnMobileHotspotStateChanged(False)",
                "OnDisplaySettingsChanged : (+)",
                "Send : OnDisconnected()",
                "UpdateWallpaperSettings : isRegistered = False",
                "Send : OnTcpDisconnected()",
                "Send : OnMccStatusUpdated(False)",
            }, LoggedUntil("Send : OnMccStatusUpdated(False)"));

            ProjectionDevice.Current.ProcessLocalPcConnection("7", new SecondScreenDevice());
            host.UpdateCurrentStatus();
            Assert.Equal(new[]
            {
                "ProcessLocalPcConnection : mcfId = 7",
                "Send : OnConnecting()",
                "UpdateCurrentStatus : (+)",
                "Send : OnMobileHotspotStateChanged(False)",
                "OnDisplaySettingsChanged : (+)",
                "Send : OnConnecting()",
                "UpdateWallpaperSettings : isRegistered = False",
                "Send : OnTcpDisconnected()",
                "Send : OnMccStatusUpdated(False)",
            }, LoggedUntil("Send : OnMccStatusUpdated(False)"));

            host.StartSecondScreen("id", "Tab", (int)SecondScreenConnectionType.Miracast, false);
            host.UpdateCurrentStatus();
            var connected = LoggedUntil("Send : OnMccStatusUpdated(False)");
            host.Disconnect();
            Assert.Equal(new[]
            {
                "StartSecondScreen : (+)",
                "StartSecondScreen : id = id, name = Tab, type = Miracast, isExclusiveRun = False",
                "Send : OnConnected()",
                "UpdateCurrentStatus : (+)",
                "Send : OnMobileHotspotStateChanged(False)",
                "Send : OnConnected()",
                "UpdateWallpaperSettings : isRegistered = False",
                "Send : OnTcpDisconnected()",
                "Send : OnMccStatusUpdated(False)",
            }, connected);
        }

        [Fact]
        public void StartSecondScreenThenDisconnectReportsConnectedThenDisconnectedOnce()
        {
            host.StartSecondScreen("id", "Tab", (int)SecondScreenConnectionType.Usb, true);
            Assert.True(ProjectionDevice.Current.IsUsbConnected);
            host.Disconnect();
            host.Disconnect();

            Assert.Equal(new[] { "Send : OnConnected()", "Send : OnDisconnected()" }, Logged().Where(line => line.StartsWith("Send : ")));
            Assert.False(ProjectionDevice.Current.IsUsbConnected);
        }

        [Fact]
        public void DisplayChangesReachTheDisplayAndTheAppliedScaleIsStored()
        {
            host.ChangeScale(150);
            host.ChangeDisplayMode((int)DisplayMode.Extend);
            host.ChangeResolution(1920, 1080);
            host.ChangePosition(2, -1920, 0);
            host.ConfirmPosition();

            Assert.Equal(new[]
            {
                "ChangeScale : (+)",
                "ChangeScale : scale = 150",
                "ChangeScaleRegistry : adapter 0:0, target 0, scale = 150",
                "ChangeDisplayMode : (+)",
                "ChangeDisplayMode : mode = Extend",
                "ChangeResolution : (+)",
                "ChangeResolution : resolution = 1920x1080",
                "ChangePosition : (+)",
                "ChangePosition : pending monitor 2 at -1920, 0",
                "ConfirmPosition : (+)",
                "ConfirmPosition : monitor 2 at -1920, 0",
            }, Logged());
        }

        [Fact]
        public void InstallUsbDriverInstallsTheDriver()
        {
            Assert.False(host.IsUsbDriverInstalled());
            host.InstallUsbDriver();
            Assert.True(host.IsUsbDriverInstalled());
        }

        [Fact]
        public void CollectLogsArchivesTheLogBeforeReportingIt()
        {
            var archivePath = Log.FolderPath + ".zip";
            File.Delete(archivePath);

            host.CollectLogs();
            var logged = LoggedUntil("Send : OnLogsCollected()");

            Assert.Equal("CollectLogsAsync : archivePath = " + archivePath, logged[^2]);
            Assert.Equal("Send : OnLogsCollected()", logged[^1]);
            using var archive = ZipFile.OpenRead(archivePath);
            Assert.Contains(archive.Entries, entry => entry.Name == Channel + ".log");
        }

        [Fact]
        public void IsDesktopAppInstalledFindsAProgramOnPath()
        {
            Assert.True(host.IsDesktopAppInstalled("dotnet"));
            Assert.False(host.IsDesktopAppInstalled("no-such-program-7f3a"));
        }

        [Fact]
        public void LaunchUriReportsAMalformedUriAsNotLaunched()
        {
            host.LaunchUri("not a uri");

            Assert.Equal(new[] { "LaunchUri : (+)", "LaunchUri : isSuccess = False" }, Logged());
        }

        [Fact]
        public void RequestsReachTheirServices()
        {
            host.RequestIpc(3, "{\"id\":1}");
            host.UpdateUibcSettings();
            host.RegisterUibcWatcher(5);
            host.DeregisterUibcWatcher();
            host.UpdateLocalBluetoothLmpVersion();
            host.StartDeviceWatcher();
            host.StopDeviceWatcher();
            host.StartMcfDiscovery();
            host.StopMcfDiscovery();
            host.StartMcfAdvertisement();
            host.ShowProjectPanel();
            host.TurnOffMobileHotspot();

            Assert.Equal(new[]
            {
                "RequestIpc : (+)",
                "Process : type = 3, data = {\"id\":1}",
                "UpdateUibcSettings : (+)",
                "UpdateUibcSettings : (+)",
                "RegisterUibcWatcher : (+)",
                "RegisterUibcSettingWatcher : intervalSecond = 5",
                "DeregisterUibcWatcher : (+)",
                "DeregisterUibcSettingWatcher : (+)",
                "UpdateLocalBluetoothLmpVersion : (+)",
                "UpdateLocalBluetoothLmpVersion : (+)",
                "StartDeviceWatcher : (+)",
                "StartMiracastDeviceWatcher : (+)",
                "StopDeviceWatcher : (+)",
                "StopMiracastDeviceWatcher : (+)",
                "StartMcfDiscovery : (+)",
                "StartMcfDiscovery : (+)",
                "StopMcfDiscovery : (+)",
                "StopMcfDiscovery : (+)",
                "StartAdvertisement : (+)",
                "ShowProjectPanel : (+)",
                "LaunchDisplaySwitch : (+)",
                "TurnOffMobileHotspot : (+)",
            }, Logged());
        }

        [Fact]
        public void LogLineCarriesItsCallersNameAndNothingIsWrittenAfterStop()
        {
            Log.Write("started");
            Log.Stop();
            Log.Write("stopped");

            Assert.Equal(new[] { "LogLineCarriesItsCallersNameAndNothingIsWrittenAfterStop : started" }, Logged());
        }
    }
}
