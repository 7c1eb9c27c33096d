namespace Quavilor.SecondScreen.Display
{
    public enum DisplayMode
    {
        Duplicate,
        Extend
    }
}
