// Stand-in for RestSharp.Contrib.HttpUtility (URL and HTML encoding), handing on to System.Net.WebUtility.
using System;
using System.Net;

namespace RestSharp.Contrib
{
	public static class HttpUtility
	{
		public static string UrlEncode(string str)
		{
			return WebUtility.UrlEncode(str);
		}

		public static string UrlDecode(string str)
		{
			return WebUtility.UrlDecode(str);
		}

		public static string HtmlEncode(string s)
		{
			return WebUtility.HtmlEncode(s);
		}

		public static string HtmlDecode(string s)
		{
			return WebUtility.HtmlDecode(s);
		}
	}
}
