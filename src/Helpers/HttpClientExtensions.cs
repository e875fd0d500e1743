using System.Net.Http;
using System.Threading.Tasks;

namespace TelleDex.Helpers
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Returns null when the request fails or the server answers with an error status.
        /// </summary>
        public static async Task<string> TryGetStringAsync(this HttpClient client, string url)
        {
            try
            {
                return await client.GetStringAsync(url);
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }
    }
}
