using System;
using System.IO;
using System.Windows;

namespace GalnoTix {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {

        // some hard-coded strings
        private const string OutputFilename = "VelleVio-DebugData.txt";

        #region App Startup/Shutdown
        private void Application_Startup(object sender, StartupEventArgs e) {

            bool quietMode = false;
            bool uninstallMode = false;

            // check for any arguments
            if (e.Args != null) {
                // Switches match case-insensitively with either a - or / prefix, in any order.
                // Unknown arguments are ignored.
                foreach (string arg in e.Args) {
                    if (arg != null) {
                        if (string.Compare(arg, "-q", true) == 0 || string.Compare(arg, "/q", true) == 0) {
                            // quiet mode
                            quietMode = true;
                        }
                    }

                    if (arg != null) {
                        if (string.Compare(arg, "-r", true) == 0 || string.Compare(arg, "/r", true) == 0) {
                            // remove mode - this does not really exist, but was the command line used in the
                            // 1.0 version of the tool.  It was used to remove add-in reg entries.  Leave this
                            // AAMOF.
                            uninstallMode = true;
                        }
                    }
                }
            }

            // /r only takes effect together with /q. Quiet mode never opens a window, so the
            // explicit Shutdown below is what ends the process.
            if (quietMode) {
                if (uninstallMode) {
                    CleanUpUtilities.RemoveAddIns();
                } else {
                    // get the output path
                    string outputFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), OutputFilename);

                    // gather the info
                    string installInfo = CleanUpUtilities.loadInstallData();

                    // write the file
                    try {
                        // Overwrites any report left by an earlier run. A failed write is
                        // swallowed because there is no window to report it in.
                        File.WriteAllText(outputFilePath, installInfo);
                    } catch (Exception) { } // silently fail
                }

                // no GUI here so shutdown silently
                App.Current.Shutdown(0);
            }
            else {
                // set up the window
                CleanUpUtilityMainWindow window = new CleanUpUtilityMainWindow();
                window.Show();
            }
        }
        #endregion
    }
}
