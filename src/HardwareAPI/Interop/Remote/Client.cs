/*
 * Sends JSON notifications to a remote host and logs the replies to the console. Hello serializes
 * its arguments through JsonWriterExtensions into a shared fixed buffer inside PostAsync, which
 * sends the bytes without awaiting. HandleResponse later prints either the status and
 * pretty-printed body or the failure reason.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
namespace Valvalix.HardwareAPI.Interop.Remote
{
  class Client
  {
    Uri m_Hostname;
    object m_Mutex;
    HttpClient m_HttpClient;
    System.Text.Encoding m_Encoding;
    byte[] m_Buffer;
    System.IO.MemoryStream m_Stream;
    System.IO.StreamWriter m_StreamWriter;
    JsonTextWriter m_JsonTextWriter;

    public Client(string hostname)
    {
      m_Hostname = new Uri(hostname);
      m_Mutex = new object();
      m_HttpClient = new HttpClient();
      // Without a byte-order mark, so the body starts with the JSON itself.
      m_Encoding = new System.Text.UTF8Encoding(false);
      m_Buffer = new byte[4096];
      // The stream cannot grow past this array, so one request body must fit in 4096 bytes or the
      // write throws.
      m_Stream = new System.IO.MemoryStream(m_Buffer);
      m_StreamWriter = new System.IO.StreamWriter(m_Stream, m_Encoding);
      m_JsonTextWriter = new JsonTextWriter(m_StreamWriter);
    }

    void HandleResponse(Task<HttpResponseMessage> t)
    {
      if(t.IsCompleted && t.Status == TaskStatus.RanToCompletion)
      {
        if (t.Result.IsSuccessStatusCode)
        {
          t.Result.Content.ReadAsStringAsync().ContinueWith(t2 =>
          {
            string responseString = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(t2.Result), Formatting.Indented);
            System.Console.WriteLine($"{t.Result.StatusCode}: {t.Result.Content.Headers.ContentType}\n{responseString}");
          });
        }
        else
        {
          System.Console.WriteLine($"{t.Result.StatusCode}: {t.Result.ReasonPhrase}");
        }
      }
      else
      {
        System.Console.WriteLine("Post task did not complete successfully.");
      }
    }
    void PostAsync(string relativePath, Action write)
    {
      Uri relativeUri = new Uri(m_Hostname, relativePath);
      // The lock serializes use of the shared buffer and writers between concurrent posts.
      lock (m_Mutex)
      {
        // Rewinding makes each body overwrite the last, and Position afterwards gives the new
        // body's length.
        m_Stream.Position = 0;
        write();
        // Flushes the JSON writer and its stream writer so every byte is in m_Buffer before it is
        // read back.
        m_JsonTextWriter.Flush();
        StringContent requestContent = new StringContent(System.Text.Encoding.UTF8.GetString(m_Buffer, 0, (int)m_Stream.Position), m_Encoding, "application/json");
        // The request is not awaited: the lock is released once it starts, and results arrive only
        // through HandleResponse.
        m_HttpClient.PostAsync(relativeUri, requestContent).ContinueWith(HandleResponse);
      }
    }
    public Task<HttpResponseMessage> GetAsync(string relativePath)
    {
      Uri relativeUri = new Uri(m_Hostname, relativePath);
      lock (m_Mutex)
      {
        return m_HttpClient.GetAsync(relativeUri);
      }
    }

    public void Hello(object sender, byte responseHeaderCode, DeviceInfo deviceInfo, string deviceAddress, Valvalix.HardwareAPI.Internal.DeviceInfoSource source, ExtendedDeviceInfo? deviceInfoExt, bool isAvailable) => PostAsync("hello",
      () => JsonWriterExtensions.WriteHello(m_JsonTextWriter, sender, responseHeaderCode, deviceInfo, deviceAddress, source, deviceInfoExt, isAvailable));
  }
}
