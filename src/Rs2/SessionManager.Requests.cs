using System;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public partial class SessionManager : MonoSingleton<SessionManager>
	{
		#region Private Variables
			
		/// <summary>
		/// Follow-up offered to the player after a failed server request.
		/// </summary>
		private enum ErrorActionType
		{
			confirm,
			initialize,
			retry
		};

		// Name of the cookie that carries the session the server opens at login.
		private const string sessionCookieName = "session";

		// Waiting indicator that blocks the screen while a request runs (its message set by the
		// requests that name one). It is made from the waiting prefab on first use, and again after
		// a scene change took it, hidden until a request shows it.
		private GuiWaiting _guiWaitingObject;
		private GuiWaiting _guiWaiting
		{
			get
			{
				if (_guiWaitingObject == null)
				{
					GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("waiting");
					if (prefab != null)
						_guiWaitingObject = UnityEngine.Object.Instantiate(prefab).GetComponent<GuiWaiting>();
				}
				return _guiWaitingObject;
			}
		}
		// Number of running requests that block the screen.
		private int _lockCount;
		private string _sessionId;
		// Set when the server answered that the session has ended.
		private bool _isSessionTimeOut;
			
		#endregion

		public bool isLoggedIn
		{
			get { return !string.IsNullOrEmpty(_sessionId); }
		}

		public override void Init()
		{
			DontDestroyOnLoad(this);
		}

		#region Request

		public void RequestGet<T>(string url, Action<RequestResultCode, T, Action> callback, bool shouldLockUI = true, float timeout = 0f)
		{
			request(HTTPMethods.Get, url, null, callback, shouldLockUI, false, timeout);
		}

		public void RequestGet<T>(string url, List<KeyValue> fields, Action<RequestResultCode, T, Action> callback, bool shouldLockUI = true, float timeout = 0f)
		{
			request(HTTPMethods.Get, url, fields, callback, shouldLockUI, false, timeout);
		}

		public void RequestGet(string url, Action<RequestResultCode, Action> callback, bool shouldLockUI = true, float timeout = 0f)
		{
			request(HTTPMethods.Get, url, null, withoutResult(callback), shouldLockUI, false, timeout);
		}

		public void RequestGet(string url, List<KeyValue> fields, Action<RequestResultCode, Action> callback, bool shouldLockUI = true, float timeout = 0f)
		{
			request(HTTPMethods.Get, url, fields, withoutResult(callback), shouldLockUI, false, timeout);
		}

		public void RequestPut<T>(string url, List<KeyValue> fields, Action<RequestResultCode, T, Action> callback, bool shouldLockUI = true, bool isInvisibleLoading = false, float timeout = 0f)
		{
			request(HTTPMethods.Put, url, fields, callback, shouldLockUI, isInvisibleLoading, timeout);
		}

		public void RequestPut(string url, List<KeyValue> fields, Action<RequestResultCode, Action> callback, bool shouldLockUI = true, bool isInvisibleLoading = false, float timeout = 0f)
		{
			request(HTTPMethods.Put, url, fields, withoutResult(callback), shouldLockUI, isInvisibleLoading, timeout);
		}

		public void RequestPost<T>(string url, List<KeyValue> fields, Action<RequestResultCode, T, Action> callback, bool shouldLockUI = true)
		{
			request(HTTPMethods.Post, url, fields, callback, shouldLockUI, false, 0f);
		}

		public void RequestPost(string url, List<KeyValue> fields, Action<RequestResultCode, Action> callback, bool shouldLockUI = true)
		{
			request(HTTPMethods.Post, url, fields, withoutResult(callback), shouldLockUI, false, 0f);
		}

		public void RequestDelete<T>(string url, List<KeyValue> fields, Action<RequestResultCode, T, Action> callback, bool shouldLockUI = true)
		{
			request(HTTPMethods.Delete, url, fields, callback, shouldLockUI, false, 0f);
		}

		public void RequestDelete(string url, List<KeyValue> fields, Action<RequestResultCode, Action> callback, bool shouldLockUI = true)
		{
			request(HTTPMethods.Delete, url, fields, withoutResult(callback), shouldLockUI, false, 0f);
		}

		private static Action<RequestResultCode, ErrorResult, Action> withoutResult(Action<RequestResultCode, Action> callback)
		{
			if (callback == null)
				return null;
			return (requestResultCode, value, retryCallback) => callback(requestResultCode, retryCallback);
		}

		/// <summary>
		/// Sends the request and hands the reply's JSON, read as T, to the callback. The retry action
		/// the callback receives sends the same request again when it failed; after a success it does
		/// nothing (the friend and PvP requests of Account run it after every reply).
		/// </summary>
		private void request<T>(HTTPMethods method, string url, List<KeyValue> fields, Action<RequestResultCode, T, Action> callback, bool shouldLockUI, bool isInvisibleLoading, float timeout)
		{
			// _formFields is refilled by the next call before this one is answered, so the fields
			// are copied for this request and its retries.
			List<KeyValue> sentFields = (fields == null) ? null : new List<KeyValue>(fields);
			bool failed = false;
			Action send = null;
			Action retry = () =>
			{
				if (failed)
					send();
			};
			send = () =>
			{
				if (shouldLockUI)
					lockUI(isInvisibleLoading);

				HTTPRequest httpRequest = new HTTPRequest(new Uri(url), method, (req, response) =>
				{
					if (shouldLockUI)
						unlockUI();

					RequestResultCode requestResultCode = makeResultCode(req, response);
					failed = !requestResultCode.isSucceeded();
					T value = default(T);
					if (response != null && HttpStatus.isSucceeded(response.StatusCode))
						value = JsonUtil.fromJson<T>(response.DataAsText);

					if (callback != null)
						callback(requestResultCode, value, retry);
				});
				if (sentFields != null)
				{
					for (int i = 0, count = sentFields.Count; i < count; i++)
						httpRequest.AddField(sentFields[i].key, sentFields[i].value);
				}
				if (timeout > 0f)
					httpRequest.Timeout = TimeSpan.FromSeconds(timeout);
				httpRequest.Send();
			};
			send();
		}

		/// <summary>
		/// Without a reply the status is 408 for a timeout and 599 otherwise. An error of the server
		/// comes in the body's errorCode.
		/// </summary>
		private RequestResultCode makeResultCode(HTTPRequest req, HTTPResponse response)
		{
			if (response == null)
			{
				HttpStatus.Code code = isTimedOut(req.State) ? HttpStatus.Code.RequestTimeout : HttpStatus.Code.ConnectionFailed;
				return new RequestResultCode((int)code, 0, req.State, req.Uri.AbsolutePath);
			}

			keepSession(response);

			int errorCode = 0;
			ErrorResult error = JsonUtil.fromJson<ErrorResult>(response.DataAsText);
			if (error != null)
				errorCode = error.errorCode;

			RequestResultCode requestResultCode = new RequestResultCode(response.StatusCode, errorCode, req.State, req.Uri.AbsolutePath);
			if (requestResultCode.shouldLogout())
				_isSessionTimeOut = true;
			return requestResultCode;
		}

		// The session cookie is kept for getSessionId; the HTTP layer sends it back with later requests.
		private void keepSession(HTTPResponse response)
		{
			List<string> cookies = response.GetHeaderValues("Set-Cookie");
			if (cookies == null)
				return;

			for (int i = 0, count = cookies.Count; i < count; i++)
			{
				string cookie = cookies[i].Split(';')[0].Trim();
				if (cookie.StartsWith(sessionCookieName + "="))
				{
					_sessionId = cookie.Substring(sessionCookieName.Length + 1);
					_isSessionTimeOut = false;
				}
			}
		}

		private void lockUI(bool isInvisibleLoading)
		{
			_lockCount++;
			if (_guiWaiting != null)
				_guiWaiting.show(isInvisibleLoading);
		}

		private void unlockUI()
		{
			_lockCount--;
			if (_lockCount > 0)
				return;

			_lockCount = 0;
			if (_guiWaiting != null)
				_guiWaiting.hide();
		}

		#endregion

		#region Result

		public static bool isOK(RequestResultCode requestResultCode)
		{
			return requestResultCode.isSucceeded();
		}

		/// <summary>
		/// Null for a request that succeeded.
		/// </summary>
		public static ApiErr getApiErr(RequestResultCode requestResultCode)
		{
			if (isOK(requestResultCode))
				return null;
			return new ApiErr(requestResultCode);
		}

		public bool isTimedOut(HTTPRequestStates state)
		{
			return state == HTTPRequestStates.TimedOut || state == HTTPRequestStates.ConnectionTimedOut;
		}

		public string getSessionId()
		{
			return _sessionId;
		}

		public bool isSessionTimeOut()
		{
			return _isSessionTimeOut;
		}

		public void resetSessionTimeOut()
		{
			_isSessionTimeOut = false;
		}

		public string getErrorMessage(RequestResultCode requestResultCode)
		{
			// An error of the server is a data code of the Error type.
			if (requestResultCode.errorCode != 0)
			{
				DataCode.Value errorCode = (DataCode.Value)requestResultCode.errorCode;
				return string.Format("{0}\n({1})", L10n.getDataCodeDesc(errorCode), ErrorCode.getIndex(errorCode));
			}
			return httpStatusCodeMessages.getErrorMessage(requestResultCode.statusCode);
		}

		public void logErrorMessage(RequestResultCode requestResultCode)
		{
			Debug.LogWarningFormat("request failed: {0} status {1} error {2} state {3} - {4}",
				requestResultCode.key, requestResultCode.statusCode, requestResultCode.errorCode, requestResultCode.state,
				getErrorMessage(requestResultCode));
		}

		/// <summary>
		/// Tells the player about a failed request: a connection failure asks whether to send it again,
		/// an error of the server is only confirmed, and an ended session restarts the application.
		/// cancelCallback runs when the message is closed without sending again.
		/// </summary>
		public void requestErrorAction(RequestResultCode requestResultCode, Action retryCallback, Action cancelCallback = null)
		{
			logErrorMessage(requestResultCode);

			string message = getErrorMessage(requestResultCode);
			CommonMessageBox messageBox = MonoSingleton<CommonMessageBox>.instance;
			switch (getErrorActionType(requestResultCode))
			{
			case ErrorActionType.retry:
				messageBox.showYesNo(message, (action) =>
				{
					if (action == MessageBoxAction.Yes && retryCallback != null)
						retryCallback();
					else if (cancelCallback != null)
						cancelCallback();
				});
				break;

			case ErrorActionType.initialize:
				messageBox.showOk(message, (action) => GameManager.resetApplication());
				break;

			default:
				messageBox.showOk(message, (action) =>
				{
					if (cancelCallback != null)
						cancelCallback();
				});
				break;
			}
		}

		/// <summary>
		/// The popup the request was made from is closed before the error is shown.
		/// </summary>
		public void requestErrorAction(RequestResultCode requestResultCode, Action retryCallback, SecretaryPopup popup, Action cancelCallback = null)
		{
			if (popup != null)
				popup.gameObject.SetActive(false);
			requestErrorAction(requestResultCode, retryCallback, cancelCallback);
		}

		private ErrorActionType getErrorActionType(RequestResultCode requestResultCode)
		{
			if (requestResultCode.shouldLogout())
				return ErrorActionType.initialize;
			if (requestResultCode.errorCode != 0)
				return ErrorActionType.confirm;
			return ErrorActionType.retry;
		}

		#endregion
	}
}
