namespace Quavilor.SecondScreen.Projection
{
    public enum SecondScreenConnectionType
    {
        Miracast,
        Usb,
        LocalPc
    }
}
