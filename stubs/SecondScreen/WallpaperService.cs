// Stand-in for the Windows wallpaper settings: keeps whether change events are registered.
using Quavilor.SecondScreen.Diagnostics;
using Quavilor.SecondScreenDesktop.AppService;

namespace Quavilor.SecondScreen
{
    public class WallpaperService
    {
        private bool isRegistered;

        public static WallpaperService Current { get; } = new WallpaperService();

        public SecondScreenDesktopCallback DesktopCallback { get; set; }

        public void RegisterWallpaperSettingsChangedEvent()
        {
            isRegistered = true;
            Log.Write("(+)");
        }

        public void DeregisterWallpaperSettingsChangedEvent()
        {
            isRegistered = false;
            Log.Write("(+)");
        }

        public void UpdateWallpaperSettings() => Log.Write("isRegistered = " + isRegistered);
    }
}
