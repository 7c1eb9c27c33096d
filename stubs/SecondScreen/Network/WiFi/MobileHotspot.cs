// Stand-in for the Windows mobile hotspot: the call is only logged.
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen.Network.WiFi
{
    public static class MobileHotspot
    {
        public static void TurnOffMobileHotspot() => Log.Write("(+)");
    }
}
