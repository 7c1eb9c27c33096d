// Stand-in for the Windows cursor hook: no cursor changes are seen here.
using System;
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen.Input
{
    public class MouseCursorListener
    {
        public event EventHandler<MouseCursorType> MouseCursorChanged;

        public void Start() => Log.Write("(+)");

        public void Stop() => Log.Write("(+)");
    }
}
