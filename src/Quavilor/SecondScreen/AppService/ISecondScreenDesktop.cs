namespace Quavilor.SecondScreen.AppService
{
    /// <summary>
    /// The requests the store app may make of the desktop host.
    /// </summary>
    public interface ISecondScreenDesktop
    {
        void Disconnect();
        void ShowProjectPanel();
        void StartDeviceWatcher();
        void StopDeviceWatcher();
        void StartSecondScreen(string id, string name, int deviceType, bool isExclusiveRun);
        void UpdateCurrentStatus();
        void StartMcfDiscovery();
        void StopMcfDiscovery();
        void UpdateUibcSettings();
        void UpdateLocalBluetoothLmpVersion();
        void ChangeDisplayMode(int displayMode);
        void ChangeScale(int scale);
        void ChangeResolution(int width, int height);
        void RegisterUibcWatcher(int intervalSecond);
        void DeregisterUibcWatcher();
        void LaunchSecondScreen();
        void TurnOffMobileHotspot();
        bool IsUsbDriverInstalled();
        void InstallUsbDriver();
        void ChangePosition(int monitorNumber, int x, int y);
        void ConfirmPosition();
        bool IsDesktopAppInstalled(string displayName);
        void LaunchUri(string uriString);
        void RequestIpc(int type, string data);
        void CollectLogs();
        void StartLogging();
        bool IsLogging();
        void StartMcfAdvertisement();
    }
}
