// Stand-in for the nearby devices service: requests are only logged.
using Quavilor.SecondScreen.Diagnostics;
using Quavilor.SecondScreenDesktop.AppService;

namespace Quavilor.SecondScreen
{
    public class NearbyDevicesService
    {
        public static NearbyDevicesService Current { get; } = new NearbyDevicesService();

        public SecondScreenDesktopCallback DesktopCallback { get; set; }

        public void Process(int type, string data) => Log.Write($"type = {type}, data = {data}");
    }
}
