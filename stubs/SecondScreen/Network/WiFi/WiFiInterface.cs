// Stand-in for the Wi-Fi radio: on at first.
using System;
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen.Network.WiFi
{
    public class WiFiInterface
    {
        private bool isOn = true;

        public static WiFiInterface Current { get; } = new WiFiInterface();

        public event EventHandler<bool> WiFiRadioStateChanged;

        public bool IsWiFiOn()
        {
            Log.Write("isOn = " + isOn);
            return isOn;
        }

        public void TurnOnWiFi()
        {
            Log.Write("isOn = " + isOn);
            if (isOn)
            {
                return;
            }

            isOn = true;
            WiFiRadioStateChanged?.Invoke(this, true);
        }
    }
}
