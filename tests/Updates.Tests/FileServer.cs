using System.Net;
using System.Net.Sockets;

namespace Updates.Tests;

/// <summary>
/// Serves the bytes put into <see cref="Files"/>, by URL path, from 127.0.0.1 on a free port; any
/// other path is answered with 404.
/// </summary>
internal sealed class FileServer : IDisposable
{
	private readonly HttpListener _listener = new();

	public FileServer()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		BaseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
		probe.Stop();
		_listener.Prefixes.Add(BaseUrl);
		_listener.Start();
		_ = Serve();
	}

	public string BaseUrl { get; }

	public Dictionary<string, byte[]> Files { get; } = new();

	private async Task Serve()
	{
		while (_listener.IsListening)
		{
			var context = await _listener.GetContextAsync();
			if (Files.TryGetValue(context.Request.Url!.AbsolutePath, out var bytes))
				await context.Response.OutputStream.WriteAsync(bytes);
			else
				context.Response.StatusCode = 404;
			context.Response.Close();
		}
	}

	public void Dispose() => _listener.Close();
}
