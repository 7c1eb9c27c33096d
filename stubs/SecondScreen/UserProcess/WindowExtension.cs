// Stand-in for the Windows window lookup: the main windows of running processes of that name.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen.UserProcess
{
    public class WindowExtension
    {
        public WindowExtension(string name)
        {
            WindowHandles = Process.GetProcessesByName(name)
                .Select(process => process.MainWindowHandle)
                .Where(handle => handle != IntPtr.Zero)
                .ToList();
        }

        public List<IntPtr> WindowHandles { get; }

        public void SetForegroundWindow() => Log.Write("WindowHandles = " + string.Join(", ", WindowHandles));
    }
}
