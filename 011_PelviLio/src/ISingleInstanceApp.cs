/*
 * Contract with a single method that takes a list of argument strings and returns a bool.
 */
using System.Collections.Generic;

namespace PelviLio
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
