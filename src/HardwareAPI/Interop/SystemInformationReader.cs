/*
 * Reads and updates cache files by key and decides whether they belong to the current Windows
 * session. Construction starts the session start-time lookup in the background and, once it
 * succeeds, deletes every cache file last written before that time. Reads with SessionOnly block
 * until the time is known, then treat missing or older files as an IOException, so the Try methods
 * report them as false; exceptions of other types still propagate. Dispose cancels the lookup if
 * it is still running.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using static Valvalix.HardwareAPI.Interop.SessionUtility;

namespace Valvalix.HardwareAPI.Interop
{
  internal class SystemInformationReader: IDisposable
  {
    private readonly object m_Mutex;
    private Task<DateTime> m_StartupTimeTask;
    private CancellationTokenSource m_CancellationTokenSource;
    public static SystemInformationReader defaultReader { get; } = new SystemInformationReader();
    /// <summary>
    /// Blocks until the lookup finishes, and throws if it failed or was cancelled.
    /// </summary>
    public DateTime sessionStartTime
    {
      get
      {
        Wait();
        return m_StartupTimeTask.Result;
      }
    }

    public SystemInformationReader()
    {
      m_Mutex = new object();
      m_CancellationTokenSource = new CancellationTokenSource();
      var cancellationToken = m_CancellationTokenSource.Token;
      m_StartupTimeTask = GetStartupTimeAsync(cancellationToken);

      // Every session, we need to clear out the cached information that's now out of date.
      // For memory management, this is done when starting a new process that needs to cache data.
      m_StartupTimeTask.ContinueWith(t =>
      {
        if (t.Status == TaskStatus.RanToCompletion)
        {
          string root = SystemInformation.GetRoot();
          if (Directory.Exists(root))
          {
            try
            {
              // Every cache file is checked, the endpoint and device-names subfolders included.
              foreach (string path in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
              {
                try
                {
                  DateTime writeTime = File.GetLastWriteTime(path);
                  // Files older than the session start are removed. An IOException on one file
                  // skips just that file, while one raised while listing ends the sweep.
                  if (writeTime < t.Result)
                  {
                    File.Delete(path);
                  }
                }
                catch (IOException)
                {
                }
              }
            }
            catch (IOException)
            {
            }
          }
        }
      });
    }
    private void Wait()
    {
      // Polls every 100 ms; the wait returns early on cancellation, and the next line then throws
      // OperationCanceledException.
      while (!m_StartupTimeTask.IsCompleted)
      {
        m_CancellationTokenSource.Token.WaitHandle.WaitOne(100);
        m_CancellationTokenSource.Token.ThrowIfCancellationRequested();
      }
      // Any outcome other than success ends here with a plain Exception that carries the task
      // status.
      if (m_StartupTimeTask.Status != TaskStatus.RanToCompletion)
      {
        throw new Exception($"System information failed to initialize. Status: {m_StartupTimeTask.Status}");
      }
    }
    private void CheckExpired(string key, string path)
    {
      // A missing file raises FileNotFoundException, which derives from IOException, so the Try
      // methods treat it like an expired file.
      if (File.Exists(path))
      {
        Wait();
        DateTime writeTime = File.GetLastWriteTime(path);
        // Compares local write time with the session start: a file written at 08:00 in a session
        // that began at 09:00 is expired.
        if (writeTime < sessionStartTime)
          throw new IOException($"The system information file at key \"{key}\" has expired.");
      }
      else
        throw new FileNotFoundException($"The system information file at key \"{key}\" could not be found");
    }
    private void CheckFlags(string key, FileType fileType, SystemInformationFlags flags, out string path)
    {
      path = SystemInformation.GetPath(key, fileType);
      // Without SessionOnly no existence or age check is made, so a missing file fails inside the
      // open call instead.
      if ((flags & SystemInformationFlags.SessionOnly) == SystemInformationFlags.SessionOnly)
        CheckExpired(key, path);
    }

    public Stream OpenRead(string key, FileType fileType, SystemInformationFlags flags = SystemInformationFlags.None)
    {
      CheckFlags(key, fileType, flags, out string path);
      return File.OpenRead(path);
    }
    public Stream OpenReadWrite(string key, FileType fileType, SystemInformationFlags flags = SystemInformationFlags.None)
    {
      CheckFlags(key, fileType, flags, out string path);
      // Plain reads also go through this call, so they need write access to the file.
      return File.Open(path, FileMode.Open, FileAccess.ReadWrite);
    }

    public string ReadText(string key, SystemInformationFlags flags = SystemInformationFlags.None)
    {
        using (StreamReader reader = new StreamReader(OpenReadWrite(key, FileType.Text, flags)))
        {
            return reader.ReadToEnd();
        }
    }

    public bool TryReadText(string key, out string value, SystemInformationFlags flags = SystemInformationFlags.None)
    {
      try
      {
        value = ReadText(key, flags);
        return true;
      }
      catch (IOException)
      {
        value = default;
        return false;
      }
    }

    /// <summary>
    /// When validate rejects the text, the method returns false, text still holds what was read,
    /// and the file is left untouched.
    /// </summary>
    public bool TryUpdateText<T>(string key, Func<string, bool> validate, Func<string, string> update, out string text, SystemInformationFlags flags = SystemInformationFlags.None)
    {
      try
      {
        using (Stream stream = OpenReadWrite(key, FileType.Text, flags))
        {
          StreamReader reader = new StreamReader(stream);
          text = reader.ReadToEnd();
          if (validate(text))
          {
            text = update(text);
            stream.Position = 0;
            // Truncating after rewinding keeps a shorter replacement from leaving old bytes at the
            // end.
            stream.SetLength(0);
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(text);
            // The flush is required because the writer is never disposed, and disposing the stream
            // alone would not push the buffered text.
            writer.Flush();
          }
          else
          {
            return false;
          }
        }
        return true;
      }
      catch (IOException)
      {
        text = default;
        return false;
      }
    }

    public T ReadJson<T>(string key, SystemInformationFlags flags = SystemInformationFlags.None)
    {
      using (StreamReader reader = new StreamReader(OpenReadWrite(key, FileType.Json, flags)))
      {
        string text = reader.ReadToEnd();
        return JsonConvert.DeserializeObject<T>(text);
      }
    }

    public bool TryReadJson<T>(string key, out T value, SystemInformationFlags flags = SystemInformationFlags.None)
    {
      try
      {
        // Malformed JSON throws a Json.NET exception rather than an IOException, so it escapes
        // this method.
        value = ReadJson<T>(key, flags);
        return true;
      }
      catch (IOException)
      {
        value = default;
        return false;
      }
    }

    public bool TryUpdateJson<T>(string key, Func<T, bool> validate, Func<T, T> update, out T value, SystemInformationFlags flags = SystemInformationFlags.None)
    {
      try
      {
        using (Stream stream = OpenReadWrite(key, FileType.Json, flags))
        {
          StreamReader reader = new StreamReader(stream);
          string text = reader.ReadToEnd();
          value = JsonConvert.DeserializeObject<T>(text);
          if (validate(value))
          {
            value = update(value);
            text = JsonConvert.SerializeObject(value, Formatting.Indented);
            stream.Position = 0;
            stream.SetLength(0);
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(text);
            writer.Flush();
          }
          else
          {
            return false;
          }
        }
        return true;
      }
      catch (IOException)
      {
        value = default;
        return false;
      }
    }

    public void Dispose()
    {
      // Cancelling makes the PowerShell poll throw, so later reads that need the session start
      // time throw instead of waiting.
      if(!m_StartupTimeTask.IsCompleted)
        m_CancellationTokenSource.Cancel();
    }
  }
}
