// Stand-in for Office's shared command bars (Microsoft.Office.Core, mso.dll): what every Office
// host hands out as Application.CommandBars. It keeps the ribbon commands run and the commands the
// host has greyed out, so a test can see which ink command an add-in ran.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    public class CommandBars
    {
        /// <summary>Every idMso run through ExecuteMso, oldest first.</summary>
        public readonly List<string> Executed = new List<string>();

        /// <summary>Commands greyed out, e.g. the ink tools of a presentation marked final.</summary>
        public readonly HashSet<string> Disabled = new HashSet<string>();

        public readonly List<CommandBar> Bars = new List<CommandBar> { new CommandBar { Name = "Ribbon" } };

        /// <summary>A greyed-out command fails the way Office fails it.</summary>
        public void ExecuteMso(string idMso)
        {
            if (Disabled.Contains(idMso))
                throw new COMException("The command is disabled: " + idMso);
            Executed.Add(idMso);
        }

        public bool GetEnabledMso(string idMso)
        {
            return !Disabled.Contains(idMso);
        }

        public CommandBar this[object Index]
        {
            get { return Bars.Find(b => b.Name.Equals(Index)) ?? throw new ArgumentException("No command bar " + Index); }
        }
    }

    public class CommandBar
    {
        public string Name;
    }
}
