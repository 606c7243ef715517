/*
 * Creates requests for a URL and sets their verb. A non-HTTP scheme makes GetRequest return null
 * through the as cast.
 */
using System.Net;

namespace Zenmetor.DownloadableFiles.HttpWebRequestImplementation
{
	public static class WebRequestCommon
	{
		public static HttpWebRequest GetRequest(string url)
		{
			return WebRequest.Create(url) as HttpWebRequest;
		}

		public static void ConfigureRequest(HttpWebRequest request, string method)
		{
			request.Method = method;
		}
	}
}
