// Stand-in for the content server of the device-name lookup (it cannot be reached here): a small
// HTTP server answering GET /api/<content-type>?filter[field][$eq]=value&... from a JSON data file
// of records, as {"data":[{"id":..,"attributes":{...}}]}. Usage: DeviceNameServer [prefix] [data file]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

/// <summary>
/// Main serves one request at a time without end; Answer rereads the data file on every request and
/// keeps the records whose field, as a string, equals every filter[field][$eq] value. It ignores
/// other query keys, and any thrown error gives a 500.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        var prefix = args.Length > 0 ? args[0] : "http://localhost:1337/";
        var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "device-names.json");
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.Error.WriteLine($"Device-name server on {prefix}, data {dataFile}");
        while (true)
        {
            var context = listener.GetContext();
            try
            {
                Answer(context, dataFile);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                context.Response.StatusCode = 500;
                context.Response.Close();
            }
        }
    }

    static void Answer(HttpListenerContext context, string dataFile)
    {
        var response = context.Response;
        var path = context.Request.Url.AbsolutePath.TrimEnd('/');
        if (context.Request.HttpMethod != "GET" || path != "/api/device-names")
        {
            response.StatusCode = 404;
            response.Close();
            return;
        }
        var records = JsonNode.Parse(File.ReadAllText(dataFile)).AsArray();
        var query = context.Request.QueryString;
        var filter = new Regex(@"^filter\[(\w+)\]\[\$eq\]$");
        var matches = records.Where(record => query.AllKeys.All(key =>
        {
            var match = key == null ? null : filter.Match(key);
            if (match == null || !match.Success) return true;
            var value = record[match.Groups[1].Value];
            return value != null && value.ToString() == query[key];
        }));
        var data = new JsonArray(matches.Select(record =>
        {
            var attributes = record.DeepClone().AsObject();
            var id = attributes["id"]?.GetValue<int>() ?? 0;
            attributes.Remove("id");
            return (JsonNode)new JsonObject { ["id"] = id, ["attributes"] = attributes };
        }).ToArray());
        var body = Encoding.UTF8.GetBytes(new JsonObject { ["data"] = data }.ToJsonString());
        response.ContentType = "application/json";
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body);
        response.Close();
    }
}
