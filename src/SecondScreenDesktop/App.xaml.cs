/*
 * Sets up the WPF application: the constructor hooks an unhandled-exception logger and forces
 * software rendering, startup begins logging and uses a named mutex to keep a second copy from
 * running, then picks the main window and theme. The protected overrides delegate to parameterless
 * internal methods that hold the logic. On exit, logging stops and the mutex taken at startup is
 * released.
 */
using Quavilor.SecondScreen.Diagnostics;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace SecondScreenDesktop
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// One resource dictionary per theme, passed to the theme provider, which follows the
        /// system setting.
        /// </summary>
        private List<String> lightThemeResourceUriStrings = new List<String> { "pack://application:,,,/Themes/LightThemeResources.xaml" };
        private List<String> darkThemeResourceUriStrings = new List<String> { "pack://application:,,,/Themes/DarkThemeResources.xaml" };
        private List<String> highContrastResourceUriStrings = new List<String> { "pack://application:,,,/Themes/HighContrastThemeResources.xaml" };

        public App()
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            System.Windows.Media.RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
        }

        internal void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = e.ExceptionObject as Exception;
            Log.Write("Exception Message : " + exception.Message);
            Log.Write("Exception StackTrace : " + exception.StackTrace);
        }

        private Mutex mutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            OnStartup();
            base.OnStartup(e);
        }

        internal void OnStartup()
        {
            Log.Start("SecondScreen_Channel", "WPF");

            var createdNew = false;
            // Requests initial ownership; createdNew is false when another process already holds
            // this name.
            this.mutex = new Mutex(true, "SecondScreenDesktop", out createdNew);
            if (!createdNew)
            {
                // The mutex is cleared so OnExit skips releasing one this process never owned.
                Log.Write("Duplicate execution");
                this.mutex?.Dispose();
                this.mutex = null;
                Application.Current.Shutdown();
                return;
            }

            // Set only after the instance check, so a duplicate shuts down without opening
            // MainWindow.
            this.StartupUri = new Uri("MainWindow.xaml", UriKind.RelativeOrAbsolute);
            Quavilor.OneUI.WPF.AppTheme.AppThemeProvider.Instance.InitializeAppTheme(Quavilor.OneUI.WPF.AppTheme.AppThemeSettings.FollowSystem, lightThemeResourceUriStrings, darkThemeResourceUriStrings, highContrastResourceUriStrings);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            OnExit();
            base.OnExit(e);
        }

        internal void OnExit()
        {
            Log.Write("(+)");

            Log.Stop();

            if (mutex != null)
            {
                mutex.ReleaseMutex();
            }
        }
    }
}
