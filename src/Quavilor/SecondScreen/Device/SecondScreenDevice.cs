namespace Quavilor.SecondScreen.Device
{
    public class SecondScreenDevice
    {
    }
}
