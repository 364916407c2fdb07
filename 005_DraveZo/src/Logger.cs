/*
 * Writes diagnostic text to a per-identifier file in the temp folder through one static instance,
 * which Init replaces on each call. Init takes the level from a command-line switch or, failing
 * that, from a DWORD in the current user's registry. Unless the level is OFF, it recreates the
 * file with a header. The static Log formats each message and writes it only when the level is ALL
 * or equals the message's level, and before Init nothing is written. LogException writes an
 * exception and its direct inner exception as a block of ERROR lines.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Text;

namespace DraveZo
{
    public class Logger
    {
        private static Logger _instance;

        /// <summary>
        /// Stays at the enum default unless a switch or a registry DWORD sets it.
        /// </summary>
        private LogLevel _logLevel;
        private string _logFilename;
        private string _identifier = "";

        private Logger(string identifier, string cmdLineArg)
        {
            if (identifier != null)
            {
                _identifier = identifier;
            }

            this.SetLogLevel(identifier, cmdLineArg);

            if (_logLevel != LogLevel.OFF)
            {
                this.CreateLogFile(identifier);
            }
        }

        private void SetLogLevel(string identifier, string cmdLineArg)
        {
            // if the command line argument is there then the registry key is ignored
            if (!string.IsNullOrEmpty(cmdLineArg))
            {
                // An unrecognized switch leaves the level at its default, and the registry is
                // still skipped because of the return below.
                switch (cmdLineArg)
                {
                    case "-logall":
                        _logLevel = LogLevel.ALL;
                        break;
                    case "-logdebug":
                        _logLevel = LogLevel.DEBUG;
                        break;
                    case "-loginfo":
                        _logLevel = LogLevel.INFO;
                        break;
                    case "-logwarning":
                        _logLevel = LogLevel.WARNING;
                        break;
                    case "-logerror":
                        _logLevel = LogLevel.ERROR;
                        break;
                    case "-logbug":
                        _logLevel = LogLevel.BUG;
                        break;
                }

                return;
            }

            // Registry value name: "SI" reads "SIDebugLevel", "SIDV" reads "SIDVDebugLevel", and
            // any other identifier reads "AddinDebugLevel".
            string DebugLogName = "AddinDebugLevel";
            switch (identifier)
            {
                case "SI":
                case "SIDV":
                    DebugLogName = identifier + "DebugLevel";
                    break;
            }

            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\DaltaTor\VelleVio");
            if (regKey != null)
            {
                object debugLevel = regKey.GetValue(DebugLogName);
                if (debugLevel == null)
                {
                    return;
                }

                // Only a DWORD value is used; any other kind leaves the level at its default.
                if (debugLevel is int)
                {
                    // The DWORD is taken as the LogLevel's underlying number with no range check.
                    _logLevel = (LogLevel)debugLevel;
                }
            }
        }

        private void CreateLogFile(string identifier)
        {
            try
            {
                // Each identifier gets its own file in the temp folder, e.g. "SI" writes
                // "SI-velleviolog.txt".
                string logFileName = string.IsNullOrWhiteSpace(_identifier) ? "velleviolog.txt" : string.Format("{0}-velleviolog.txt", _identifier);
                _logFilename = Path.Combine(Path.GetTempPath(), logFileName);
                // Deleting first means each Init with logging on starts a fresh log. Any failure
                // here is swallowed, and later writes then fail quietly as well.
                if (File.Exists(_logFilename))
                {
                    File.Delete(_logFilename);
                }

                using (FileStream logfile = File.Create(_logFilename))
                {
                    DateTime now = DateTime.Now;
                    // The header names the identifier argument as passed, while the file name uses
                    // _identifier, which is never null.
                    string head = string.Format("VelleVio Log File for {0} - {1} {2}\r\n\r\n", identifier, now.ToLongDateString(), now.ToLongTimeString());
                    byte[] encodedText = new UTF8Encoding(true).GetBytes(head);
                    logfile.Write(encodedText, 0, encodedText.Length);
                }

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Opens, appends and closes the file for each message, so nothing is buffered between
        /// calls. Errors, including an unset _logFilename, are ignored.
        /// </summary>
        private void Log(string msg)
        {
            try
            {
                using (StreamWriter w = File.AppendText(_logFilename))
                {
                    w.WriteLine(msg);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Each call replaces the previous logger; the identifier chooses both the registry value
        /// name and the file name.
        /// </summary>
        public static void Init(string identifier, string cmdLineArg = null)
        {
            _instance = new Logger(identifier, cmdLineArg);
        }

        public static void Log(LogLevel level, string classMethodNames, string format, params object[] args)
        {
            // Try not to use localization or Log this function, else we can stack overflow
            string msg = "";

            // Formatting happens before the level check, so a filtered message still costs a
            // string.Format. For example, (INFO, "A.B", "x={0}", 5) gives "A.B - x=5", and an
            // empty format logs classMethodNames as is.
            if (string.IsNullOrEmpty(format))
            {
                msg = classMethodNames;
            }
            else
            {
                string f = string.IsNullOrEmpty(classMethodNames) ? format : classMethodNames + " - " + format;
                msg = string.Format(f, args);
            }

            if (_instance != null)
            {
                if (_instance._logLevel != LogLevel.OFF)
                {
                    // ALL passes every message. Any other level passes only messages of exactly
                    // that level, neither higher nor lower.
                    if (_instance._logLevel == LogLevel.ALL)
                    {
                        _instance.Log(msg);
                    }
                    else if (level == _instance._logLevel)
                    {
                        _instance.Log(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Every line is logged at ERROR, so the block appears only when the level is ERROR or ALL.
        /// Only the direct inner exception is written, not deeper ones.
        /// </summary>
        public static void LogException(string classMethodNames, Exception ex)
        {
            Log(LogLevel.ERROR, string.Empty, "########################### Invoked method threw exception in <{0}>", classMethodNames);

            if (ex != null)
            {
                Log(LogLevel.ERROR, string.Empty, "Exception Source: {0}", ex.Source != null ? ex.Source : "");
                Log(LogLevel.ERROR, string.Empty, "Exception Message: {0}", ex.Message != null ? ex.Message : "");
                Log(LogLevel.ERROR, string.Empty, "Exception StackTrace:");
                Log(LogLevel.ERROR, string.Empty, "{0}", ex.StackTrace != null ? ex.StackTrace : "");
                Log(LogLevel.ERROR, string.Empty, "Exception TargetSite:");
                if (ex.TargetSite != null)
                {
                    string logmsg = ex.TargetSite.ToString();
                    Log(LogLevel.ERROR, string.Empty, "   {0}", logmsg != null ? logmsg : "");
                }

                if (ex.InnerException != null)
                {
                    Log(LogLevel.ERROR, string.Empty, "InnerException Source: {0}", ex.InnerException.Source != null ? ex.InnerException.Source : "");
                    Log(LogLevel.ERROR, string.Empty, "InnerException Message: {0}", ex.InnerException.Message != null ? ex.InnerException.Message : "");
                    Log(LogLevel.ERROR, string.Empty, "InnerException StackTrace:");
                    Log(LogLevel.ERROR, string.Empty, "{0}", ex.InnerException.StackTrace != null ? ex.InnerException.StackTrace : "");
                    Log(LogLevel.ERROR, string.Empty, "InnerException TargetSite:");
                    if (ex.InnerException.TargetSite != null)
                    {
                        string logmsg = ex.InnerException.TargetSite.ToString();
                        Log(LogLevel.ERROR, string.Empty, "   {0}", logmsg != null ? logmsg : "");
                    }
                }
            }

            Log(LogLevel.ERROR, string.Empty, "###########################");
        }
    }
}
