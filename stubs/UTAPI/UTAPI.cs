// Stand-in for the outside usage-tracking library (UTAPI): nothing is sent anywhere; what the
// callers hand over is written to the program's log (DraveZo Logger, level INFO).
using System.Reflection;
using DraveZo;

namespace UTAPI
{
    /// <summary>
    /// One usage event: its name and method, then the parameters pushed onto it.
    /// </summary>
    public class Event
    {
        private string _text;

        public Event(UTEnum.Events ev, UTEnum.Methods method)
        {
            _text = ev + "/" + method;
        }

        protected Event(string text)
        {
            _text = text;
        }

        public void push(UTEnum.Params param, string value)
        {
            _text += " " + param + "=" + value;
        }

        public void log()
        {
            UsageTrackingService.Record(_text);
        }
    }

    public class SessionStart : Event
    {
        public SessionStart(UTEnum.SMARTProducts product, string productVersion, UTEnum.TrackedSoftwareTypes type)
            : base("SessionStart/" + product + " " + productVersion + " " + type)
        {
        }
    }

    public class SessionEnd : Event
    {
        public SessionEnd() : base("SessionEnd")
        {
        }
    }

    public class UsageTrackingConfig
    {
        public string product;
        public string productVersion;

        /// <summary>
        /// The version is the one of the program that runs.
        /// </summary>
        public static UsageTrackingConfig getUTConfig(string product)
        {
            Assembly program = Assembly.GetEntryAssembly() ?? typeof(UsageTrackingConfig).Assembly;
            return new UsageTrackingConfig { product = product, productVersion = program.GetName().Version.ToString() };
        }
    }

    /// <summary>
    /// Each call is written to the log as it comes; nothing is kept or sent.
    /// </summary>
    public static class UsageTrackingService
    {
        internal static void Record(string text)
        {
            Logger.Log(LogLevel.INFO, "UsageTracking", "{0}", text);
        }

        public static void initializeUsageTracking(UsageTrackingConfig config, SessionStart start)
        {
            Record("initialize " + config.product + " " + config.productVersion);
            start.log();
        }

        public static void setPeriodicSessions(int minutes) { Record("periodic sessions " + minutes); }

        public static void turnOn() { Record("on"); }

        public static void turnOff() { Record("off"); }

        public static void shutdown() { Record("shutdown"); }

        public static void dispose() { Record("dispose"); }
    }
}
