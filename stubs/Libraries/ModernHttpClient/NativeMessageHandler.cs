// Stand-in for modernhttpclient's NativeMessageHandler: hands the requests on to HttpClientHandler.
using System.Net.Http;

namespace ModernHttpClient
{
	public class NativeMessageHandler : HttpClientHandler
	{
	}
}
