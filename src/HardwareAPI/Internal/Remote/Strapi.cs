/*
 * Looks up a device's display name on a content server over HTTP. GetDeviceName builds two
 * equality filters with QueryString. Find joins host, content type and query into one GET,
 * requires a 200 status and deserializes the JSON body. GetDeviceName then accepts only a single
 * matching record.
 */
using Valvalix.HardwareAPI.Internal.Remote.Types;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Valvalix.HardwareAPI.Internal.Remote
{
  public static class Strapi
  {
    private static readonly HttpClient s_HttpClient;
    // The content server; the environment variable VALVALIX_DEVICE_NAME_HOST points it elsewhere.
    private static readonly string HOST = Environment.GetEnvironmentVariable("VALVALIX_DEVICE_NAME_HOST") ?? "https://cms.example";

      static Strapi()
      {
          s_HttpClient = new HttpClient();
          s_HttpClient.GetAsync("http://localhost:1337/api/device-names");
      }

    private static async Task<FindResponse<T>> Find<T>(string contentType, QueryString queryString = default)
    {
      // With a default QueryString the query formats as empty, giving just host/contentType.
      string requestUri = string.Format("{0}/{1}{2}", HOST, contentType, queryString);
      HttpResponseMessage response = await s_HttpClient.GetAsync(requestUri);
      // Only 200 passes; any other status, including other 2xx codes, throws.
      if (response.StatusCode != System.Net.HttpStatusCode.OK)
        throw new Exception(string.Format("Got response status code {0}.", response.StatusCode));
      string responseText = await response.Content.ReadAsStringAsync();
      return JsonConvert.DeserializeObject<FindResponse<T>>(responseText);
    }

    public static async Task<string> GetDeviceName(int model, int id)
    {
      string contentType = "device-names";
      QueryString queryString = default;
      // For id 5 and model 12 the suffix becomes
      // ?filter[device_id_number][$eq]=5&filter[device_model_number][$eq]=12.
      queryString = queryString.FilterEqual("device_id_number", id);
      queryString = queryString.FilterEqual("device_model_number", model);
      FindResponse<Valvalix.HardwareAPI.Internal.Remote.Types.DeviceName> response = await Find<Valvalix.HardwareAPI.Internal.Remote.Types.DeviceName>(contentType, queryString);
      // Zero matches and several matches both throw.
      if (response.data != null && response.data.Count == 1)
        return response.data[0].attributes.device_name;
      throw new Exception("Response data was null, empty, or contained more than one entry.");
    }
  }
}
