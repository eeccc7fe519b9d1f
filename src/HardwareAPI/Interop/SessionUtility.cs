/*
 * Finds when the current Windows session began by running PowerShell to list recent kernel boot
 * events with id 27, then parsing their creation times from standard output. The output handler
 * runs on another thread, so a shared lock guards the parsed value and its success flag.
 * GetStartupTime polls for exit while honouring cancellation, and the async form runs it on the
 * thread pool.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Valvalix.HardwareAPI.Interop
{
  static class SessionUtility
  {
    // Outputs DateTime for begin of Windows session, most likely due to PC boot or restart.
    public static DateTime GetStartupTime(CancellationToken cancellationToken)
    {
      Process process = new Process();
      process.StartInfo.FileName = "PowerShell.exe";
      process.StartInfo.Arguments = "Get-WinEvent -ProviderName Microsoft-Windows-Kernel-boot -MaxEvents 10 | Where-Object {$_.id -eq \"27\"} | select -ExpandProperty TimeCreated";
      process.StartInfo.UseShellExecute = false;
      process.StartInfo.RedirectStandardOutput = true;
      process.StartInfo.RedirectStandardError = true;
      process.StartInfo.CreateNoWindow = true;
      object mutex = new object();
      bool parseSucceeded = false;
      DateTime startupTime = default;
      // The first non-blank line that parses wins, and later lines are ignored.
      process.OutputDataReceived += (sender, args) =>
      {
        if (!string.IsNullOrWhiteSpace(args.Data))
        {
          lock (mutex)
          {
            if (!parseSucceeded)
            {
              if (DateTime.TryParseExact(args.Data, "MMMM d, yyyy h:mm:ss tt",
                                        null,
                                        System.Globalization.DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite | System.Globalization.DateTimeStyles.AssumeLocal,
                                        out startupTime))
              {
                parseSucceeded = true;
              }
              else if(DateTime.TryParse(args.Data, out startupTime))
              {
                parseSucceeded = true;
              }
            }
          }
        }
      };
      process.Start();
      process.BeginOutputReadLine();
      // Stderr has no handler but is still read, which keeps its redirected pipe drained.
      process.BeginErrorReadLine();
      while (true)
      {
        cancellationToken.ThrowIfCancellationRequested();
        if (process.HasExited)
          break;
        // Sleeps up to 10 ms per poll but wakes at once on cancellation, which then throws
        // OperationCanceledException.
        cancellationToken.WaitHandle.WaitOne(10);
      }
      // Waits for the asynchronous output handler to deliver the last lines after exit.
      process.WaitForExit();
      lock (mutex)
      {
        if (!parseSucceeded)
        {
          throw new Exception("Failed to retrieve DateTime value from PowerShell output.");
        }
      }
      return startupTime;
    }

    public static Task<DateTime> GetStartupTimeAsync(CancellationToken cancellationToken) => Task.Run(() => GetStartupTime(cancellationToken));
  }
}
