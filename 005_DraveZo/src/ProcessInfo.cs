using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace DraveZo
{
    /// <summary>
    /// What is known of a window and the process that owns it.
    /// </summary>
    public interface IProcessInfo
    {
        string ProcessName { get; }
        int ProcessId { get; }
        string ClassName { get; }
        string WindowName { get; }
        IntPtr HWND { get; }
        string GetProcessRegistryName();
    }

    /// <summary>
    /// A window's process, class and title. Also an entry of a window list (NullOverlayConfig.xml),
    /// where an empty field matches any value.
    /// </summary>
    public class ProcessInfo : IProcessInfo
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetClassName(HandleRef hWnd, StringBuilder lpClassName, int nMaxCount);

        public string ProcessName { get; set; }
        public int ProcessId { get; set; }
        public string ClassName { get; set; }
        public string WindowName { get; set; }
        public IntPtr HWND { get; set; }

        public ProcessInfo()
        {
        }

        public ProcessInfo(IntPtr hWnd)
        {
            HWND = hWnd;
            ClassName = NativeInteropHelpers.GetClassNameWrapper(hWnd);
            WindowName = NativeInteropHelpers.GetWindowTextWrapper(hWnd);
            uint pid;
            NativeInteropMethods.GetWindowThreadProcessId(hWnd, out pid);
            ProcessId = (int)pid;
            try
            {
                ProcessName = Process.GetProcessById(ProcessId).ProcessName;
            }
            catch (ArgumentException)
            {
                // The process has ended: ProcessName stays null.
            }
        }

        /// <summary>
        /// The name the process's settings are kept under (UserAppSettings\name).
        /// </summary>
        public string GetProcessRegistryName()
        {
            return ProcessName;
        }

        /// <summary>
        /// True when every field this entry sets equals the other's, ignoring case.
        /// </summary>
        public bool Matches(IProcessInfo other)
        {
            return other != null && Same(ProcessName, other.ProcessName) && Same(ClassName, other.ClassName) && Same(WindowName, other.WindowName);
        }

        private static bool Same(string pattern, string value)
        {
            return string.IsNullOrEmpty(pattern) || string.Equals(pattern, value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads &lt;ProcessInfo ProcessName=".." ClassName=".." WindowName=".."/&gt;; null when it sets none of them.
        /// </summary>
        public static ProcessInfo FromXML(XmlNode node)
        {
            ProcessInfo pi = new ProcessInfo();
            pi.ProcessName = Attribute(node, "ProcessName");
            pi.ClassName = Attribute(node, "ClassName");
            pi.WindowName = Attribute(node, "WindowName");
            return (pi.ProcessName == null && pi.ClassName == null && pi.WindowName == null) ? null : pi;
        }

        private static string Attribute(XmlNode node, string name)
        {
            XmlAttribute a = node.Attributes != null ? node.Attributes[name] : null;
            return (a == null || a.Value.Length == 0) ? null : a.Value;
        }

        public static string ToXmlString(ProcessInfo pi)
        {
            XmlElement e = new XmlDocument().CreateElement("ProcessInfo");
            if (pi.ProcessName != null) e.SetAttribute("ProcessName", pi.ProcessName);
            if (pi.ClassName != null) e.SetAttribute("ClassName", pi.ClassName);
            if (pi.WindowName != null) e.SetAttribute("WindowName", pi.WindowName);
            return e.OuterXml;
        }
    }
}
