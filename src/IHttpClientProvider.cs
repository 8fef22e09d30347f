/*
 * Factory that hands out a new IHttpClient on each request.
 */
namespace Updates;

public interface IHttpClientProvider
{
	IHttpClient CreateClient();
}
