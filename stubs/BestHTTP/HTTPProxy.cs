// Stand-in for BestHTTP's HTTPProxy: the address (and credentials) of an HTTP proxy that requests are sent through.
using System;
using System.Net;
using BestHTTP.Authentication;

namespace BestHTTP
{
	public sealed class HTTPProxy
	{
		public Uri Address { get; set; }

		public Credentials Credentials { get; set; }

		/// <summary>
		/// Kept as given; requests always go to the proxy in the forward-proxy way (absolute URI, CONNECT
		/// for WebSockets), which is what a non-transparent proxy expects.
		/// </summary>
		public bool IsTransparent { get; set; }

		public HTTPProxy(Uri address)
			: this(address, null, false)
		{
		}

		public HTTPProxy(Uri address, Credentials credentials, bool isTransparent)
		{
			Address = address;
			Credentials = credentials;
			IsTransparent = isTransparent;
		}

		internal IWebProxy ToWebProxy()
		{
			WebProxy proxy = new WebProxy(Address);
			if (Credentials != null)
			{
				proxy.Credentials = new NetworkCredential(Credentials.UserName, Credentials.Password);
			}
			return proxy;
		}

		internal string Key
		{
			get
			{
				return Address + "|" + (Credentials == null ? "" : Credentials.UserName + ":" + Credentials.Password);
			}
		}
	}
}
