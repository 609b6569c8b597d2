/*
 * Starts the application: Main shows a splash image, wires start to the Startup event and runs the
 * application. On startup it registers the ODBC provider, builds a per-user folder under local
 * application data from the executable's company and product names, and loads settings and
 * completion history from files there. It then loads default keywords and opens the main window in
 * the saved window state. Closing that window writes the settings and history back to the same two
 * files.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Reflection;
using System.IO;

using System.Data.Common;

using jp.torlatix.app.eden.setting;

using jp.torlatix.app.eden.command;



namespace jp.torlatix.app.eden
{
    ///<summary>Eden本体です。</summary>
    public class TorlatixDBApplication: Application
    {
        public void start(object sender, StartupEventArgs e)
        {
            // .NET Core lists only explicitly registered providers, so without this the provider
            // list in the ODBC assist dialog has no ODBC entry.
            DbProviderFactories.RegisterFactory("System.Data.Odbc", System.Data.Odbc.OdbcFactory.Instance);
            var execute_assembly = Assembly.GetExecutingAssembly();
            var version_info = System.Diagnostics.FileVersionInfo.GetVersionInfo(execute_assembly.Location);
            // Gives LocalApplicationData\CompanyName\ProductName\ with a trailing separator, so
            // the relative paths from Settings.Default can be appended directly.
            var root_folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + version_info.CompanyName + Path.DirectorySeparatorChar + version_info.ProductName + Path.DirectorySeparatorChar;
            var setting_info = new FileInfo(root_folder + jp.torlatix.app.eden.Properties.Settings.Default.SettingFilePath);
            var history_info = new FileInfo(root_folder + jp.torlatix.app.eden.Properties.Settings.Default.ComplementHistoryFilePath);

            TorlatixDBSetting.getInstance().load(setting_info);
            TorlatixDBSetting.getInstance().loadComplementHistory(history_info);

            KeywordLoader.getInstance().loadDefault();

            var MainWindow = new TorlatixDBWindow();
            MainWindow.WindowState = TorlatixDBSetting.getInstance().WindowState;
            // Saving is tied to Closed, so settings and history are written once, after the window
            // is gone.
            MainWindow.Closed += (ss,ee) =>
            {
                TorlatixDBSetting.getInstance().save(setting_info);
                TorlatixDBSetting.getInstance().saveComplementHistory(history_info);
            };

            MainWindow.Show();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent() {
            this.Startup += new System.Windows.StartupEventHandler(start);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        public static void Main() {
            var sp = new SplashScreen("resources/torlatix256.png");
            // With autoClose true the splash closes by itself once startup has finished.
            sp.Show(true);

            TorlatixDBApplication app = new TorlatixDBApplication();
            app.InitializeComponent();
            app.Run();


        }
    }
}
