// Stand-in for BestHTTP's HTTPResponse: status, headers and body of a finished request; with streaming, the
// body arrives as fragments that the request's callback takes with GetStreamedFragments.
using System;
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		public int StatusCode { get; internal set; }

		/// <summary>
		/// The reason phrase of the status line, e.g. "Not Found".
		/// </summary>
		public string Message { get; internal set; }

		/// <summary>
		/// Header names in lower case, each with its values in order of arrival.
		/// </summary>
		public Dictionary<string, List<string>> Headers { get; private set; }

		/// <summary>
		/// The whole body; null when the request used streaming.
		/// </summary>
		public byte[] Data { get; internal set; }

		internal bool IsStreamed { get; private set; }

		/// <summary>
		/// True once the whole body was read and every fragment was handed out.
		/// </summary>
		public bool IsStreamingFinished { get; internal set; }

		private string _dataAsText;
		private readonly List<byte[]> _streamedFragments = new List<byte[]>();
		internal bool allFragmentsReceived;

		internal HTTPResponse(HTTPRequest request, int statusCode, string message, bool isStreamed)
		{
			StatusCode = statusCode;
			Message = message ?? string.Empty;
			IsStreamed = isStreamed;
			Headers = new Dictionary<string, List<string>>();
		}

		/// <summary>
		/// 2xx and 304 (Not Modified) count as success.
		/// </summary>
		public bool IsSuccess
		{
			get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
		}

		public string DataAsText
		{
			get
			{
				if (Data == null)
				{
					return string.Empty;
				}
				if (_dataAsText == null)
				{
					_dataAsText = Encoding.UTF8.GetString(Data, 0, Data.Length);
				}
				return _dataAsText;
			}
		}

		internal void AddHeader(string name, string value)
		{
			name = name.ToLowerInvariant();
			List<string> values;
			if (!Headers.TryGetValue(name, out values))
			{
				values = new List<string>();
				Headers.Add(name, values);
			}
			values.Add(value);
		}

		public List<string> GetHeaderValues(string name)
		{
			List<string> values;
			if (Headers.TryGetValue(name.ToLowerInvariant(), out values) && values.Count > 0)
			{
				return values;
			}
			return null;
		}

		public string GetFirstHeaderValue(string name)
		{
			List<string> values = GetHeaderValues(name);
			return values == null ? null : values[0];
		}

		internal void AddStreamedFragment(byte[] fragment)
		{
			lock (_streamedFragments)
			{
				_streamedFragments.Add(fragment);
			}
		}

		internal bool HasStreamedFragments()
		{
			lock (_streamedFragments)
			{
				return _streamedFragments.Count > 0;
			}
		}

		/// <summary>
		/// Returns the fragments that arrived since the last call (null if none), and empties the list.
		/// </summary>
		public List<byte[]> GetStreamedFragments()
		{
			lock (_streamedFragments)
			{
				List<byte[]> result = null;
				if (_streamedFragments.Count > 0)
				{
					result = new List<byte[]>(_streamedFragments);
					_streamedFragments.Clear();
				}
				if (allFragmentsReceived)
				{
					IsStreamingFinished = true;
				}
				return result;
			}
		}
	}
}
