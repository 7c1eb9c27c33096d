// Stand-in for the analytics service: the call is only logged.
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen.Analytics
{
    public static class SecondScreenAnalytics
    {
        public static void Initialize() => Log.Write("(+)");
    }
}
