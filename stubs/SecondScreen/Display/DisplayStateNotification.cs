// Stand-in for the Windows display power notifications: no display turns on or off here.
using System;

namespace Quavilor.SecondScreen.Display
{
    public static class DisplayStateNotification
    {
        public static event EventHandler<bool> DisplayStateChanged;
    }
}
