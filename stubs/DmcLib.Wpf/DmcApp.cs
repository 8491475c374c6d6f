// Stand-in for DmcLib.Wpf's DmcApp (private helper library): an Application that shows a splash
// screen on its own thread, runs Start() and closes the splash once the main window is up.
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DmcLib.Wpf
{
    public abstract class DmcApp : Application
    {
        private Window _SplashScreen;

        protected abstract void Start();

        protected abstract Window CreateSplashScreen();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // A window made on another thread never becomes this application's MainWindow.
            var shown = new ManualResetEvent(false);
            var splashThread = new Thread(() =>
            {
                _SplashScreen = CreateSplashScreen();
                _SplashScreen?.Show();
                shown.Set();
                Dispatcher.Run();
            });
            splashThread.SetApartmentState(ApartmentState.STA);
            splashThread.IsBackground = true;
            splashThread.Start();
            shown.WaitOne();

            Start();

            if (MainWindow != null && !MainWindow.IsLoaded)
                MainWindow.Loaded += (sender, args) => CloseSplashScreen();
            else
                CloseSplashScreen();
        }

        private void CloseSplashScreen()
        {
            if (_SplashScreen == null)
                return;
            _SplashScreen.Dispatcher.Invoke(() => _SplashScreen.Close());
            _SplashScreen.Dispatcher.InvokeShutdown();
            _SplashScreen = null;
        }
    }
}
