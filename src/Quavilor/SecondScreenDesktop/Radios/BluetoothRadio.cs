using System;
using System.Linq;
using Windows.Devices.Radios;

namespace Quavilor.SecondScreenDesktop.Radios
{
    public static class BluetoothRadio
    {
        public static bool IsBluetoothOn()
        {
            var radios = Radio.GetRadiosAsync().AsTask().GetAwaiter().GetResult();
            return radios.Any(radio => radio.Kind == RadioKind.Bluetooth && radio.State == RadioState.On);
        }
    }
}
