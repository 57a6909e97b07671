// Stand-in for UnityWebRequest, the engine's HTTP sender that RestClient is built on: real HTTP
// through HttpClient. The setting FIREBASE_EMULATOR_HOST=host:port sends https://HOST/PATH to
// http://host:port/HOST/PATH, so that requests reach the Firebase stand-in server on this machine.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        // One connection, so that requests reach the server in the order they were sent.
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { MaxConnectionsPerServer = 1 });

        public string text { get; private set; }
        public string error { get; private set; }

        public static async Task<UnityWebRequest> Send(string method, string url, string body)
        {
            UnityWebRequest request = new UnityWebRequest();
            string emulator = Environment.GetEnvironmentVariable("FIREBASE_EMULATOR_HOST");
            if (!string.IsNullOrEmpty(emulator))
            {
                url = "http://" + emulator + "/" + url.Substring(url.IndexOf("://") + 3);
            }
            try
            {
                HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null)
                {
                    message.Content = new StringContent(body, Encoding.UTF8, "application/json");
                }
                using HttpResponseMessage response = await client.SendAsync(message).ConfigureAwait(false);
                request.text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    request.error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (HttpRequestException e)
            {
                request.error = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            return request;
        }
    }
}
