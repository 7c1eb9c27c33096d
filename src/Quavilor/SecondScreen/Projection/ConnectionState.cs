namespace Quavilor.SecondScreen.Projection
{
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        ActiveConnected,
        InactiveConnected
    }
}
