/*
 * Callback type given one header name and its list of string values.
 */
using System.Collections.Generic;

namespace BestHTTP
{
	public delegate void OnHeaderEnumerationDelegate(string header, List<string> values);
}
