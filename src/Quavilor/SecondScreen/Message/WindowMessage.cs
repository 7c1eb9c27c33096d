namespace Quavilor.SecondScreen.Message
{
    public static class WindowMessage
    {
        public const int WM_DEVICECHANGE = 0x0219;
    }
}
