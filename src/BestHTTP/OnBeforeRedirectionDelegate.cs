/*
 * Callback type given the original request, its response and the target Uri; returns bool.
 */
using System;

namespace BestHTTP
{
	public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);
}
