/*
 * Hands out HTTP clients that all share one connection handler. Pooled connections are recycled
 * after five minutes.
 */
using System;
using System.Net.Http;

namespace Updates;

public class HttpClientProvider : IHttpClientProvider
{
    private readonly HttpMessageHandler _handler;

    internal HttpClientProvider()
    {
        _handler = new SocketsHttpHandler { PooledConnectionLifetime = TimeSpan.FromMinutes(5) };
    }

    public IHttpClient CreateClient()
    {
        // Passing false keeps the shared handler alive when a client is disposed.
        return new HttpClientProxy(new HttpClient(_handler, false));
    }
}
