// Stand-in for RestSharp.Contrib.HttpUtility (URL encoding), handing on to System.Net.WebUtility.
using System.Net;

namespace RestSharp.Contrib
{
	public static class HttpUtility
	{
		public static string UrlEncode(string str)
		{
			return WebUtility.UrlEncode(str);
		}
	}
}
