/*
 * Exercises the interop layer's file caches and its hello client. The cache test points TMPDIR at
 * a fresh folder and puts the test folder first on PATH, so cache files land apart from any real
 * ones. It then writes entries, backdates their files to before the session start, and checks
 * which lookups still succeed. The hello test listens on a local HTTP port and inspects the JSON
 * body the client posts there. Both tests change process-wide state: environment variables in one,
 * a fixed port in the other.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Valvalix.HardwareAPI;
using Valvalix.HardwareAPI.Interop;
using Valvalix.HardwareAPI.Interop.Remote;
using Valvalix.HardwareAPI.Internal;
using Valvalix.HardwareAPI.Runtime.Generated;
using Xunit;

namespace Valvalix.Tests.Interop
{
    public class InteropTests
    {
        sealed class Endpoint : IEndpoint
        {
            public string address => "COM7";
            public string addressNamespace => "serial";
        }

        [Fact]
        public void CachesSweepStaleFilesAndExpireEndpointsFromAnEarlierBoot()
        {
            // The previous values are saved so the finally block can restore them; environment
            // variables are process-wide, so leaving them changed would affect any other code
            // running in the same process.
            string oldTemp = Environment.GetEnvironmentVariable("TMPDIR"), oldPath = Environment.GetEnvironmentVariable("PATH");
            string temp = Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("TMPDIR", temp);
            // The PowerShell stand-in beside the tests tells the boot time.
            Environment.SetEnvironmentVariable("PATH", AppContext.BaseDirectory + ":" + oldPath);
            try
            {
                // Model 4 with id 7 is stored under the key "4-0007": the id is written as four
                // hexadecimal digits, the same way 1040 becomes "4-0410" further down.
                InteropUtility.SetDeviceNameCacheEntry(4, 7, "Old Arm");
                string stale = SystemInformation.GetPath(InteropUtility.GetQualifiedDeviceNameCacheKey("4-0007"), FileType.Text);
                // Setting the write time to the year 2000 puts the file before the session start,
                // which makes it stale for the sweep.
                File.SetLastWriteTime(stale, new DateTime(2000, 1, 1));

                // Creating the reader is what triggers the sweep. The assertion checks that the
                // session start lies between the backdated time and now.
                using var reader = new SystemInformationReader();
                Assert.True(reader.sessionStartTime > new DateTime(2000, 1, 1) && reader.sessionStartTime < DateTime.Now);
                // The loop polls for up to 100 × 50 ms, or 5 s, so the sweep may finish after the
                // constructor returns.
                for (int i = 0; i < 100 && File.Exists(stale); ++i) System.Threading.Thread.Sleep(50);
                Assert.False(File.Exists(stale));

                var endpoint = new Endpoint();
                var info = new DeviceInfo { id = 1040, modelNumber = 4, hardwareVersion = 7, firmwareVersion = 3 };
                // The endpoint cache is keyed by the endpoint's address within its namespace, so
                // the listing below shows "COM7" under "serial".
                InteropUtility.SetEndpointCacheEntry(endpoint, HeaderCode.DEVICE_ID, info, null);
                InteropUtility.SetDeviceNameCacheEntry(4, 1040, "Arm");

                Assert.Equal(new[] { "COM7" }, InteropUtility.GetCachedEndpointKeysForNamespace("serial"));
                Assert.True(InteropUtility.TryGetEndpointCacheEntry(reader, endpoint, out var entry));
                Assert.Equal((1040, (byte)HeaderCode.DEVICE_ID), (entry.deviceInfo.id, entry.responseHeaderCode));
                // This overload finds the name from the DeviceInfo's model number 4 and id 1040.
                Assert.True(InteropUtility.TryGetDeviceNameCacheEntry(reader, info, out string name));
                Assert.Equal("Arm", name);

                // Written before this boot: the endpoint cache asks for this session only, names do not.
                File.SetLastWriteTime(SystemInformation.GetPath(InteropUtility.GetQualifiedEndpointCacheKey(endpoint), FileType.Json), new DateTime(2000, 1, 1));
                // "0410" is 1040 in hexadecimal.
                File.SetLastWriteTime(SystemInformation.GetPath(InteropUtility.GetQualifiedDeviceNameCacheKey("4-0410"), FileType.Text), new DateTime(2000, 1, 1));
                Assert.False(InteropUtility.TryGetEndpointCacheEntry(reader, endpoint, out _));
                // Even though its file is also backdated, the name is still found, here through
                // the (model, id) overload.
                Assert.True(InteropUtility.TryGetDeviceNameCacheEntry(reader, 4, 1040, out name));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TMPDIR", oldTemp);
                Environment.SetEnvironmentVariable("PATH", oldPath);
                Directory.Delete(temp, true);
            }
        }

        [Fact]
        public void HelloPostsTheDeviceReportAsJson()
        {
            // The listener is started, and GetContextAsync begins waiting, before Hello runs, so
            // the request cannot arrive before anything is listening.
            using var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:13373/");
            listener.Start();
            var request = listener.GetContextAsync();

            var info = new DeviceInfo { id = 1040, modelNumber = 4, hardwareVersion = 7, firmwareVersion = 3 };
            // Passing this as the sender makes the "sender" field the test class name. The null
            // argument is why the body has no "extended_device_info" key.
            new Client("http://localhost:13373/").Hello(this, (byte)HeaderCode.DEVICE_ID, info, "/dev/ttyACM0", DeviceInfoSource.Wakeup, null, true);

            // The test waits up to 10 s for the request before failing.
            Assert.True(request.Wait(10000));
            var context = request.Result;
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            // Closing the response ends the exchange for the client.
            context.Response.Close();

            Assert.Equal(("POST", "/hello"), (context.Request.HttpMethod, context.Request.Url.AbsolutePath));
            Assert.StartsWith("{", body);
            var hello = JObject.Parse(body);
            Assert.Equal(nameof(InteropTests), (string)hello["sender"]);
            Assert.Equal("/dev/ttyACM0", (string)hello["device_address"]);
            Assert.Equal(1040, (int)hello["device_info"]["device_id"]);
            Assert.False(hello.ContainsKey("extended_device_info"));
            Assert.NotNull(hello["process_info"]["process_id"]);
            Assert.NotNull(hello["environment_info"]["os"]);
            Assert.NotNull(hello["build_info"]);
        }
    }
}
