// Stand-in for the Windows display settings: keeps what it is told; no display is attached here.
using Quavilor.SecondScreen.Diagnostics;
using Windows.Foundation;

namespace Quavilor.SecondScreen.Display
{
    public static class DisplayHelper
    {
        private static DisplayMode mode;
        private static Size resolution;
        private static int scale;
        private static int pendingMonitorNumber;
        private static Point pendingPosition;

        public static uint SecondScreenTargetAdapterIdLowPart { get; private set; }

        public static int SecondScreenTargetAdapterIdHighPart { get; private set; }

        public static uint SecondScreenTargetId { get; private set; }

        public static void LaunchDisplaySwitch() => Log.Write("(+)");

        public static void ChangeDisplayMode(DisplayMode displayMode)
        {
            mode = displayMode;
            Log.Write("mode = " + mode);
        }

        public static int ChangeScale(int newScale)
        {
            scale = newScale;
            Log.Write("scale = " + scale);
            return scale;
        }

        public static void ChangeResolution(Size size)
        {
            resolution = size;
            Log.Write($"resolution = {resolution.Width}x{resolution.Height}");
        }

        public static void ChangePosition(int monitorNumber, Point position)
        {
            pendingMonitorNumber = monitorNumber;
            pendingPosition = position;
            Log.Write($"pending monitor {monitorNumber} at {position.X}, {position.Y}");
        }

        public static void ConfirmPosition()
        {
            Log.Write($"monitor {pendingMonitorNumber} at {pendingPosition.X}, {pendingPosition.Y}");
        }
    }
}
