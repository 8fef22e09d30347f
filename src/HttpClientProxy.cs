/*
 * Wraps HttpClient behind IHttpClient, forwarding the two download calls. Disposing the proxy
 * disposes the client, but not the shared handler.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Updates;

internal sealed class HttpClientProxy : IHttpClient
{
    private readonly HttpClient _httpClient;

    internal HttpClientProxy(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public Task<string> GetStringAsync(string requestUri) => _httpClient.GetStringAsync(requestUri);

    public Task<byte[]> GetByteArrayAsync(string requestUri) => _httpClient.GetByteArrayAsync(requestUri);

    public void Dispose()
    {
        _httpClient.Dispose();
    }
}
