// Stand-in for the tablet's USB MTP connection: no device is attached here.
using System.Collections.Generic;
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen.Usb
{
    public class UsbMtp
    {
        public List<string> GetUsbDevices()
        {
            Log.Write("(+)");
            return new List<string>();
        }

        public void UploadConfigFile(bool isUsbEnabled) => Log.Write("isUsbEnabled = " + isUsbEnabled);
    }
}
