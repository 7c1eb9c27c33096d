namespace Quavilor.SecondScreen.Input
{
    public enum MouseCursorType
    {
        Arrow,
        IBeam,
        Hand
    }
}
