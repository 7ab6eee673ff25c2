/*
 * Queues actions from any thread in a shared static list and runs them on the main thread,
 * draining the list once per frame from Update. Run and Reset hold the mutex while they change the
 * list, and HandleActions takes its snapshot under the same lock. Init records MainThreadId, which
 * IsMainThread compares against.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Rs2
{
	public class MainThreadManager : MonoSingleton<MainThreadManager>
	{
		private static List<Action> mainThreadActions;

		private static object mutex;

		private List<Action> _copiedActions = new List<Action>();

		public static int MainThreadId { get; private set; }

		public static int GetCurrentThreadId()
		{
			return Thread.CurrentThread.ManagedThreadId;
		}

		public static bool IsMainThread
		{
			get
			{
				return GetCurrentThreadId() == MainThreadId;
			}
		}

		public static void Create()
		{
			if (!MonoSingleton<MainThreadManager>.hasInstance())
			{
				MainThreadManager instance = MonoSingleton<MainThreadManager>.instance;
				if (!(instance == null))
				{
					instance.GetComponent<MainThreadManager>();
				}
			}
		}

		public override void Init()
		{
			MainThreadId = GetCurrentThreadId();
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}

		public static void Run(Action action)
		{
			// The action is queued even when no instance exists, and it runs only after some
			// instance's Update drains the queue.
			if (!MonoSingleton<MainThreadManager>.hasInstance())
			{
				if (IsMainThread)
				{
					Create();
				}
			}
			object lockObject = mutex;
			Monitor.Enter(lockObject);
			try
			{
				mainThreadActions.Add(action);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}

		public static void Reset()
		{
			object lockObject = mutex;
			Monitor.Enter(lockObject);
			try
			{
				mainThreadActions.Clear();
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}

		private void HandleActions()
		{
			object lockObject;
			int index;
			int count;
			Action action;
			_copiedActions.Clear();
			lockObject = mutex;
			Monitor.Enter(lockObject);
			try
			{
				// Actions are moved out under the lock and run after it is released, so producer
				// threads never wait while actions execute. An action that calls Run adds to the
				// emptied shared list, so it runs on the next frame.
				if (0 < mainThreadActions.Count)
				{
					_copiedActions.AddRange(mainThreadActions);
					mainThreadActions.Clear();
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			if (_copiedActions.Count <= 0)
			{
				return;
			}
			index = 0;
			count = _copiedActions.Count;
			while (index < count)
			{
				action = _copiedActions[index];
				action();
				index++;
			}
		}

		private void Update()
		{
			HandleActions();
		}

		static MainThreadManager()
		{
			// Sets up the list and the lock before any static member can use them.
			mainThreadActions = new List<Action>();
			mutex = new object();
		}
	}
}
