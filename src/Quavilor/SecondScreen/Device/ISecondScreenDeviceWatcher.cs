namespace Quavilor.SecondScreen.Device
{
    public interface ISecondScreenDeviceWatcher
    {
    }
}
