// Stand-in for Office's shared command bars (Microsoft.Office.Core, mso.dll): what every Office
// host hands out as Application.CommandBars. No ribbon is here: every command is enabled and runs
// nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public class CommandBars
    {
        private readonly List<CommandBar> Bars = new List<CommandBar> { new CommandBar { Name = "Ribbon" } };

        public void ExecuteMso(string idMso) { }

        public bool GetEnabledMso(string idMso) { return true; }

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
