// Stand-in for the USB projection channel: the call is only logged.
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen.Usb
{
    public static class SecondScreenUsb
    {
        public static void CloseUsb() => Log.Write("(+)");
    }
}
