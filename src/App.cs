using System;
using System.Windows;
using System.Windows.Threading;
using NLog;

namespace SigGet_V2
{
    public class App : Application
    {
        private bool _contentLoaded;

        public App()
        {
            Dispatcher.UnhandledException += OnDispatcherUnhandledException;
            Dispatcher.ShutdownStarted += ShuttingDown;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
        }

        static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(string.Format("Error {0}", e.Exception.Message), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            logger.Fatal(e.Exception);
            logger.Debug(e.Exception);

            e.Handled = true;
        }

        private void ShuttingDown(object sender, EventArgs e)
        {

        }


        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);

            System.Uri resourceLocater = new System.Uri("/SigGet V2;component/app.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);

        }

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
