/*
 * Snapshots identifying details of a process, the current one via ForCurrentProcess, for endpoint
 * cache entries; the start time is kept as text in SystemInformation's date format.
 */
using System;
using System.Diagnostics;

namespace Valvalix.HardwareAPI.Interop
{
  [Serializable]
  struct ProcessInfo
  {
    public int id;
    public string name;
    public string mainWindowTitle;
    public string mainModuleFile;
    public string machineName;
    public string startTime;

    public static ProcessInfo ForCurrentProcess() => new ProcessInfo(Process.GetCurrentProcess());
    public ProcessInfo(Process process)
    {
      id = process.Id;
      name = process.ProcessName;
      mainWindowTitle = process.MainWindowTitle;
      mainModuleFile = process.MainModule.FileName;
      machineName = process.MachineName;
      startTime = process.StartTime.ToString(SystemInformation.DATETIME_FORMAT);
    }
  }
}
