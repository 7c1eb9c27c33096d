using System;
using Windows.Storage;

namespace Quavilor.SecondScreen.Settings
{
    /// <summary>
    /// The store app's local settings, each read under its own name. A missing value, or one that
    /// cannot be read because the process has no package identity, reads as the type's default.
    /// </summary>
    public static class SecondScreenSettings
    {
        public static bool IsUsbEnabled => Read<bool>(nameof(IsUsbEnabled));

        public static bool SignedInStatus => Read<bool>(nameof(SignedInStatus));

        public static bool IsRotationEnabled => Read<bool>(nameof(IsRotationEnabled));

        public static long LaunchTicks => Read<long>(nameof(LaunchTicks));

        public static long SuspendingTicks => Read<long>(nameof(SuspendingTicks));

        public static string DataChangedKey => Read<string>(nameof(DataChangedKey));

        public static string ToastNotificationArgument => Read<string>(nameof(ToastNotificationArgument));

        private static T Read<T>(string name)
        {
            try
            {
                return ApplicationData.Current.LocalSettings.Values.TryGetValue(name, out var value) && value is T t ? t : default;
            }
            catch (Exception)
            {
                return default;
            }
        }
    }
}
