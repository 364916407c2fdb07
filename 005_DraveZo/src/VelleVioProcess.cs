/*
 * Exposes a process's session id and name through IVelleVioProcess. The lookup methods ignore the
 * wrapped process and build new wrappers from a fresh Process query, for either the current
 * process or every running one.
 */
using System.Diagnostics;

namespace DraveZo
{
   /// <summary>
   /// Thin wrapper over Process so callers can depend on IVelleVioProcess instead of the concrete
   /// class.
   /// </summary>
   public class VelleVioProcess : IVelleVioProcess
   {
      Process _process;

      public int SessionId
      {
         get { return _process.SessionId; }
      }

      public string ProcessName
      {
         get { return _process.ProcessName; }
      }

      public VelleVioProcess(Process process)
      {
         _process = process;
      }

      public IVelleVioProcess GetCurrentProcess()
      {
         return new VelleVioProcess(Process.GetCurrentProcess());
      }

      public IVelleVioProcess[] GetProcesses()
      {
         Process[] processes = Process.GetProcesses();
         // The array matches the GetProcesses snapshot, so each process fills one slot in order.
         VelleVioProcess[] si = new VelleVioProcess[processes.Length];
         int i = 0;
         foreach (Process process in processes)
         {
            si[i++] = new VelleVioProcess(process);
         }
         return si;
      }
   }
}
