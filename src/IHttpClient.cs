/*
 * Disposable client that downloads a resource as text or raw bytes.
 */
namespace Updates;

public interface IHttpClient : IDisposable
{
	Task<string> GetStringAsync(string requestUri);

	Task<byte[]> GetByteArrayAsync(string requestUri);
}
