// Stand-in for the Windows app-service connection to the store app: messages go to the log.
using System;
using System.Threading.Tasks;
using Quavilor.SecondScreen.Diagnostics;
using Windows.ApplicationModel.AppService;

namespace Quavilor.SecondScreen.AppService
{
    public class AppCommunication
    {
        public static AppCommunication Current { get; private set; }

        public object CallbackInstance { get; private set; }

        public AppServiceResponseStatus AppServiceStatus { get; private set; } = AppServiceResponseStatus.Unknown;

        public event EventHandler CommunicationFailed;

        public event EventHandler<AppServiceClosedEventArgs> ChannelClosed;

        public static AppCommunication CreateChannel(string serviceName, string packageName)
        {
            Log.Write($"serviceName = {serviceName}, packageName = {packageName}");
            return Current = new AppCommunication();
        }

        public void AddCallbackInstance(object instance)
        {
            Log.Write("instance = " + instance);
            CallbackInstance = instance;
        }

        public Task ConnectAppServiceAsync()
        {
            Log.Write("(+)");
            AppServiceStatus = AppServiceResponseStatus.Success;
            return Task.CompletedTask;
        }

        public void StopAppService()
        {
            Log.Write("(+)");
            AppServiceStatus = AppServiceResponseStatus.Unknown;
        }

        public void Send(string method, object value)
        {
            if (AppServiceStatus != AppServiceResponseStatus.Success)
            {
                Log.Write($"{method} not sent, AppServiceStatus = {AppServiceStatus}");
                CommunicationFailed?.Invoke(this, EventArgs.Empty);
                return;
            }

            Log.Write($"{method}({value})");
        }
    }
}
