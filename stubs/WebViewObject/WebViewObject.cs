// Stand-in for the unity-webview plug-in's WebViewObject (a native browser view over the game):
// no browser is shown; it holds the pages loaded, its margins and its visibility.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	private Action<string> _callback;
	private Action<string> _onError;
	private Action<string> _onLoaded;
	private readonly List<string> _history = new List<string>();
	private bool _visibility;
	private int _marginLeft;
	private int _marginTop;
	private int _marginRight;
	private int _marginBottom;

	public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld)
	{
		_callback = cb;
		_onError = err;
		_onLoaded = ld;
	}

	public void LoadURL(string url)
	{
		_history.Add(url);
	}

	public bool CanGoBack()
	{
		return _history.Count > 1;
	}

	public void GoBack()
	{
		if (CanGoBack())
		{
			_history.RemoveAt(_history.Count - 1);
		}
	}

	public void SetVisibility(bool v)
	{
		_visibility = v;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		_marginLeft = left;
		_marginTop = top;
		_marginRight = right;
		_marginBottom = bottom;
	}
}
