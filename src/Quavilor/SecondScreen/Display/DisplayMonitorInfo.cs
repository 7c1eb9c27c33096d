namespace Quavilor.SecondScreen.Display
{
    public class DisplayMonitorInfo
    {
    }
}
