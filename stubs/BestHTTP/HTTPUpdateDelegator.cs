// Stand-in for BestHTTP's update delegator: a hidden object made on first use (kept across scene loads) whose
// Update runs, on the main thread in the frame loop, the callbacks that the network threads queued.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BestHTTP
{
	internal sealed class HTTPUpdateDelegator : MonoBehaviour
	{
		private static readonly ConcurrentQueue<Action> _actions = new ConcurrentQueue<Action>();

		private static HTTPUpdateDelegator _instance;

		/// <summary>
		/// Makes the object if there is none yet; called on the main thread when a request or socket starts.
		/// </summary>
		internal static void CheckInstance()
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("HTTP Update Delegator");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_instance = go.AddComponent<HTTPUpdateDelegator>();
			}
		}

		/// <summary>
		/// Queues an action from any thread; it runs in the next frame's Update.
		/// </summary>
		internal static void Post(Action action)
		{
			_actions.Enqueue(action);
		}

		private void Update()
		{
			// Only what was queued before this frame runs now; actions queued by the callbacks wait a frame.
			int count = _actions.Count;
			Action action;
			while (count-- > 0 && _actions.TryDequeue(out action))
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
			}
		}
	}
}
