// Stand-in for the USB driver setup: the driver counts as installed once copied, then installed.
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen.Usb
{
    public class UsbDriverInstaller
    {
        private static bool isCopied;
        private static bool isInstalled;

        public bool IsUsbDriverInstalled()
        {
            Log.Write("isInstalled = " + isInstalled);
            return isInstalled;
        }

        public void CopyUsbDriver()
        {
            Log.Write("(+)");
            isCopied = true;
        }

        public void InstallUsbDriver()
        {
            isInstalled |= isCopied;
            Log.Write("isInstalled = " + isInstalled);
        }
    }
}
