using System;

namespace Rs2
{
	public static class RequestResult
	{
		/// <summary>
		/// True for a request that succeeded; a failure is handed to the session's error handling,
		/// which may send the request again through retryCallback.
		/// </summary>
		public static bool checkResultOrigin(RequestResultCode requestResultCode, Action retryCallback)
		{
			if (SessionManager.isOK(requestResultCode))
			{
				return true;
			}
			MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
			return false;
		}
	}
}
