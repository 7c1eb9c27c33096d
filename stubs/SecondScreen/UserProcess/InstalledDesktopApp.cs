// Stand-in for the Windows list of installed programs: a program of that name on PATH.
using System;
using System.IO;
using System.Linq;
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen.UserProcess
{
    public class InstalledDesktopApp
    {
        public bool IsInstalled { get; private set; }

        public static InstalledDesktopApp FindDesktopApp(string name)
        {
            Log.Write("name = " + name);
            var folders = (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator);
            return new InstalledDesktopApp
            {
                IsInstalled = folders.Any(folder => File.Exists(Path.Combine(folder, name)) || File.Exists(Path.Combine(folder, name + ".exe")))
            };
        }
    }
}
