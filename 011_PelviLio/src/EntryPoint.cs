/*
 * Provides the process entry point and keeps a single running copy. The first instance creates and
 * runs App, then cleans up the single-instance registration once Run returns. A later instance
 * instead looks for another process with the same name, restores it if minimized and brings it to
 * the foreground.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows;

using DraveZo;

namespace PelviLio
{
    public class EntryPoint
    {
        /// <summary>
        /// Win32 ShowWindow command that restores a minimized window to its previous size and
        /// position.
        /// </summary>
        const int SW_RESTORE = 9;
        private const string AppName = "PelviLio";

        [DllImport("user32.dll")]
        static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [STAThread]
        public static void Main()
        {
            if (SingleInstance<App>.InitializeAsFirstInstance(AppName))
            {
                App app = new App();
                
                app.Run();

                SingleInstance<App>.Cleanup();
            }
            else
            {
                ShowOtherInstance();
            }
        }

        /// <summary>
        /// Acts only on the first process other than this one whose name matches, activating it and
        /// returning true; returns false if no such process exists.
        /// </summary>
        public static bool ShowOtherInstance()
        {
            using (Process current = Process.GetCurrentProcess())
            {
                Process[] processes = Process.GetProcessesByName(current.ProcessName);

                //Loop through the running processes in with the same name 
                foreach (Process process in processes)
                {
                    //Ignore the current process 
                    if (current.Id != process.Id)
                    {
                        if (IsIconic(process.MainWindowHandle))
                        {
                            ShowWindowAsync(process.MainWindowHandle, SW_RESTORE);
                        }
                        SetForegroundWindow(process.MainWindowHandle);
                        return true;
                    }
                }
                return false;
            }
        }

    }
}
